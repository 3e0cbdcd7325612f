/*
 * Shows the campaign screen, where the player picks an unlocked level or moves on to the profile
 * screens or the main menu. Draw lays out one StartMission button per unlocked level, each given
 * its level number as the last DrawButton argument. On a left click outside a transition, Update
 * reads God.overButton and its auxiliary value and starts the door transition to the matching
 * phase. Initialize starts the menu music before the base setup.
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
    public class CampaignMenuPhase : GodGamePhase
    {
        public CampaignMenuPhase()
            : base(GamePhaseID.CampaignMenu)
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

            // Input is handled only while no transition runs; InTransition is set before
            // ActivateDoorsClose, so clicks on later frames cannot pick a second target while the
            // doors close.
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

                        case ButtonID.SaveProfile:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.SaveGameMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.LoadProfile:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.LoadGameMenu);
                            God.PlaySound(God.sndClick);
                            break;

                        case ButtonID.StartMission:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.Briefing);

                            // The auxiliary value is the level number given to DrawButton in Draw;
                            // storing it in CurrentLevelID lets GodStorePhase.Initialize fetch
                            // that level through GetLevelById.
                            God.CurrentLevelID = (int)God.overButtonAuxiliaryData;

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

            // Level 1 is always listed; each later level appears only when MaximumLevelAccessible
            // exceeds the number before it. For example, a value of 3 shows levels 1 to 3, in rows
            // 60 pixels apart starting at y 300.
            God.DrawButton(ButtonID.StartMission, "1. Tutorial (Czech Republic)", new Rectangle(10, 300, 400, 50), false, 1);
       
            if (God.Player.MaximumLevelAccessible > 1)
                God.DrawButton(ButtonID.StartMission, "2. Stonehenge (United Kingdom)", new Rectangle(10, 360, 400, 50), false, 2);
            if (God.Player.MaximumLevelAccessible > 2)
                God.DrawButton(ButtonID.StartMission, "3. Ice (Sweden)", new Rectangle(10, 420, 400, 50), false, 3);
            if (God.Player.MaximumLevelAccessible > 3)
                God.DrawButton(ButtonID.StartMission, "4. The Two Towers (France)", new Rectangle(10, 480, 400, 50), false, 4);
            if (God.Player.MaximumLevelAccessible > 4)
                God.DrawButton(ButtonID.StartMission, "5. The Final Battle (Slovakia)", new Rectangle(10, 540, 400, 50), false, 5);


            // The profile and return buttons sit in a right-hand column starting 450 pixels in
            // from the right edge, 110 pixels apart.
            God.DrawButton(ButtonID.LoadProfile, "Load profile", new Rectangle(vp.Width - 450, 300, 400, 100));
            God.DrawButton(ButtonID.SaveProfile, "Save profile", new Rectangle(vp.Width - 450, 410, 400, 100));
            God.DrawButton(ButtonID.Return, "Return", new Rectangle(vp.Width - 450, 520, 400, 100));

            base.Draw(sb, God, elapsedSeconds);
        }
    }
}
