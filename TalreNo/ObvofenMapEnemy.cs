using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalreNo
{
    /// <summary>
    /// Data structure for an enemy placement in a map.
    /// </summary>
    public sealed class ObvofenMapEnemy
    {
        /// <summary>
        /// Gets the type name used by this enemy.
        /// </summary>
        [ContentSerializer]
        public string Type { get; set; }

        /// <summary>
        /// Gets the constraint mesh this enemy follows.
        /// </summary>
        [ContentSerializer]
        public string Constraint { get; set; }

        /// <summary>
        /// Gets a value determining which direction along the constraint the enemy moves.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapEntityDirection Direction { get; set; }

        /// <summary>
        /// Gets the location of the enemy upon creation.
        /// </summary>
        [ContentSerializer]
        public Vector3 Position { get; set; }

        /// <summary>
        /// Gets or sets the path that will be followed by this enemy's instance; stored as a name
        /// string and not resolved here.
        /// </summary>
        [ContentSerializer]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the speed multiplier for the enemy's movements. Every constructor defaults
        /// it to 1; no range is enforced.
        /// </summary>
        [ContentSerializer]
        public double Speed { get; set; }

        /// <summary>
        /// Parameterless constructor for content deserialization; defaults to an untyped enemy at
        /// the origin with no constraint, moving Forward.
        /// </summary>
        public ObvofenMapEnemy()
        {
            Type = "";
            Constraint = "";
            Direction = ObvofenMapEntityDirection.Forward;
            Position = Vector3.Zero;
            Path = "";
            Speed = 1;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapEnemy class with the given path.
        /// </summary>
        /// <param name="path"></param>
        public ObvofenMapEnemy(string path) : this()
        {
            this.Path = path;
        }

        /// <summary>
        /// path names the constraint mesh; an empty string means none was given in the level file.
        /// </summary>
        public ObvofenMapEnemy(string type, string path, ObvofenMapEntityDirection direction, Vector3 position)
        {
            this.Type = type;
            this.Constraint = path;
            this.Direction = direction;
            // Position comes from the level's x,y pair, so Y is always 0 when read from a LEV
            // file.
            this.Position = position;
            this.Path = "";
            this.Speed = 1;
        }
    }
}
