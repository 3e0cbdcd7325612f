/*
 * Runs the main menu. Draw places the Campaign, Load game, Settings and Quit buttons, plus a
 * Continue button when God.CanContinueGame is true. Update turns a left click on one of them into
 * a door transition to its phase, or into an exit. Initialize starts the menu music.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using Auxiliary;

namespace GodWhoIsHated
{
    public class MenuGamePhase : GodGamePhase
    {
        public MenuGamePhase()
            : base(GamePhaseID.MainMenu)
        {
        }
        
        public override void Initialize(Game g)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            God.PlayAndRepeatMusic(God.songMenu);

            base.Initialize(God);
        }

        public override void Update(Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            // Clicks are ignored while the doors are moving.
            if (!InTransition)
            {
                if (Root.WasMouseLeftClick())
                {
                    switch (God.overButton)
                    {
                        case ButtonID.Quit:
                            // Exit is requested before the click sound is played, and no
                            // transition is started.
                            God.Exit();
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.Settings:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.SettingsMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        // Leads to the same LoadGameMenu phase that the campaign menu uses.
                        case ButtonID.LoadProfile:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.LoadGameMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.Campaign:
                            InTransition = true;
                            // A fresh PlayerObject resets progress before the campaign menu opens:
                            // 5000 gold, only level 1 unlocked and zero charges of every power.
                            God.Player = new PlayerObject();
                            ActivateDoorsClose(GamePhaseID.CampaignMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        // Continuing goes to the campaign menu with the existing Player and its
                        // unlocked levels.
                        case ButtonID.ContinueGame:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.CampaignMenu);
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

            // The logo is drawn at half size, centred horizontally, 20 pixels from the top.
            sb.Draw(God.imgLogo, new Rectangle(vp.Width / 2 - God.imgLogo.Width / 4, 20, God.imgLogo.Width / 2, God.imgLogo.Height / 2), Color.White);

            // With a game to continue, a continue button is added above and the new-game button
            // is relabelled; it keeps ButtonID.Campaign and its spot.
            if (God.CanContinueGame)
            {
                God.DrawButton(ButtonID.ContinueGame, "Continue previous game", new Rectangle(vp.Width - 450, 340, 400, 70));
                God.DrawButton(ButtonID.Campaign, "New game", new Rectangle(vp.Width - 450, 420, 400, 70));
            }
            else
                God.DrawButton(ButtonID.Campaign, "Campaign", new Rectangle(vp.Width - 450, 420, 400, 70));

            // Load, Settings and Quit keep fixed rows 80 pixels apart below the campaign button,
            // whichever label that button shows.
            God.DrawButton(ButtonID.LoadProfile, "Load game", new Rectangle(vp.Width - 450, 500, 400, 70));
            God.DrawButton(ButtonID.Settings, "Settings", new Rectangle(vp.Width - 450, 580, 400, 70));
            God.DrawButton(ButtonID.Quit, "Quit", new Rectangle(vp.Width - 450, 660, 400, 70));

            base.Draw(sb, God, elapsedSeconds);
        }
    }
}
