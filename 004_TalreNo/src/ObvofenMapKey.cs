using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalreNo
{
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
    }
}
