/*
 * Stores one line segment from Start to End with a color and width; the constructor replaces End's
 * default value with p2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Auxiliary;

namespace GodWhoIsHated
{
    public class BoltPart
    {       
        public Vector2 Start;
        public Vector2 End = new Vector2();
        public Color Color;
        public int Width;

        public BoltPart(Vector2 p1, Vector2 p2, Color clr, int width)
        {
            Start = p1;
            End = p2;
            Color = clr;
            Width = width;
        }
    }
}
