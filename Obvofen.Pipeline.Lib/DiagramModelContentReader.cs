using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using TalreNo;
using TalreNo.Modelling;

namespace Obvofen.Pipeline.Lib
{
    /// <summary>
    /// Reads a built diagram model: its positions and named edge lists, expanded to triangles by
    /// the map compiler, with each mesh centred on its own positions.
    /// </summary>
    public class DiagramModelContentReader : ContentTypeReader<DiagramModelContent>
    {
        /// <summary>
        /// The width of a model's lines, in model units.
        /// </summary>
        public const float LineThickness = 0.07f;

        protected override DiagramModelContent Read(ContentReader input, DiagramModelContent existingInstance)
        {
            var map = new ObvofenMap();
            map.Positions = new Vector3[input.ReadInt32()];
            for (int i = 0; i < map.Positions.Length; i++)
                map.Positions[i] = input.ReadVector3();

            map.Meshes = new ObvofenMapMesh[input.ReadInt32()];
            for (int i = 0; i < map.Meshes.Length; i++)
            {
                string name = input.ReadString();
                var indices = new short[input.ReadInt32()];
                for (int j = 0; j < indices.Length; j++)
                    indices[j] = input.ReadInt16();
                map.Meshes[i] = new ObvofenMapMesh(name, indices);
            }

            var model = new ObvofenMapModel(map, LineThickness);
            return new DiagramModelContent
            {
                Meshes = model.Meshes.Select((mesh, i) => new DiagramModelContentMesh
                {
                    Name = mesh.Name,
                    Vertices = mesh.Vertices,
                    Indices = mesh.Indices,
                    PrimitiveCount = mesh.PrimitiveCount,
                    Diffuse = Color.White,
                    Center = map.Meshes[i].Indices.Length == 0 ? Vector3.Zero :
                        map.Meshes[i].Indices.Aggregate(Vector3.Zero, (sum, index) => sum + map.Positions[index]) / map.Meshes[i].Indices.Length
                }).ToArray()
            };
        }
    }
}
