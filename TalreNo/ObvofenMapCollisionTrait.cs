using System;

namespace TalreNo
{
    /// <summary>
    /// Defines a collision behavior of a mesh object.
    /// </summary>
    [Flags]
    public enum ObvofenMapCollisionTrait : int
    {
        /// <summary>
        /// Traits for the 'Anim' mesh.
        /// </summary>
        Animation = Floor,

        /// <summary>
        /// Traits for the 'Floor' mesh.
        /// </summary>
        Floor = Contact,

        /// <summary>
        /// Traits for the 'Door' mesh.
        /// </summary>
        Door = 1 << 0,

        /// <summary>
        /// Traits for the 'Lava' mesh.
        /// </summary>
        Damage = 1 << 1,
        /// <summary>
        /// Traits for the 'Rail' and 'Bouncer' meshes.
        /// </summary>
        Bounce = 1 << 2,

        /// <summary>
        /// Traits for the 'Kill' mesh.
        /// </summary>
        Kill = 1 << 3,

        /// <summary>
        /// Traits for the 'Trigger' mesh.
        /// </summary>
        Trigger = 1 << 4,

        /// <summary>
        /// Traits for the 'Ice' mesh.
        /// </summary>
        Slippery = 1 << 5,

        /// <summary>
        /// Traits for the 'Underground' mesh.
        /// </summary>
        Stealth = 1 << 6,

        /// <summary>
        /// Traits for the 'Loop' and 'Path' meshes.
        /// </summary>
        Path = 1 << 7,

        /// <summary>
        /// Traits for the 'Water' mesh.
        /// </summary>
        Swim = 1 << 8,

        /// <summary>
        /// Traits for the 'Aura' mesh.
        /// </summary>
        Breathe = 1 << 9,

        /// <summary>
        /// Traits for the 'Slime' mesh.
        /// </summary>
        Snare = 1 << 10,

        /// <summary>
        /// Traits for the 'Transport' mesh.
        /// </summary>
        Transport = 1 << 11,

        /// <summary>
        /// Traits for the 'Spawn' mesh.
        /// </summary>
        Spawn = 1 << 12,

        /// <summary>
        /// Ground collision. Ensures a surface is solid on its upright orientation.
        /// </summary>
        Contact = 1 << 13,
        /// <summary>
        /// No collision. Allows passage into it.
        /// </summary>
        None = 0,
    }
}
