using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for a spawn point in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMapSpawn
    {
        #region Game-Load Fields

        /// <summary>
        /// Holds only a position. ObvofenMap.AddSpawnPoint creates the instance, so removal needs the
        /// object taken from SpawnPoints.
        /// </summary>
        private Vector3 _position;
        /// <summary>
        /// Gets or sets the position of a spawn point.
        /// </summary>
        [ContentSerializer]
        public Vector3 Position
        {
            get { return this._position; }
            set { this._position = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMapSpawn class.
        /// </summary>
        public ObvofenMapSpawn()
        {
            this.Position = Vector3.Zero;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapSpawn class.
        /// </summary>
        /// <param name="position"></param>
        public ObvofenMapSpawn(Vector3 position)
        {
            this.Position = position;
        }

        #endregion
    }
}
