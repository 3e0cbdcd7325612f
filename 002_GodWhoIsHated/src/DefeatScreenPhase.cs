/*
 * Displays the defeat image over the whole screen and waits for any input before returning to the
 * campaign menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Auxiliary;

namespace GodWhoIsHated
{
    public class DefeatScreenPhase : GodGamePhase
    {
        public DefeatScreenPhase()
            : base(GamePhaseID.DefeatScreen)
        {
        }

        public override void Initialize(Game g)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            base.Initialize(God);
        }

        public override void Update(Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            // Any key down in the current keyboard state, or a left click, counts as input. The
            // InTransition check starts the doors to CampaignMenu only once, even if keys stay
            // held over several frames. Unlike the menus, this phase plays no click sound.
            if (Root.Keyboard_NewState.GetPressedKeys().Length > 0 || Root.WasMouseLeftClick())
            {
                if (!InTransition)
                {
                    InTransition = true;
                    ActivateDoorsClose(GamePhaseID.CampaignMenu);
                }
            }
            
            base.Update(God, elapsedSeconds);
        }

        public override void Draw(SpriteBatch sb, Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;
            
            Rectangle vp = new Rectangle(0, 0, Root.ScreenWidth, Root.ScreenHeight);

            // The image is stretched to the full viewport.
            sb.Draw(God.imgTotalDefeat, vp, Color.White);

            base.Draw(sb, God, elapsedSeconds);
        }
    }
}
