/*
 * Runs the shop screen shown before a mission, where gold buys charges of each power. Initialize
 * loads the current level from CurrentLevelID so that its background can be drawn under a
 * translucent white wash. Draw renders the power list and also records in MouseOverPower which
 * affordable icon the mouse is on. The next Update uses that value to charge a click, so buying
 * relies on Draw having run first. A Start button closes the doors into the InGame phase.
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
    public class GodStorePhase : GodGamePhase
    {
        public Texture2D BackgroundImage;
        /// <summary>
        /// PowerID.Null means no affordable icon is under the mouse; Draw clears and resets this
        /// field every frame.
        /// </summary>
        public PowerID MouseOverPower = PowerID.Null;

        public GodStorePhase()
            : base(GamePhaseID.StoreBuildPhase)
        {
        }

        public override void Initialize(Game g)
        {
            GodWhoIsHatedGame main = (GodWhoIsHatedGame)g;

            // Stores the level on God.CurrentLevel as well as taking its background for Draw.
            main.CurrentLevel = main.GetLevelById(main.CurrentLevelID);
            BackgroundImage = main.CurrentLevel.Background;
                        
            base.Initialize(main);
        }

        public override void Update(Game g, float elapsedSeconds)
        {
            GodWhoIsHatedGame God = (GodWhoIsHatedGame)g;

            if (!InTransition)
            {
                if (Root.WasMouseLeftClick())
                {
                    // Buying powers
                    if (MouseOverPower != PowerID.Null)
                    {
                        // Draw sets MouseOverPower only when Gold was at least the power's cost.
                        // For example, with 5000 gold, buying one Lightning Bolt at 800 leaves
                        // 4200 gold and an Amount of 1.
                        God.Player.Gold -= God.Player.Powers[MouseOverPower].Cost;
                        God.Player.Powers[MouseOverPower].Amount += 1;

                        God.PlaySound(God.sndClick);
                    }

                    // Other buttons
                    switch(God.overButton)
                    {
                        case ButtonID.ProceedToGame:
                            InTransition = true;
                            ActivateDoorsClose(GamePhaseID.InGame);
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

            sb.Draw(BackgroundImage, vp, Color.White);
            // A white layer with alpha 200 of 255 mutes the level background behind the black
            // text.
            Primitives.FillRectangle(vp, Color.FromNonPremultiplied(255, 255, 255, 200));

            sb.Draw(God.imgGodStoreUpperBar, new Rectangle(0, 0, vp.Width, 100), Color.White);
            
            // Gold
            sb.Draw(God.imgGoldIcon, new Rectangle(10, 700, 50, 50), Color.White);
            Primitives.DrawSingleLineText(God.Player.Gold.ToString(), new Vector2(70, 710), Color.Black, God.fontGreater);

            // Powers to buy
            int py = 200;
            // Cleared before the loop, so a power that is no longer hovered or affordable stops
            // being buyable.
            MouseOverPower = PowerID.Null;
            foreach (var item in God.Player.Powers)
            {
                int px = 80;
                // Each power gets an 80 by 80 icon at x 80, with rows stepping 80 pixels down from
                // y 200.
                Rectangle iconrec = new Rectangle(px, py, 80, 80);
                
                // Affordable icons show in full color when hovered and under a light dark overlay
                // otherwise. Unaffordable ones are tinted grey and never become MouseOverPower.
                if (God.Player.Gold >= item.Value.Cost)
                {
                    if (God.IsMouseOver(iconrec))
                    {
                        MouseOverPower = item.Value.ID;
                        sb.Draw(item.Value.Icon, iconrec, Color.White);
                    }
                    else
                    {
                        sb.Draw(item.Value.Icon, iconrec, Color.White);
                        Primitives.FillRectangle(iconrec, Color.FromNonPremultiplied(0, 0, 0, 50));
                    }
                }
                else
                {
                    sb.Draw(item.Value.Icon, iconrec, Color.FromNonPremultiplied(80, 80, 80, 255));
                }

                // The owned amount is centred in the 80-pixel strip to the left of the icon.
                Primitives.DrawMultiLineText(item.Value.Amount.ToString(), new Rectangle(0, py, 80, 80), Color.Black, God.fontGreater, Primitives.TextAlignment.Center);

                Primitives.DrawSingleLineText(item.Value.Name + " (cost: " + item.Value.Cost + ")", new Vector2(px + 90, py), Color.Black, God.fontBold);
                Primitives.DrawSingleLineText(item.Value.Description, new Vector2(px + 90, py + 24), Color.Black, Library.FontTahomaNormal);

                py += 80;
            }

            // With the five powers that PlayerObject creates, py ends the loop at 600 and becomes
            // 650, so the tip box starts at y 630.
            py += 50;

            // Level-specific advices
            string levelspecific_advice = "";
            // A level ID with no case keeps the empty tip.
            switch (God.CurrentLevelID)
            {
                // With the starting 5000 gold, three bolts at 800 and one ray at 2600 cost exactly
                // 5000.
                case 1: levelspecific_advice = "Trusty tip: The recommended product mix for a beginning god is 3 lightning bolts and 1 ray of destruction."; break;
                case 2: levelspecific_advice = "Shopkeeper tip: The United Kingdom provides its trucks with larger batteries. There will be few trucks, but each will carry a lot of god-killing energy."; break;
                case 3: levelspecific_advice = "Shopkeeper tip: Sweden believes quantity equals victory and so while they don't have powerful batteries, the number of trucks more than make up for it."; break;
                case 4: levelspecific_advice = "Shopkeeper tip: I have hear the tornado is pretty cool. Not to mention expensive. You should buy it."; break;
                case 5: levelspecific_advice = "Shopkeeper tip: We're in this together, GOD. If you die, I lose all of my customers. So hang in there. Do this... for me."; break;
            }
            Primitives.DrawMultiLineText(levelspecific_advice, new Rectangle(50, py-20, vp.Width - 100, 300), Color.Black, Library.FontTahomaNormal, Primitives.TextAlignment.HorCenterTop);

            // Start button
            God.DrawButton(ButtonID.ProceedToGame, "Start mission!", new Rectangle(vp.Width / 2 - 200, vp.Height - 70, 400, 50));

            base.Draw(sb, God, elapsedSeconds);
        }
    }
}
