/*
 * Lists the powers as a serializable enum.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GodWhoIsHated
{
    [Serializable]
    public enum PowerID
    {
        LightningBolt,
        RayOfLight,
        Tornado,
        MeteorStorm,
        Night,
        /// <summary>
        /// Null is last, so it equals 5, and an unassigned PowerID defaults to LightningBolt, not
        /// Null.
        /// </summary>
        Null,
    }

}
