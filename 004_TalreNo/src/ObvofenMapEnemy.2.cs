using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for enemy in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMapEnemy
    {
        #region Game-Load Fields

        /// <summary>
        /// Stored as a name string and not resolved here. Both constructors default Speed to 1, and
        /// the default constructor leaves Path empty rather than null.
        /// </summary>
        private string _path;
        /// <summary>
        /// Gets or sets the path that will be followed by this enemy's instance.
        /// </summary>
        [ContentSerializer]
        public string Path
        {
            get { return this._path; }
            set { this._path = value; }
        }

        /// <summary>
        /// No range is enforced; zero or negative values are stored as given.
        /// </summary>
        private double _speed;
        /// <summary>
        /// Gets or sets the speed multiplier for the enemy's movements.
        /// </summary>
        [ContentSerializer]
        public double Speed
        {
            get { return this._speed; }
            set { this._speed = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMapEnemy class.
        /// </summary>
        public ObvofenMapEnemy()
        {
            this.Path = "";
            this.Speed = 1;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapEnemy class with the given path.
        /// </summary>
        /// <param name="path"></param>
        public ObvofenMapEnemy(string path)
        {
            this.Path = path;
            this.Speed = 1;
        }

        #endregion
    }
}
