using System;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for collisions in mapped meshes.
    /// </summary>
    public sealed class ObvofenMapCollisionMap
    {

        #region Properties

        /// <summary>
        /// A flag combination; None (0) means no collision.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapCollisionTrait Traits { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMapCollisionMap class.
        /// </summary>
        public ObvofenMapCollisionMap()
        {

        }

        public ObvofenMapCollisionMap(ObvofenMap baseMap, string meshName)
        {
            // Prefixes are compared case-insensitively and the first match wins, so a new prefix
            // that begins another must go before it. Unmatched names get None.
            string meshNameLow = meshName.ToLower();

            // Anim, floor and ramp all give 1, since Animation and Floor equal Contact. Combined
            // entries add bits: lava is 2 | 4 = 6, slime 1024 | 1 = 1025, ice 32 | 1 = 33.
            if (meshNameLow.StartsWith("anim"))
                this.Traits = ObvofenMapCollisionTrait.Animation;
            else if (meshNameLow.StartsWith("floor"))
                this.Traits = ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("ramp"))
                this.Traits = ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("rail"))
                this.Traits = ObvofenMapCollisionTrait.Bounce;
            else if (meshNameLow.StartsWith("wall"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("door"))
                this.Traits = ObvofenMapCollisionTrait.Door;
            else if (meshNameLow.StartsWith("lava"))
                this.Traits = ObvofenMapCollisionTrait.Damage | ObvofenMapCollisionTrait.Bounce;
            else if (meshNameLow.StartsWith("bouncer"))
                this.Traits = ObvofenMapCollisionTrait.Bounce;
            else if (meshNameLow.StartsWith("slime"))
                this.Traits = ObvofenMapCollisionTrait.Snare | ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("trap"))
                this.Traits = ObvofenMapCollisionTrait.Damage | ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("kill"))
                this.Traits = ObvofenMapCollisionTrait.Damage | ObvofenMapCollisionTrait.Kill;
            else if (meshNameLow.StartsWith("trigger"))
                this.Traits = ObvofenMapCollisionTrait.Trigger;
            else if (meshNameLow.StartsWith("switch"))
                this.Traits = ObvofenMapCollisionTrait.Trigger;
            else if (meshNameLow.StartsWith("ice"))
                this.Traits = ObvofenMapCollisionTrait.Slippery | ObvofenMapCollisionTrait.Floor;
            else if (meshNameLow.StartsWith("underground"))
                this.Traits = ObvofenMapCollisionTrait.Stealth;
            else if (meshNameLow.StartsWith("loop"))
                this.Traits = ObvofenMapCollisionTrait.Path;
            else if (meshNameLow.StartsWith("path"))
                this.Traits = ObvofenMapCollisionTrait.Path;
            else if (meshNameLow.StartsWith("fog"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("cloud"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("lantern"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("tree"))
                this.Traits = ObvofenMapCollisionTrait.None;
            else if (meshNameLow.StartsWith("water"))
                this.Traits = ObvofenMapCollisionTrait.Swim;
            else if (meshNameLow.StartsWith("aura"))
                this.Traits = ObvofenMapCollisionTrait.Breathe;
            else if (meshNameLow.StartsWith("transport"))
                this.Traits = ObvofenMapCollisionTrait.Transport;
            else if (meshNameLow.StartsWith("spawn"))
                this.Traits = ObvofenMapCollisionTrait.Spawn;
            else
                this.Traits = ObvofenMapCollisionTrait.None;
        }

        #endregion
    }
}
