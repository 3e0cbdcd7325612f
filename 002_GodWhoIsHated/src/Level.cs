/*
 * Holds one mission's settings: background, time limit, tower position as a percentage, truck
 * strength, spawn rate, speed and gold reward, plus the live Agents list and the god's health.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace GodWhoIsHated
{
    public class Level
    {
        public int ID;
        public Texture2D Background;
        public float TimeLimit;
        public float SecondsRemaining;
        public float TowerPercentagePosition;

        public float TruckStrength;
        public float TruckNumberGenerationRate;
        public float TruckSpeed;
        public float TowerPower;
        public float GodX;
        public int FireNumber;
        public int TruckGold;

        /// <summary>
        /// Starts at 1. TowerPower, GodX and FireNumber are not set by the constructor and stay at
        /// 0.
        /// </summary>
        public float GodHP = 1;
        
        public List<Agent> Agents = new List<Agent>();

        public Level(int id, float timelimit, Texture2D background, float towerXpositionPercentage, float truckstrength, float trucknumbergenerationrate, float truckspeed, int truckgold)
        {
            ID = id;
            Background = background;
            TimeLimit = timelimit;
            // The countdown starts at the full time limit.
            SecondsRemaining = TimeLimit;

            TowerPercentagePosition = towerXpositionPercentage;
            TruckStrength = truckstrength;
            TruckNumberGenerationRate = trucknumbergenerationrate;
            TruckSpeed = truckspeed;

            TruckGold = truckgold;
        }
    }
}
