using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TalreNo.Modelling
{
    /// <summary>
    /// Compiled geometry for one map mesh. The GPU buffers are not serialized and must be rebuilt
    /// through InitializeBuffers after loading.
    /// </summary>
    public class ObvofenMapModelMesh
    {
        /// <summary>
        /// Gets the name of the mesh inside the document.
        /// </summary>
        [ContentSerializer]
        public string Name { get; set; }

        /// <summary>
        /// Gets the buffer containing vertex information that'll be used.
        /// </summary>
        [ContentSerializer]
        public VertexPositionColor[] Vertices { get; set; }

        /// <summary>
        /// Gets or sets the vertex buffer that is being used.
        /// </summary>
        [ContentSerializerIgnore]
        public VertexBuffer VertexBuffer { get; set; }

        /// <summary>
        /// Gets the indices associated with the mesh (for index buffers)
        /// </summary>
        [ContentSerializer]
        public short[] Indices { get; set; }

        /// <summary>
        /// Gets or sets the index buffer that is being used.
        /// </summary>
        [ContentSerializerIgnore]
        public IndexBuffer IndexBuffer { get; set; }

        /// <summary>
        /// Gets the count of primitives it count contain for the given count of indices.
        /// </summary>
        [ContentSerializer]
        public int PrimitiveCount { get; set; }

        /// <summary>
        /// Gets the count of vertices inside the vertex buffer.
        /// </summary>
        [ContentSerializer]
        public int VertexCount { get; set; }

        /// <summary>
        /// Gets or sets the diffuse color of the whole mesh.
        /// </summary>
        [ContentSerializer]
        public Color Diffuse { get; set; }

        /// <summary>
        /// Gets or sets the opacity of the mesh.
        /// </summary>
        [ContentSerializer]
        public float Opacity { get; set; }

        /// <summary>
        /// Gets or sets the mesh position transformation.
        /// </summary>
        [ContentSerializer]
        public Matrix Transform { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the mesh around the Y axis.
        /// </summary>
        [ContentSerializer]
        public float RotationY { get; set; }

        /// <summary>
        /// Parameterless constructor for content deserialization; Vertices stays null and
        /// VertexCount stays 0 until set.
        /// </summary>
        public ObvofenMapModelMesh()
        {
            Name = "";
            Indices = new short[0];
            PrimitiveCount = 0;

            Diffuse = Color.White;
            Opacity = 1.0f;
            Transform = Matrix.Identity;
            RotationY = 0.0f;
        }

        public ObvofenMapModelMesh(string name, IEnumerable<VertexPositionColor> vertices, IEnumerable<short> indices, int primitiveCount)
        {
            this.Name = name;
            this.Vertices = vertices.ToArray();
            // Counts the sequence a second time; a lazy sequence could give a count that differs
            // from Vertices.Length.
            this.VertexCount = vertices.Count();
            this.Indices = indices.ToArray();
            // Supplied by the caller and not checked against the index count.
            this.PrimitiveCount = primitiveCount;

            Diffuse = Color.White;
            Opacity = 1.0f;
            Transform = Matrix.Identity;
            RotationY = 0.0f;
        }
    }
}
