using System;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for a pickup in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMapPickup
    {

        #region Game-Load Fields

        private Vector3 _position;
        /// <summary>
        /// Gets or sets the position of the pickup.
        /// </summary>
        [ContentSerializer]
        public Vector3 Position
        {
            get { return this._position; }
            set { this._position = value; }
        }

        private ObvofenMapPickupType _type;
        /// <summary>
        /// Gets or sets the type of the pickup.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapPickupType Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMapPickup class.
        /// </summary>
        public ObvofenMapPickup()
        {
            this.Position = Vector3.Zero;
            // Unknown is the first member, so a pickup built here has no type yet.
            this.Type = ObvofenMapPickupType.Unknown;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapPickup class with the given 
        /// position and type.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="type"></param>
        public ObvofenMapPickup(Vector3 position, ObvofenMapPickupType type)
        {
            this.Position = position;
            this.Type = type;
            this.InitRuntime();
        }

        #endregion

        #region Runtime Fields

        /// <summary>
        /// Runtime fields are marked ContentSerializerIgnore and are not saved; a pickup made with
        /// a position starts initialised, and after loading, call InitRuntime before using them.
        /// Until then Bounds is an empty sphere at the origin.
        /// </summary>
        private BoundingSphere _bounds;
        /// <summary>
        /// Returns the bounding sphere of the pickup.
        /// </summary>
        /// <remarks>
        /// Call <see cref="InitRuntime"/> to set defaults before accessing.
        /// </remarks>
        [ContentSerializerIgnore]
        public BoundingSphere Bounds
        {
            get { return this._bounds; }
            set { this._bounds = value; }
        }

        private bool _hasPickedUp;
        /// <summary>
        /// Gets or sets a value indicating whether or not the 
        /// pickup has already been collected by the player.
        /// </summary>
        [ContentSerializerIgnore]
        public bool HasPickedUp
        {
            get { return this._hasPickedUp; }
            set { this._hasPickedUp = value; }
        }

        /// <summary>
        /// False after construction, so a pickup cannot be collected until InitRuntime runs.
        /// </summary>
        private bool _canPickup;
        /// <summary>
        /// Gets or sets a value indicating whether or not
        /// the pickup can be collected by the player.
        /// </summary>
        /// <remarks>
        /// This is seperate from HasPickedUp is so that certian 
        /// pickups can be limited depending on the player's status.
        /// </remarks>
        [ContentSerializerIgnore]
        public bool CanPickup
        {
            get { return this._canPickup; }
            set { this._canPickup = value; }
        }

        /// <summary>
        /// Initializes the object for mid-runtime properties.
        /// </summary>
        public void InitRuntime()
        {
            // A radius of 0.4 around Position, taken at call time; moving the pickup later does
            // not move Bounds. Calling again also makes a collected pickup available again.
            this.Bounds = new BoundingSphere(this.Position, 0.4f);
            this.HasPickedUp = false;
            this.CanPickup = true;
        }

        #endregion

    }
}
