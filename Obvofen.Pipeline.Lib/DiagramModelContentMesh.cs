using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Obvofen.Pipeline.Lib
{
    /// <summary>
    /// One named mesh of a built diagram model: a triangle list with 16-bit indices.
    /// </summary>
    public class DiagramModelContentMesh
    {
        /// <summary>
        /// Gets or sets the name the game looks the mesh up by.
        /// </summary>
        [ContentSerializer]
        public string Name { get; set; }

        [ContentSerializer]
        public VertexPositionColor[] Vertices { get; set; }

        [ContentSerializer]
        public short[] Indices { get; set; }

        /// <summary>
        /// Gets or sets the centre of the mesh's source positions, in model space.
        /// </summary>
        [ContentSerializer]
        public Vector3 Center { get; set; }

        [ContentSerializer]
        public int PrimitiveCount { get; set; }

        [ContentSerializer]
        public Color Diffuse { get; set; }

        public int VertexCount
        {
            get { return Vertices.Length; }
        }

        public int IndexCount
        {
            get { return Indices.Length; }
        }
    }
}
