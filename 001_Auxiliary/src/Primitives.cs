/*
 * Draws text, rectangles, lines and animation frames through Root.SpriteBatch. Calls therefore
 * belong between that batch's Begin and End, and after Root.Init has made Pixel and loaded the
 * default font. Rectangles and lines are all the one white Pixel, stretched, rotated and tinted.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Auxiliary
{
    /// <summary>
    /// Draws text, rectangles, lines and animations with Root's sprite batch.
    /// </summary>
    public static class Primitives
    {
        public enum TextAlignment
        {
            TopLeft,
            Center,
            CENTERED = Center,
            HorCenterTop
        }

        /// <summary>
        /// A white pixel, stretched and tinted to draw rectangles and lines; made by Root.Init.
        /// </summary>
        internal static Texture2D Pixel;

        /// <summary>
        /// Wraps the text by words to the rectangle's width and draws it inside the rectangle.
        /// </summary>
        public static void DrawMultiLineText(string text, Rectangle rectangle, Color color, SpriteFont font = null, TextAlignment alignment = TextAlignment.TopLeft)
        {
            if (font == null)
                font = Library.FontTahomaNormal;

            List<string> lines = new List<string>();
            string line = "";
            // Greedy word wrap: each word joins the current line while the joined line still fits
            // the width; otherwise the line is closed and the word starts the next one. Words are
            // never split, so a word wider than the rectangle stands alone and overflows.
            foreach (string word in text.Split(' '))
            {
                string longer = line == "" ? word : line + " " + word;
                if (line != "" && font.MeasureString(longer).X > rectangle.Width)
                {
                    lines.Add(line);
                    line = word;
                }
                else
                    line = longer;
            }
            // The last line is always added, so empty text gives one empty line.
            lines.Add(line);

            float y = rectangle.Y;
            if (alignment == TextAlignment.Center)
                y += (rectangle.Height - lines.Count * font.LineSpacing) / 2f;
            foreach (string l in lines)
            {
                float x = rectangle.X;
                // Center and HorCenterTop both center each line horizontally on its own measured
                // width.
                if (alignment != TextAlignment.TopLeft)
                    x += (rectangle.Width - font.MeasureString(l).X) / 2f;
                // Truncating keeps each line's position on whole pixels.
                Root.SpriteBatch.DrawString(font, l, new Vector2((int)x, (int)y), color);
                y += font.LineSpacing;
            }
        }

        public static void DrawSingleLineText(string text, Vector2 position, Color color, SpriteFont font)
        {
            Root.SpriteBatch.DrawString(font, text, position, color);
        }

        public static void FillRectangle(Rectangle rectangle, Color color)
        {
            Root.SpriteBatch.Draw(Pixel, rectangle, color);
        }

        public static void DrawAndFillRectangle(Rectangle rectangle, Color fill, Color border)
        {
            FillRectangle(rectangle, fill);
            // The four one-pixel borders lie inside the rectangle, over the edge of the fill.
            FillRectangle(new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, 1), border);
            FillRectangle(new Rectangle(rectangle.X, rectangle.Bottom - 1, rectangle.Width, 1), border);
            FillRectangle(new Rectangle(rectangle.X, rectangle.Y, 1, rectangle.Height), border);
            FillRectangle(new Rectangle(rectangle.Right - 1, rectangle.Y, 1, rectangle.Height), border);
        }

        public static void DrawLine(Vector2 from, Vector2 to, Color color, int width)
        {
            Vector2 direction = to - from;
            float angle = (float)Math.Atan2(direction.Y, direction.X);
            // The pixel is scaled to the line's length and width and rotated about its left edge;
            // the 0.5 origin centers the thickness on the from-to line.
            Root.SpriteBatch.Draw(Pixel, from, null, color, angle, new Vector2(0, 0.5f), new Vector2(direction.Length(), width), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws the frame that the tick falls on, the frames repeating in turn.
        /// </summary>
        public static void DrawAnimated(Rectangle rectangle, int tick, params Texture2D[] frames)
        {
            // With 3 frames, tick 7 shows frame 7 % 3 = 1.
            Root.SpriteBatch.Draw(frames[tick % frames.Length], rectangle, Color.White);
        }
    }
}
