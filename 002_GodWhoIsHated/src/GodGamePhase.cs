/*
 * Plays a two-panel door animation that covers the screen between game phases and swaps in the
 * next phase while the doors are shut. ActivateDoorsClose records the target and starts closing.
 * Draw then advances DoorsPercentage each frame, and once the doors meet it builds the target
 * phase, makes it Root.CurrentPhase and marks the current phase for elimination. The new phase
 * starts with its doors shut and, through WaitThenActivateDoorsOpen, opens them after a short
 * pause, clearing InTransition when they are fully open. All of this timing runs inside Draw, so
 * the animation advances only while the phase is drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Auxiliary;

namespace GodWhoIsHated
{
    public class GodGamePhase : GamePhase
    {
        public bool DoorsActive;
        public bool DoorsClosing;
        public bool DoorsOpening;
        /// <summary>
        /// 0 means fully open, with both panels off-screen; 1 means fully closed, with each panel
        /// covering half the screen.
        /// </summary>
        public float DoorsPercentage;
        public GamePhaseID AfterDoorsGoWhere;
        public bool WaitingThenActivatingDoorOpen;
        public DateTime WaitingEndsOn;

        /// <summary>
        /// Shows the doors fully shut and arms a timer; Draw calls ActivateDoorsOpen once the timer
        /// passes. On a freshly built phase neither direction flag is set, so until then the doors
        /// stay shut and still.
        /// </summary>
        public void WaitThenActivateDoorsOpen(float secs)
        {
            DoorsPercentage = 1;
            WaitingThenActivatingDoorOpen = true;
            WaitingEndsOn = DateTime.Now.AddSeconds(secs);
        }

        /// <summary>
        /// Starts from fully open and remembers which phase to build once the doors meet.
        /// </summary>
        public void ActivateDoorsClose(GamePhaseID thenwhere)
        {
            AfterDoorsGoWhere = thenwhere;
            DoorsPercentage = 0;
            DoorsOpening = false;
            DoorsActive = true;
            DoorsClosing = true;
        }

        public void ActivateDoorsOpen()
        {
            DoorsPercentage = 1;
            DoorsOpening = true;
            DoorsActive = true;
            DoorsClosing = false;
        }

        public override void Draw(SpriteBatch sb, Microsoft.Xna.Framework.Game g, float elapsedSeconds)
        {
            Rectangle screenrectangle = Root.ScreenRectangle;
            GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;
            if (WaitingThenActivatingDoorOpen && DateTime.Now > WaitingEndsOn)
            {
                WaitingThenActivatingDoorOpen = false;
                ActivateDoorsOpen();
            }
            if (DoorsActive)
            {
                GodGamePhase nextPhase;
                if (DoorsOpening)
                {
                    // The rate is 4 per second of elapsed time, so a full open or close takes 0.25
                    // s; at 60 fps each frame moves the doors by about 0.067.
                    DoorsPercentage -= 4 * elapsedSeconds;
                    if (DoorsPercentage <= 0)
                    {
                        // This is the only place InTransition clears, which lets subclasses that
                        // check it accept input again.
                        InTransition = false;
                        DoorsActive = false;
                    }
                }
                else if (DoorsClosing)
                {
                    DoorsPercentage += 4 * elapsedSeconds;
                    if (DoorsPercentage >= 1)
                    {
                        // The mouse is shown for every target except IN_GAME, which hides it again
                        // below.
                        game.IsMouseVisible = true;
                        ScheduledForElimination = true;
                        nextPhase = null;
                        switch (AfterDoorsGoWhere)
                        {
                            case GamePhaseID.IG_SETTINGS: nextPhase = new SettingsGamePhase(); break;
                            case GamePhaseID.MAIN_MENU: nextPhase = new MenuGamePhase(); break;
                            case GamePhaseID.CAMPAIGN_MENU: nextPhase = new CampaignMenuPhase(); break;
                            // Load and save share one phase type, and the two flags choose its
                            // mode.
                            case GamePhaseID.LOAD_GODS_SKETCHBOOK_PAGE: LoadSaveProfilePhase tolsph = new LoadSaveProfilePhase();
                                tolsph.IsLoadPhase = true; tolsph.IsSavePhase = false; nextPhase = tolsph; break;
                            case GamePhaseID.SAVE_GODS_SKETCHBOOK_PAGE: LoadSaveProfilePhase tosvph = new LoadSaveProfilePhase();
                                tosvph.IsLoadPhase = false; tosvph.IsSavePhase = true;
                                // -1 marks that no profile is active, in which case ChosenProfile
                                // is left untouched.
                                if (game.ActiveProfileID != -1)
                                {
                                    tosvph.ChosenProfile = game.ActiveProfileID;
                                }
                                nextPhase = tosvph; break;
                            case GamePhaseID.INTRO_STORY: nextPhase = new IntroStoryPhase(); break;
                            case GamePhaseID.GODS_STORE: nextPhase = new GodStorePhase(); break;
                            case GamePhaseID.IN_GAME: nextPhase = new InGamePhase();
                                game.IsMouseVisible = false; 
                                break;
                            case GamePhaseID.OUTRO_STORY: 
                                // IsOutro is set before Initialize because Initialize picks the
                                // outro or intro picture from it.
                                nextPhase = new IntroStoryPhase();
                                ((IntroStoryPhase)nextPhase).IsOutro = true;
                                ((IntroStoryPhase)nextPhase).Initialize(game);
                                break;
                            case GamePhaseID.DEFEAT_SCREEN: nextPhase = new DefeatScreenPhase(); break;
                            case GamePhaseID.VICTORY_CERTIFICATE: nextPhase = new VictoryCertificatePhase(); break;
                        }
                        Root.CurrentPhase = nextPhase;
                        // The new phase is handed over with its doors drawn shut; after 0.3 s it
                        // starts opening them, and InTransition stays true until they are fully
                        // open.
                        nextPhase.WaitThenActivateDoorsOpen(0.3f);
                        nextPhase.InTransition = true;
                        nextPhase.DoorsActive = true;
                    }
                }
                // Each panel is half the screen wide and slides in from its own side. With a width
                // of 800 and DoorsPercentage 0.5, the left panel's x is 0.5*400 - 400 = -200 and
                // the right panel's x is 800 - 200 = 600, so each shows 200 px.
                int movedLeftEdgeX = (int)(DoorsPercentage * screenrectangle.Width / 2 - screenrectangle.Width / 2);
                int movedRightEdgeX = screenrectangle.Width - (int)(DoorsPercentage * screenrectangle.Width / 2);
                sb.Draw(game.imgDoorsLeft, new Rectangle(movedLeftEdgeX, 0, screenrectangle.Width / 2, screenrectangle.Height), Color.White);
                sb.Draw(game.imgDoorsRight, new Rectangle(movedRightEdgeX, 0, screenrectangle.Width / 2, screenrectangle.Height), Color.White);
            }
            // The doors are drawn before base.Draw, and subclasses call this method last, so the
            // panels cover the phase's own content.
            base.Draw(sb, g, elapsedSeconds);
        }

        public GodGamePhase(GamePhaseID id)
            : base(id)
        {
        }
    }

}
