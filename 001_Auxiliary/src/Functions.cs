/*
 * Builds the list of distinct screen sizes that the default graphics adapter supports, in the
 * adapter's own order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Auxiliary
{
    public static class Functions
    {
        /// <summary>
        /// The display modes of the graphics adapter, one per screen size.
        /// </summary>
        public static List<Resolution> GetAllResolutions()
        {
            List<Resolution> resolutions = new List<Resolution>();
            foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                // Modes that share a size but differ in other fields, such as the surface format,
                // are kept only once.
                if (!resolutions.Exists(r => r.Width == mode.Width && r.Height == mode.Height))
                    resolutions.Add(new Resolution(mode.Width, mode.Height));
            }
            return resolutions;
        }
    }
}
