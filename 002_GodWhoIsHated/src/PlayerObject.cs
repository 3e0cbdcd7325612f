/*
 * Holds one player's progress and is marked serializable: gold, the highest unlocked level, and a
 * dictionary of the five powers, each created with zero charges.
 */
using System;
using System.Collections.Generic;

using Auxiliary;

namespace GodWhoIsHated
{
    [Serializable]
    public class PlayerObject
    {
        public int Gold = 5000;
        public int MaximumLevelAccessible = 1;
        public Dictionary<PowerID, Power> Powers = new Dictionary<PowerID, Power>();

        public PlayerObject()
        {
            Powers.Add(PowerID.LightningBolt, new Power(PowerID.LightningBolt, 0));
            Powers.Add(PowerID.RayOfLight, new Power(PowerID.RayOfLight, 0));
            Powers.Add(PowerID.MeteorStorm, new Power(PowerID.MeteorStorm, 0));
            Powers.Add(PowerID.Tornado, new Power(PowerID.Tornado, 0));
            Powers.Add(PowerID.Night, new Power(PowerID.Night, 0));
        }

        public override string ToString()
        {
            // A value of 6 means all five campaign levels are done; any other value prints as a
            // level, e.g. "Level 3 (gold: 4200)".
            if (MaximumLevelAccessible == 6)
                return "Game completed (gold: " + Gold + ")";
            else
                return "Level " + MaximumLevelAccessible + " (gold: " + Gold + ")";
        }
    }
}
