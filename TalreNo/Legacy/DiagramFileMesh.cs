using System.Collections.Generic;

namespace TalreNo.Legacy
{
    /// <summary>
    /// A template for an untrimmed mesh.
    /// </summary>
    public class DiagramFileMesh
    {
        /// <summary>
        /// Name that identifies the mesh defintion.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Vertice indices.
        /// </summary>
        public List<short> Indices { get; set; }


        /// <summary>
        /// Creates a new instance of the DiagramFileMesh class.
        /// </summary>
        public DiagramFileMesh()
        {
            // Indices hold pairs, each an edge between two 0-based entries of
            // DiagramFile.Positions. Both constructors start with an empty list rather than null.
            this.Name = "";
            this.Indices = new List<short>();
        }

        /// <summary>
        /// Creates a new instance of the DiagramFileMesh class
        /// with the given mesh name.
        /// </summary>
        /// <param name="name"></param>
        public DiagramFileMesh(string name)
        {
            this.Name = name;
            this.Indices = new List<short>();
        }


        /// <summary>
        /// Returns the <see cref="Name"/> property.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
