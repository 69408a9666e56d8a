using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// An object created to define data for a mesh component in a Obvofen game map file.
    /// </summary>
    public sealed class ObvofenMapMesh
    {

        #region Fields

        private string _name;
        /// <summary>
        /// Gets or sets the name of the mesh component.
        /// </summary>
        [ContentSerializer]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        /// <summary>
        /// Indices into ObvofenMap.Positions; imported meshes read them in pairs, one edge per pair.
        /// </summary>
        private short[] _indices;
        /// <summary>
        /// Gets or sets the array that holds the index numbers
        /// referencing <see cref="ObvofenMap.Positions"/>.
        /// </summary>
        [ContentSerializer]
        public short[] Indices
        {
            get { return this._indices; }
            set { this._indices = value; }
        }

        /// <summary>
        /// Null after import until ObvofenMap.BuildColliders runs.
        /// </summary>
        private ObvofenMapCollisionMap _colliders;
        /// <summary>
        /// Gets or sets the object that defines traits about 
        /// this mesh that affect gameplay.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapCollisionMap Colliders
        {
            get { return this._colliders; }
            set { this._colliders = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenMapMesh class.
        /// </summary>
        public ObvofenMapMesh()
        {
            this.Name = "";
            this.Indices = new short[0];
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
        public ObvofenMapMesh(string name, IEnumerable<short> indices)
        {
            this.Name = name;
            this.Indices = indices.ToArray();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets mesh indices.
        /// </summary>
        /// <param name="newIndices"></param>
        internal void SetData(IEnumerable<short> newIndices)
        {
            // Copies into a new array, so later changes to the source list do not reach the mesh.
            this.Indices = newIndices.ToArray();
        }

        /// <summary>
        /// Creates a new ObvofenMapKey with the same name and mesh data of the caller.
        /// </summary>
        /// <param name="positions"></param>
        /// <returns></returns>
        public ObvofenMapKey ToKey(ref List<Vector3> positions)
        {
            // Copies each indexed position, centres the copies on their bounding sphere's centre,
            // appends them to positions and repoints Indices at them. Vertices shared by several
            // edges are copied once per use, and the originals stay in the list. Indices {0,1,1,2}
            // on a list of 10 adds four positions at 10 to 13 and Indices becomes {10,11,12,13}.
            var key = new ObvofenMapKey();
            key.Name = this.Name;

            var tempVecs = new List<Vector3>();

            for (int i = 0; i < this.Indices.LongCount(); i++)
                tempVecs.Add(positions[this.Indices[i]]);

            Vector3 center = BoundingSphere.CreateFromPoints(tempVecs).Center;

            for (int i = 0; i < this.Indices.LongCount(); i++)
                tempVecs[i] -= center;

            key.Position = positions.Last() + center;

            // Concat builds a new list, which is why positions is passed by ref. Once the list
            // exceeds 32768 entries, Convert.ToInt16 throws.
            positions = positions.Concat(tempVecs).ToList();
            this.SetData(Enumerable.Range(positions.Count - tempVecs.Count, tempVecs.Count).Select(x => Convert.ToInt16(x)));

            return key;
        }

        public override string ToString()
        {
            return this.Name;
        }

        #endregion
    }
}
