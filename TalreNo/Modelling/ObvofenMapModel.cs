using System.Linq;
using System.Collections.Generic;
using TalreNo.Modelling;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace TalreNo.Modelling
{
    /// <summary>
    /// The 'compiled' form of a map, ready for rendering.
    /// </summary>
    public class ObvofenMapModel
    {
        /// <summary>
        /// Gets or sets the source map to derive the model from.
        /// </summary>
        [ContentSerializer]
        public ObvofenMap Map { get; set; }
        
        /// <summary>
        /// Gets or sets the complete list of meshes that make up this model.
        /// </summary>
        [ContentSerializer]
        public ObvofenMapModelMesh[] Meshes { get; set; }

        /// <summary>
        /// Gets the named mesh, or null if there is none.
        /// </summary>
        /// <param name="meshName">The name of the mesh.</param>
        /// <returns>The first mesh with the given name, or null.</returns>
        public ObvofenMapModelMesh this[string meshName]
        {
            // Linear search by exact, case-sensitive name; with duplicate names the first mesh
            // wins.
            get
            {
                return Meshes.FirstOrDefault(t => t.Name == meshName);
            }
        }

        /// <summary>
        /// Parameterless constructor for content deserialization; Map stays null until it is set.
        /// </summary>
        public ObvofenMapModel()
        {
            Meshes = new ObvofenMapModelMesh[0];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObvofenMapModel"/> class, processing a <see cref="ObvofenMap"/>
        /// into compiled form.
        /// </summary>
        /// <param name="map">The source <see cref="ObvofenMap"/> to process.</param>
        /// <param name="lineThickness">The thickness of lines.</param>
        public ObvofenMapModel(ObvofenMap map, float lineThickness)
        {
            // Builds one compiled mesh per source mesh, in the same order, so Meshes[i] matches
            // map.Meshes[i].
            Map = map;

            Meshes = new ObvofenMapModelMesh[map.Meshes.Length];

            for (int i = 0; i < map.Meshes.Length; i++)
            {
                Meshes[i] = ProcessModelMesh(map, map.Meshes[i], lineThickness);
            }
        }

        /// <summary>
        /// Each consecutive pair of indices is one line segment, built as a flattened body quad
        /// plus one cap at each end. The index count is expected to be even.
        /// </summary>
        private ObvofenMapModelMesh ProcessModelMesh(ObvofenMap map, ObvofenMapMesh mesh, float thickness)
        {
            List<VertexPositionColor> vertices = new List<VertexPositionColor>();
            List<short> indices = new List<short>();
            int primitives = 0;

            for (int i = 0; i < mesh.Indices.Length; i += 2)
            {
                var pos1 = map.Positions[mesh.Indices[i+0]];
                var pos2 = map.Positions[mesh.Indices[i+1]];

                var mid = Vector3.Lerp(pos1, pos2, 0.5f);

                // Heading of the segment in the XZ plane; Z is negated so the angle matches the Y
                // rotation used below.
                var rot = (float)System.Math.Atan2(pos1.Z - pos2.Z, pos2.X - pos1.X);
                var dist = Vector3.Distance(pos1, pos2);

                var leftRot = Matrix.CreateRotationY(rot + MathHelper.PiOver2);
                var rightRot = Matrix.CreateRotationY(rot - MathHelper.PiOver2);

                var capScale = Matrix.CreateScale(thickness, 1, thickness);
                // The body is thickness wide and as long as the segment, e.g. a segment of length
                // 3 with thickness 0.1 scales the body to 0.1 x 1 x 3.
                var bodyScale = Matrix.CreateScale(thickness, 1, dist);

                var conj = (bodyScale * leftRot) * Matrix.CreateTranslation(mid);

                // Vertices are unshared: every index emits a fresh vertex, and its index equals
                // its position in the list.
                foreach (short index in LineBody.Indices)
                {
                    var pos = Vector3.Transform(LineBody.Vertices[index].Position, conj);
                    vertices.Add(new VertexPositionColor(pos, Color.White));

                    // Short indices limit a mesh to 32767 vertices; past that the cast wraps to
                    // negative values.
                    indices.Add((short)indices.Count);
                }

                // Primitive counts are fixed per piece (2 for the body, 8 per cap) and assume
                // LineBody and LineCap have matching triangle counts.
                primitives += 2;

                var leftCapConj = leftRot * capScale * Matrix.CreateTranslation(pos1);

                foreach (short index in LineCap.Indices)
                {
                    var pos = Vector3.Transform(LineCap.Vertices[index].Position, leftCapConj);
                    vertices.Add(new VertexPositionColor(pos, Color.White));

                    indices.Add((short)indices.Count);
                }

                primitives += 8;
                
                // The right cap is turned the opposite way so that it faces outward at pos2.
                var rightCapConj = rightRot * capScale * Matrix.CreateTranslation(pos2);

                foreach (short index in LineCap.Indices)
                {
                    var pos = Vector3.Transform(LineCap.Vertices[index].Position, rightCapConj);
                    vertices.Add(new VertexPositionColor(pos, Color.White));

                    indices.Add((short)indices.Count);
                }

                primitives += 8;
            }

            return new ObvofenMapModelMesh(mesh.Name, vertices, indices, primitives);
        }

        /// <summary>
        /// Initializes the index/vertex buffers for all components in the model.
        /// </summary>
        /// <param name="device">The graphics device to use.</param>
        public void InitializeBuffers(GraphicsDevice device)
        {
            // Must run before rendering, with a live device. Buffers from an earlier call are
            // replaced without being disposed.
            foreach (var mesh in Meshes)
            {
                mesh.VertexBuffer = new VertexBuffer(device, typeof(VertexPositionColor), mesh.Vertices.Length, BufferUsage.WriteOnly);
                mesh.VertexBuffer.SetData(mesh.Vertices);

                // Sixteen-bit indices match the short arrays built above.
                mesh.IndexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, mesh.Indices.Length, BufferUsage.WriteOnly);
                mesh.IndexBuffer.SetData(mesh.Indices);
            }
        }
    }
}
