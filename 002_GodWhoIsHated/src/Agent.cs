/*
 * Holds one entity's AgentType, position, speed and size, plus explosion, bolt, end-time, flying
 * and target fields. The constructor sets only the first four; the rest stay at their defaults
 * (BoltParts an empty list) until other code fills them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Auxiliary;

namespace GodWhoIsHated
{
    public class Agent
    {
        public AgentType Type;

        public Vector2 Position;
        public Vector2 Speed;
        public int Width;
        public int Height;

        public Texture2D ExplosionTexture;
        public int ExplosionPhase;

        public DateTime EndsOn;
        public List<BoltPart> BoltParts = new List<BoltPart>();
        public bool Flying;

        public Agent TargetAgent;

        public Agent(AgentType agentType, Vector2 position, int width, int height, Vector2 speed)
        {
            Type = agentType;
            Position = position;
            Width = width;
            Height = height;
            Speed = speed;
        }
    }
}
