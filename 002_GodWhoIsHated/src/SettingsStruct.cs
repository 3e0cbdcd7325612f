/*
 * Serializable record of screen width, height, the fullscreen flag and whether the settings came
 * from a manual choice, as written by the settings screen.
 */
using System;

namespace GodWhoIsHated
{
    [Serializable]
    public class SettingsStruct
    {
        public int Width, Height;
        public bool Fullscreen;
        public bool IsCreatedManually;

        public SettingsStruct(int w, int h, bool fs, bool manually)
        {
            IsCreatedManually = manually;
            Fullscreen = fs;
            Height = h;
            Width = w;
        }
    }
}
