using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalreNo.Modelling
{
    /// <summary>
    /// The unit body of a compiled line: a flat quad one unit wide along X and one unit long along
    /// Z, centred on the origin, made of 2 triangles wound clockwise seen from above.
    /// </summary>
    public static class LineBody
    {
        /// <summary>
        /// Gets the corners of the quad.
        /// </summary>
        public static readonly VertexPositionColor[] Vertices = new[]
        {
            new VertexPositionColor(new Vector3(-0.5f, 0, -0.5f), Color.White),
            new VertexPositionColor(new Vector3(0.5f, 0, -0.5f), Color.White),
            new VertexPositionColor(new Vector3(0.5f, 0, 0.5f), Color.White),
            new VertexPositionColor(new Vector3(-0.5f, 0, 0.5f), Color.White)
        };

        /// <summary>
        /// Gets the triangle list indices into <see cref="Vertices"/>.
        /// </summary>
        public static readonly short[] Indices = new short[] { 0, 1, 2, 0, 2, 3 };
    }
}
