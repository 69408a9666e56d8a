using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for a key in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMapKey
    {
        [ContentSerializer]
        public string Name { get; set; }
        
        [ContentSerializer]
        public Vector3 Position { get; set; }
        
        [ContentSerializer]
        public string DoorName { get; set; }
        
        [ContentSerializer]
        public Color Color { get; set; }
        
        [ContentSerializer]
        public bool PickedUp { get; set; }

        /// <summary>
        /// Parameterless constructor for content deserialization; a key starts white with no linked
        /// door.
        /// </summary>
        public ObvofenMapKey()
        {
            Name = "";
            Position = Vector3.Zero;
            DoorName = "";
            Color = Color.White;
        }

        /// <summary>
        /// DoorName and Color are filled in later from the level's key entity; Color keeps its
        /// default until then.
        /// </summary>
        public ObvofenMapKey(string name, Vector3 position)
        {
            Name = name;
            Position = position;
            DoorName = "";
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
    }
}
