using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalreNo
{
    /// <summary>
    /// A mesh in a Obvofen Designer diagram.
    /// </summary>
    public sealed class ObvofenMapMesh
    {
        /// <summary>
        /// Gets the name of the mesh.
        /// </summary>
        [ContentSerializer]
        public string Name { get; set; }
        
        /// <summary>
        /// Gets the indices of the mesh data.
        /// </summary>
        [ContentSerializer]
        public short[] Indices { get; private set; }
        
        /// <summary>
        /// Gets the type of the mesh.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapMeshType Type { get; private set; }
        
        /// <summary>
        /// Gets or sets the collision map of the mesh.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapCollisionMap Colliders { get; set; }
        
        /// <summary>
        /// Gets the state of the door.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapDoorState DoorState { get; set; }
        
        /// <summary>
        /// Gets whether the door is a trap or not.
        /// </summary>
        [ContentSerializer]
        public bool DoorIsTrap { get; set; }

        /// <summary>
        /// Parameterless constructor for content deserialization; starts as an empty mesh of type
        /// Other that is not a door.
        /// </summary>
        public ObvofenMapMesh()
        {
            Name = "";
            Indices = new short[0];
            Type = ObvofenMapMeshType.Other;
            DoorState = ObvofenMapDoorState.NotDoor;
        }

        /// <summary>
        /// Type is derived from the name, case-insensitively: "worldmesh" exactly, then a "door"
        /// prefix, then a "path" prefix. A name such as "doortrap1" becomes a Door with DoorIsTrap
        /// set.
        /// </summary>
        public ObvofenMapMesh(string name, params short[] indices)
        {
            Name = name;
            Indices = indices;

            DoorState = ObvofenMapDoorState.NotDoor;

            // The name must not be null, since ToLower is called on it.
            if(name.ToLower() == "worldmesh") {
                Type = ObvofenMapMeshType.WorldMesh;
            } else if(name.ToLower().StartsWith("door")) {
                Type = ObvofenMapMeshType.Door;
                // Only doors start Closed; every other type stays NotDoor.
                DoorState = ObvofenMapDoorState.Closed;
            } else if(name.ToLower().StartsWith("path")) {
                Type = ObvofenMapMeshType.Path;
            } else {
                Type = ObvofenMapMeshType.Other;
            }

            // Checked on every name, so a non-door whose name contains "trap" also gets DoorIsTrap
            // set.
            DoorIsTrap = name.ToLower().Contains("trap");
        }
        
        /// <summary>
        /// Creates a new instance of the ObvofenMapMesh class with the given
        /// name and collision traits.
        /// </summary>
        /// <param name="name"><see cref="Name"/></param>
        /// <param name="colliders"><see cref="Colliders"/></param>
        public ObvofenMapMesh(string name, ObvofenMapCollisionMap colliders)
        {
            // This constructor leaves Indices null.
            this.Name = name;
            this.Colliders = colliders;
        }

        /// <summary>
        /// Creates a new instance of the ObvofenMapMesh class with the given
        /// name and mesh indices.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="indices"></param>
        public ObvofenMapMesh(string name, IEnumerable<short> indices) : this(name, indices.ToArray())
        {
        }

        internal void SetData(IEnumerable<short> indices)
        {
            Indices = indices.ToArray();
        }
        
        /// <summary>
        /// Returns a key placed at the average of this mesh's vertex positions, e.g. indices
        /// pointing at (0,0,0) and (2,0,4) give (1,0,2).
        /// </summary>
        internal ObvofenMapKey ToKey(ref List<Vector3> positionsSource)
        {
            Vector3 total = Vector3.Zero;

            foreach(var i in Indices)
                total += positionsSource[i];

            // With no indices this divides a zero vector by zero, so the position becomes NaN.
            total /= Indices.Length;
            return new ObvofenMapKey(Name, total);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
