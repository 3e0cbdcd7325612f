using Microsoft.Xna.Framework.Graphics;

namespace Auxiliary
{
    /// <summary>
    /// Shared resources, loaded from the game's content by Root.Init.
    /// </summary>
    public static class Library
    {
        public static SpriteFont FontTahomaNormal;
    }
}
