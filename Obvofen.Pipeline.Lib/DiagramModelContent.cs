using Microsoft.Xna.Framework.Content;

namespace Obvofen.Pipeline.Lib
{
    /// <summary>
    /// A built diagram model: named line meshes, already expanded to triangles, as the content
    /// pipeline writes them and the game turns them into a DiagramModel.
    /// </summary>
    public class DiagramModelContent
    {
        /// <summary>
        /// Gets or sets the meshes of the model, in the order of the source file.
        /// </summary>
        [ContentSerializer]
        public DiagramModelContentMesh[] Meshes { get; set; }

        public DiagramModelContent()
        {
            Meshes = new DiagramModelContentMesh[0];
        }
    }
}
