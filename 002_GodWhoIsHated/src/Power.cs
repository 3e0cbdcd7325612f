/*
 * Describes one buyable power and how many charges the player holds. The constructor fills in the
 * name, description, cost and icon from the PowerID. An ID without a case keeps null text, a cost
 * of 0 and no icon.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace GodWhoIsHated
{
    [Serializable]
    public class Power
    {
        public PowerID ID;
        public string Name;
        public string Description;
        public int Amount;
        public int Cost;
        /// <summary>
        /// Left out of serialization, so a Power restored from a saved profile has a null Icon
        /// until code sets it again.
        /// </summary>
        [NonSerialized]
        public Texture2D Icon;
        /// <summary>
        /// Not set by the constructor, so it starts at DateTime's default value.
        /// </summary>
        public DateTime CoolsDownWhen;

        public Power(PowerID id, int amount)
        {
            ID = id;
            Amount = amount;

            switch (id)
            {
                case PowerID.LightningBolt:
                    // Icons come from the static GodWhoIsHatedGame.Main, so that instance and its
                    // textures must be loaded before any Power, and therefore any PlayerObject, is
                    // built.
                    Icon = GodWhoIsHatedGame.Main.imgButtonLightning;
                    Name = "Lightning Bolt";
                    Description = "Destroys several trucks diretly beneath you instantly.";
                    Cost = 800;
                    break;

                case PowerID.RayOfLight:
                    Icon = GodWhoIsHatedGame.Main.imgButtonRay;
                    Name = "Ray of Destruction";
                    Description = "Several very accurate rays of light cause trucks to explode.";
                    Cost = 2600;
                    break;

                case PowerID.MeteorStorm:
                    Icon = GodWhoIsHatedGame.Main.imgButtonMeteorStorm;
                    Name = "Meteor Storm";
                    Description = "Many meteors clear the site near the Tower of enemies.";
                    Cost = 2750;
                    break;

                case PowerID.Tornado:
                    Icon = GodWhoIsHatedGame.Main.imgButtonTornado;
                    Name = "Tornado";
                    Description = "Sweeps all enemies from the battlefield.";
                    Cost = 7000;
                    break;

                case PowerID.Night:
                    Icon = GodWhoIsHatedGame.Main.imgButtonNight;
                    Name = "Artificial Night";
                    Description = "All trucks explode instantaneously (better than tornado, but not as cool).";
                    Cost = 8000;
                    break;
            }
        }
    }
}
