/*
 * Runs the settings screen: a list of every resolution from Functions.GetAllResolutions, a
 * fullscreen toggle and a Return button. Each change is applied through Root at once, then written
 * as a SettingsStruct with BinaryFormatter to Settings.dat in a folder under the user's
 * application data directory. The resolution list is read only once, when the phase object is
 * constructed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using Auxiliary;

namespace GodWhoIsHated
{
    public class SettingsGamePhase : GodGamePhase
    {
        /// <summary>
        /// Filled by the constructor, which replaces the empty list from the initializer.
        /// </summary>
        List<Resolution> Resolutions = new List<Resolution>();

        public SettingsGamePhase()
            : base(GamePhaseID.SettingsMenu)
        {
            Resolutions = Functions.GetAllResolutions();
        }


        public override void Update(Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            if (!InTransition)
            {
                if (Root.WasMouseLeftClick())
                {
                    switch (God.overButton)
                    {
                        case ButtonID.Return:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.MainMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.ToggleFullScreen:
                            // The flag is flipped before saving, so the file records the new mode
                            // along with the current screen size.
                            Root.IsFullscreen = !Root.IsFullscreen;

                            try
                            {
                                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                                // The file is created if it does not exist. Any exception, such as
                                // a missing folder, falls into the empty catch, so the new mode
                                // still applies for this run but is not stored.
                                using (FileStream fs = new FileStream(path + @"\God, who is hated 2\Settings.dat", FileMode.OpenOrCreate, FileAccess.Write))
                                {
                                    BinaryFormatter bf = new BinaryFormatter();
                                    SettingsStruct ss = new SettingsStruct(Root.ScreenWidth, Root.ScreenHeight, Root.IsFullscreen, true);
                                    bf.Serialize(fs, ss);
                                    fs.Close();
                                }
                            }
                            catch { }

                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.SetResolution:
                            // The auxiliary value is the Resolution passed as the last DrawButton
                            // argument in Draw.
                            Resolution res = (Resolution)God.overButtonAuxiliaryData;
                            Root.SetResolution(res.Width, res.Height);

                            try
                            {
                                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                                using (FileStream fs = new FileStream(path + @"\God, who is hated 2\Settings.dat", FileMode.OpenOrCreate, FileAccess.Write))
                                {
                                    BinaryFormatter bf = new BinaryFormatter();
                                    // Saves res's values rather than Root's, together with the
                                    // current fullscreen flag; IsCreatedManually is true here, as
                                    // in the toggle branch.
                                    SettingsStruct ss = new SettingsStruct(res.Width, res.Height, Root.IsFullscreen, true);
                                    bf.Serialize(fs, ss);
                                    fs.Close();
                                }
                            }
                            catch { }
                            God.PlaySound(God.sndClick);

                            break;

                    }
                }
            }

            base.Update(God, elapsedSeconds);
        }

        public override void Draw(SpriteBatch sb, Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            Rectangle vp = new Rectangle(0, 0, Root.ScreenWidth, Root.ScreenHeight);

            sb.Draw(God.imgBackgroundParadise, vp, Color.White);

            sb.Draw(God.imgLogo, new Rectangle(vp.Width / 2 - God.imgLogo.Width / 4, 20, God.imgLogo.Width / 2, God.imgLogo.Height / 2), Color.White);

            int py = 0;
            foreach (Resolution res in Resolutions)
            {
                // One button per listed resolution, 40 pixels apart from y 250; the flag is true
                // for the one that matches the current screen size.
                God.DrawButton(ButtonID.SetResolution, res.ToString(), new Rectangle(10, 250 + py * 40, 300, 40), (res.Width == Root.ScreenWidth && res.Height == Root.ScreenHeight), res);
                py++;
            }

            // The flag reflects the current fullscreen state; no auxiliary value is passed.
            God.DrawButton(ButtonID.ToggleFullScreen, "Fullscreen mode", new Rectangle(330, 270, 300, 100), Root.IsFullscreen, null);
            God.DrawButton(ButtonID.Return, "Return", new Rectangle(vp.Width - 450, 520, 400, 100));

            base.Draw(sb, God, elapsedSeconds);
        }
    }
}
