/*
 * Serves as both the load screen and the save screen, chosen by IsLoadPhase or IsSavePhase;
 * nothing in this class sets those flags. Initialize reloads every profile into God.Profiles, and
 * Draw lists them as ChooseProfile buttons, each carrying its index. Update passes a clicked index
 * to God.LoadProfile or God.SaveProfile and then closes the doors to the campaign menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Auxiliary;

namespace GodWhoIsHated
{
    public class LoadSaveProfilePhase : GodGamePhase
    {
        /// <summary>
        /// Holds -1 until a profile is clicked on this screen; Draw then flags that index instead
        /// of the active profile.
        /// </summary>
        public int ChosenProfile { get; set; }

        public bool IsLoadPhase { get; set; }
        public bool IsSavePhase { get; set; }

        public LoadSaveProfilePhase()
            : base(GamePhaseID.LoadGameMenu)
        {
            ChosenProfile = -1;
        }

        public override void Initialize(Game g)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            // Reloading on each entry means the list shows profiles saved since the screen was
            // last shown.
            God.LoadAllProfilesIntoMemory();

            base.Initialize(God);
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
                        case ButtonID.ReturnToCampaignMenu:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.CampaignMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.ReturnToMainMenu:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.MainMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.ChooseProfile:
                            // The index is the loop counter i, passed as the last DrawButton
                            // argument in Draw.
                            int profileID = (int)God.overButtonAuxiliaryData;
                            // If neither flag is set, a profile click only plays the sound and the
                            // screen stays open.
                            if (IsLoadPhase)
                            {
                                ChosenProfile = profileID;
                                God.LoadProfile(profileID);

                                InTransition = true;
                                ActivateDoorsClose(GamePhaseID.CampaignMenu);
                            }
                            else if (IsSavePhase)
                            {
                                ChosenProfile = profileID;
                                God.SaveProfile(profileID);

                                InTransition = true;
                                ActivateDoorsClose(GamePhaseID.CampaignMenu);
                            }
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

            // The heading follows the same flags; with neither set, no heading is drawn.
            if (IsLoadPhase)
                Primitives.DrawMultiLineText("Load profile", new Rectangle(0, 220, vp.Width, 100), Color.Black, God.fontBig, Primitives.TextAlignment.Center);
            else if (IsSavePhase)
                Primitives.DrawMultiLineText("Save profile", new Rectangle(0, 220, vp.Width, 100), Color.Black, God.fontBig, Primitives.TextAlignment.Center);
            
            for (int i = 0; i < GodWhoIsHatedGame.MAXPROFILENUMBER; i++)
            {
                // Slot index 7 is labelled as the autosave, and every other slot by its 1-based
                // number; the text comes from ToString of God.Profiles[i]. Rows are 40 pixels tall
                // from y 330. The flag is true for the clicked profile or, when none was clicked,
                // for the active one.
                God.DrawButton(ButtonID.ChooseProfile, (i == 7 ? "Autosave - " : (i + 1) + ". ") + God.Profiles[i].ToString(), new Rectangle(50, 330 + i * 40, 400, 40), ChosenProfile == i || (ChosenProfile == -1 && God.ActiveProfileID == i), i);
            }

            
            God.DrawButton(ButtonID.ReturnToCampaignMenu, "Return to Campaign menu", new Rectangle(vp.Width - 450, 520, 400, 100));
            God.DrawButton(ButtonID.ReturnToMainMenu, "Return to Main menu", new Rectangle(vp.Width - 450, 630, 400, 100));

            base.Draw(sb, God, elapsedSeconds);
        }
    }
}
