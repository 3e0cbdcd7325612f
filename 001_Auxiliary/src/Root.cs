/*
 * Keeps the game, sprite batch and graphics manager that Init stores, plus the keyboard and mouse
 * states of the latest two updates, and drives whichever phase is CurrentPhase. Update moves each
 * new state into the old one before reading a fresh one. That is why WasKeyPressed and
 * WasMouseLeftClick report a press only in the one update where it goes from up to down. Init must
 * run before any drawing, since it makes Primitives.Pixel and loads the default font.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Auxiliary
{
    /// <summary>
    /// Runs the game's current phase and keeps the graphics and the keyboard and mouse state.
    /// </summary>
    public static class Root
    {
        public static Game Game;
        public static SpriteBatch SpriteBatch;
        public static GraphicsDeviceManager Graphics;
        public static GamePhase CurrentPhase;

        public static KeyboardState Keyboard_OldState;
        public static KeyboardState Keyboard_NewState;
        public static MouseState Mouse_OldState;
        public static MouseState Mouse_NewState;

        public static void Init(Game game, SpriteBatch spriteBatch, GraphicsDeviceManager graphics)
        {
            Game = game;
            SpriteBatch = spriteBatch;
            Graphics = graphics;
            // A 1×1 white texture can be tinted to any color by the draw color.
            Primitives.Pixel = new Texture2D(game.GraphicsDevice, 1, 1);
            Primitives.Pixel.SetData(new[] { Color.White });
            Library.FontTahomaNormal = game.Content.Load<SpriteFont>("fontTahomaNormal");
        }

        public static int ScreenWidth
        {
            // Reads the back buffer's actual size, which follows ApplyChanges rather than the
            // preferred values.
            get { return Game.GraphicsDevice.PresentationParameters.BackBufferWidth; }
        }

        public static int ScreenHeight
        {
            get { return Game.GraphicsDevice.PresentationParameters.BackBufferHeight; }
        }

        public static Rectangle ScreenRectangle
        {
            get { return new Rectangle(0, 0, ScreenWidth, ScreenHeight); }
        }

        public static bool IsFullscreen
        {
            get { return Graphics.IsFullScreen; }
            set
            {
                Graphics.IsFullScreen = value;
                // The new mode takes effect only once the graphics manager applies it.
                Graphics.ApplyChanges();
            }
        }

        public static void SetResolution(int width, int height)
        {
            Graphics.PreferredBackBufferWidth = width;
            Graphics.PreferredBackBufferHeight = height;
            Graphics.ApplyChanges();
        }

        /// <summary>
        /// Reads the keyboard and the mouse, initializes the current phase the first time it runs
        /// and updates it.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // The old state must be saved before the new one is read, or both would hold the same
            // frame and no edge would be seen.
            Keyboard_OldState = Keyboard_NewState;
            Keyboard_NewState = Keyboard.GetState();
            Mouse_OldState = Mouse_NewState;
            Mouse_NewState = Mouse.GetState();

            GamePhase phase = CurrentPhase;
            // A phase is initialized in its first update after it becomes CurrentPhase; the base
            // Initialize sets Initialized, so this runs once.
            if (!phase.Initialized)
                phase.Initialize(Game);
            phase.Update(Game, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public static void DrawPhase(GameTime gameTime)
        {
            CurrentPhase.Draw(SpriteBatch, Game, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Draws what is drawn over every phase; the phases of this game draw all they show
        /// themselves, so there is nothing more.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
        }

        public static bool WasKeyPressed(Keys key)
        {
            return Keyboard_NewState.IsKeyDown(key) && Keyboard_OldState.IsKeyUp(key);
        }

        public static bool WasKeyPressed(Keys key, ModifierKey modifier)
        {
            Keys left, right;
            switch (modifier)
            {
                case ModifierKey.Ctrl: left = Keys.LeftControl; right = Keys.RightControl; break;
                case ModifierKey.Shift: left = Keys.LeftShift; right = Keys.RightShift; break;
                case ModifierKey.Alt: left = Keys.LeftAlt; right = Keys.RightAlt; break;
                // Any modifier value other than Ctrl, Shift and Alt is checked against the Windows
                // keys.
                default: left = Keys.LeftWindows; right = Keys.RightWindows; break;
            }
            // The modifier only has to be down now: holding Ctrl first and then pressing S counts
            // as S with Ctrl.
            return WasKeyPressed(key) && (Keyboard_NewState.IsKeyDown(left) || Keyboard_NewState.IsKeyDown(right));
        }

        public static bool WasMouseLeftClick()
        {
            return Mouse_NewState.LeftButton == ButtonState.Pressed && Mouse_OldState.LeftButton == ButtonState.Released;
        }
    }
}
