using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalreNo.Modelling
{
    /// <summary>
    /// The unit round cap of a compiled line: a half disc of diameter one on the -Z side of the
    /// origin, as a fan of 8 triangles wound clockwise seen from above.
    /// </summary>
    public static class LineCap
    {
        private const int Segments = 8;

        /// <summary>
        /// Gets the centre (index 0) and the rim points of the half disc.
        /// </summary>
        public static readonly VertexPositionColor[] Vertices = CreateVertices();

        /// <summary>
        /// Gets the triangle list indices into <see cref="Vertices"/>.
        /// </summary>
        public static readonly short[] Indices = CreateIndices();

        private static VertexPositionColor[] CreateVertices()
        {
            var vertices = new VertexPositionColor[Segments + 2];
            vertices[0] = new VertexPositionColor(Vector3.Zero, Color.White);

            for (int i = 0; i <= Segments; i++)
            {
                double angle = Math.PI * i / Segments;
                var rim = new Vector3(0.5f * (float)Math.Cos(angle), 0, -0.5f * (float)Math.Sin(angle));
                vertices[i + 1] = new VertexPositionColor(rim, Color.White);
            }

            return vertices;
        }

        private static short[] CreateIndices()
        {
            var indices = new short[Segments * 3];

            for (int i = 0; i < Segments; i++)
            {
                indices[i * 3 + 0] = 0;
                indices[i * 3 + 1] = (short)(i + 2);
                indices[i * 3 + 2] = (short)(i + 1);
            }

            return indices;
        }
    }
}
