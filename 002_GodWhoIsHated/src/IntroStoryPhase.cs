/*
 * Shows a scrolling story picture over the level's faded background, either before a level or,
 * when IsOutro is set, after it. IsOutro has to be set before Initialize runs, because Initialize
 * starts the music, loads the current level and picks the picture by level id and by that flag.
 * Update scrolls the picture upward at a speed the player chooses with buttons drawn in Draw.
 * While no door transition is running, Update also turns a left click on a button into a speed
 * change or into a door close toward the store, the campaign menu, the next mission or the victory
 * certificate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Auxiliary;

namespace GodWhoIsHated
{
    public class IntroStoryPhase : GodGamePhase
    {
        public Texture2D StoryTexture;
        public Texture2D BackgroundImage;
        public float TextureTopY;
        private bool _isOutro = false;
        public bool IsOutro { get { return _isOutro; } set { _isOutro = value; } }
        public int SpeedCategory = 1; // -2 reverse, 0 zero, 1 normal, 3 godlike :)

        public IntroStoryPhase()
            : base(GamePhaseID.INTRO_STORY)
        {

        }

        /// <summary>
        /// Levels 1 to 5 each have their own intro and outro picture, and any other id falls back
        /// to imgBackgroundCzech. CurrentLevel is looked up first because BackgroundImage is read
        /// from it further down.
        /// </summary>
        public override void Initialize(Microsoft.Xna.Framework.Game g)
        {
            GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;
            game.PlayAndRepeatMusic(game.songHappyDays);

            game.CurrentLevel = game.GetLevelById(game.CurrentLevelID);
            if (IsOutro)
            {
                switch (game.CurrentLevelID)
                {
                    case 1 : StoryTexture = game.imgOutro1; break;
                    case 2 : StoryTexture = game.imgOutro2; break;
                    case 3 : StoryTexture = game.imgOutro3; break;
                    case 4 : StoryTexture = game.imgOutro4; break;
                    case 5 : StoryTexture = game.imgOutro5; break;
                    default : StoryTexture = game.imgBackgroundCzech; break;
                }
            }else{
                switch (game.CurrentLevelID)
                {
                    case 1: StoryTexture = game.imgIntro1; break;
                    case 2: StoryTexture = game.imgIntro2; break;
                    case 3: StoryTexture = game.imgIntro3; break;
                    case 4: StoryTexture = game.imgIntro4; break;
                    case 5: StoryTexture = game.imgIntro5; break;
                    default: StoryTexture = game.imgBackgroundCzech; break;
                }
            }
            // The text starts 300 px above the bottom edge, which is 100 px above the 200-px lower
            // bar, and scrolls up from there.
            TextureTopY = Root.ScreenHeight - 300;
            
            BackgroundImage = game.CurrentLevel.Background;
            base.Initialize(game);
        }

        public override void Update(Microsoft.Xna.Framework.Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;

            // The step is per frame and is not scaled by elapsedSeconds: normal speed moves 0.25
            // px each frame, GODLIKE moves 0.75 px, and reverse moves the text down by 0.5 px.
            TextureTopY -= SpeedCategory / 4f;
            // Stops the upward scroll once the picture's bottom sits 210 px above the screen
            // bottom, 10 px above the lower bar. For example, with a screen height of 720 and a
            // picture height of 1000, the limit is TextureTopY = 720 - 210 - 1000 = -490. Only
            // this upward end is bounded.
            if (TextureTopY + StoryTexture.Height < Root.ScreenHeight - 210)
            {
                TextureTopY = Root.ScreenHeight - 210 - StoryTexture.Height;
            }
            // Clicks are ignored while the doors are moving, so one click cannot start two
            // transitions.
            if (!InTransition)
            {
                if (Root.WasMouseLeftClick())
                {
                    switch (game.overButton)
                    {
                        case ButtonID.ReturnToCampaignMenu: InTransition = true; ActivateDoorsClose(GamePhaseID.CAMPAIGN_MENU); game.PlaySound(game.sndClick); break;
                        case ButtonID.ProceedToStore: InTransition = true; ActivateDoorsClose(GamePhaseID.GODS_STORE); game.PlaySound(game.sndClick); break;
                        // Speed buttons only change the scroll rate and start no transition.
                        case ButtonID.SetScrollSpeed: SpeedCategory = (int)game.overButtonAuxiliaryData; game.PlaySound(game.sndClick); break;
                        // Closes the doors toward a fresh story phase and sets the level id from
                        // the button's value, which on the outro is the current level plus one.
                        case ButtonID.StartMission: InTransition = true; ActivateDoorsClose(GamePhaseID.INTRO_STORY); game.CurrentLevelID = (int)game.overButtonAuxiliaryData; game.PlaySound(game.sndClick); break;
                        case ButtonID.VictoryCertificate: InTransition = true; ActivateDoorsClose(GamePhaseID.VICTORY_CERTIFICATE); game.PlaySound(game.sndClick); break;
                    }
                }
            }
            base.Update(game, elapsedSeconds);
        }

        public override void Draw(SpriteBatch sb, Microsoft.Xna.Framework.Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;
            Rectangle wr = new Rectangle(0, 0, Root.ScreenWidth, Root.ScreenHeight);

            sb.Draw(BackgroundImage, wr, Color.White);
            // A white fill at alpha 200 fades the level background behind the story picture.
            Primitives.FillRectangle(wr, Color.FromNonPremultiplied(255, 255, 255, 200));

            // An x of Width/2 - 400 centres a picture that is 800 px wide.
            sb.Draw(StoryTexture, new Vector2(wr.Width/2 - 400, TextureTopY), Color.White);

            // The bars are drawn after the picture, so the text scrolls underneath them.
            sb.Draw(game.imgIntroLowerBar, new Rectangle(0, wr.Height - 200, wr.Width, 200), Color.White);
            if (IsOutro)
            {
                sb.Draw(game.imgVictoryUpperBar, new Rectangle(0, 0, wr.Width, 100), Color.White);
            }
            else {
                sb.Draw(game.imgIntroUpperBar, new Rectangle(0, 0, wr.Width, 100), Color.White);
            }

            // Each speed button is highlighted when SpeedCategory equals the trailing value passed
            // with it.
            game.DrawButton(ButtonID.SetScrollSpeed, "Reverse thrust", new Rectangle(wr.Width - 250, wr.Height - 180, 200, 40), SpeedCategory == -2, -2);
            game.DrawButton(ButtonID.SetScrollSpeed, "Zero speed", new Rectangle(wr.Width - 250, wr.Height - 140, 200, 40), SpeedCategory == 0, 0);
            game.DrawButton(ButtonID.SetScrollSpeed, "Normal speed", new Rectangle(wr.Width - 250, wr.Height - 100, 200, 40), SpeedCategory == 1, 1);
            game.DrawButton(ButtonID.SetScrollSpeed, "GODLIKE speed", new Rectangle(wr.Width - 250, wr.Height - 60, 200, 40), SpeedCategory == 3, 3);
            if (IsOutro)
            {
                // Level 5's outro offers the certificate instead of a next mission.
                if (game.CurrentLevelID == 5)
                {
                    game.DrawButton(ButtonID.VictoryCertificate, "View victory certificate", new Rectangle(wr.Width/2 - 200, wr.Height - 70, 400, 50), false);
                }else{
                    game.DrawButton(ButtonID.StartMission, "Go to next mission", new Rectangle(wr.Width / 2 - 200, wr.Height - 70, 400, 50), false, game.CurrentLevelID+1);
                }
                game.DrawButton(ButtonID.ReturnToCampaignMenu, "Campaign menu", new Rectangle(20, wr.Height - 70, 200, 50), false);
            }
            else
            {
                game.DrawButton(ButtonID.ProceedToStore, "Proceed to God's store", new Rectangle(wr.Width/2 - 200, wr.Height - 70, 400, 50), false);
                game.DrawButton(ButtonID.ReturnToCampaignMenu, "Abort mission", new Rectangle(20, wr.Height - 70, 200, 50), false);
            }
            
            // Called last so that the door panels drawn by GodGamePhase cover everything drawn
            // above.
            base.Draw(sb, game, elapsedSeconds);
        }
    }
}
