/*
 * Shows the total-victory picture stretched over the whole screen. When the phase initializes, it
 * first writes that texture as CERTIFICATE.png in the process's working directory. Pressing Escape
 * leaves for the god store through the door-closing transition.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Auxiliary;

namespace GodWhoIsHated
{
    public class VictoryCertificatePhase : GodGamePhase
    {
        public VictoryCertificatePhase() :
            base((GamePhaseID)GodGamePhaseID.VictoryCertificate)
        {
        }

        public override void Initialize(Game g)
        {
            GodWhoIsHatedGame gw = (GodWhoIsHatedGame)g;
            try
            {
                // FileMode.Create overwrites an earlier certificate, and any write failure is
                // ignored so the phase still initializes.
                using (FileStream fs = new FileStream("CERTIFICATE.png", FileMode.Create, FileAccess.Write))
                {
                    gw.imgTotalVictory.SaveAsPng(fs,
                        gw.imgTotalVictory.Width,
                        gw.imgTotalVictory.Height);
                }
            }
            catch { }
            base.Initialize(gw);
        }

        public override void Update(Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame gw = (GodWhoIsHatedGame)g;

            if (Root.WasKeyPressed(Keys.Escape) && !InTransition)
            {
                // Set at once so that further Escape presses during the door animation do not
                // start the transition again.
                InTransition = true;
                ActivateDoorsClose((GamePhaseID)(GodGamePhaseID.GodStore));
            }

            base.Update(gw, elapsedSeconds);
        }

        public override void Draw(SpriteBatch sb, Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame gw = (GodWhoIsHatedGame)g;

            Rectangle vp = new Rectangle(0, 0, Root.ScreenWidth, Root.ScreenHeight);
            sb.Draw(gw.imgTotalVictory, vp, Color.White);

            base.Draw(sb, gw, elapsedSeconds);
        }
    }
}
