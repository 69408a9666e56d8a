using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for a key in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMapKey
    {

        #region Game-Load Fields

        /// <summary>
        /// On import, ObvofenMapMesh.ToKey sets this, and the key's mesh vertices are stored centred
        /// on the origin.
        /// </summary>
        private Vector3 _position;
        /// <summary>
        /// Gets or sets the position of the key.
        /// </summary>
        [ContentSerializer]
        public Vector3 Position
        {
            get { return this._position; }
            set { this._position = value; }
        }

        /// <summary>
        /// Set to the source mesh's name on import; ObvofenMap.SetData sorts keys by it, which
        /// decides the door pairing order.
        /// </summary>
        private string _name;
        [ContentSerializer]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// The link to a door is by name only; the default "Door" stays when ImportObj finds no
        /// door for this key.
        /// </summary>
        private string _doorName;
        /// <summary>
        /// Gets or sets the door mesh name associated with the key.
        /// </summary>
        [ContentSerializer]
        public string DoorName
        {
            get { return this._doorName; }
            set { this._doorName = value; }
        }

        /// <summary>
        /// White unless the four-argument constructor or the pairing in ImportObj sets another
        /// colour.
        /// </summary>
        private Color _color;
        /// <summary>
        /// Gets or sets the display color of this key for in-game rendering.
        /// </summary>
        [ContentSerializer]
        public Color Color
        {
            get { return this._color; }
            set { this._color = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMapKey class.
        /// </summary>
        public ObvofenMapKey()
        {
            this.Position = Vector3.Zero;
            this.Name = "Key";
            this.DoorName = "Door";
            this.Color = Color.White;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapKey class.
        /// </summary>
        /// <param name="position"></param>
        public ObvofenMapKey(Vector3 position)
        {
            this.Position = position;
            this.Name = "Key";
            this.DoorName = "Door";
            this.Color = Color.White;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapKey class.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="doorName"></param>
        public ObvofenMapKey(Vector3 position, string name, string doorName)
        {
            this.Position = position;
            this.Name = name;
            this.DoorName = doorName;
            this.Color = Color.White;
        }

        public ObvofenMapKey(Vector3 position, string name, string doorName, Color color)
        {
            this.Position = position;
            this.Name = name;
            this.DoorName = doorName;
            this.Color = color;
        }

        #endregion
    }
}
