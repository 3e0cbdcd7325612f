/*
 * Declares seven agent kinds as a plain enum, numbered from zero in the order listed, starting
 * with Truck.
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
    public enum AgentType { Truck, Explosion, Meteor, Tornado, LightningBolt, RayOfLight, Night }
}
