using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;

namespace TalreNo.Legacy
{
    /// <summary>
    /// Represents the Obvofen level editor file format.
    /// </summary>
    public class DiagramFile
    {
        #region Properties

        /// <summary>
        /// Vertex positions.
        /// </summary>
        public List<Vector3> Positions { get; set; }

        /// <summary>
        /// Untrimmed list of mesh templates.
        /// </summary>
        /// <remarks>
        /// Meshes may share a single template, but currently no method is 
        /// implemented with cleaning this up. This could be a limitation
        /// in loading times in texture models since it grabs every 
        /// permutation instead of a much smaller amount of reused template
        /// instances.
        /// </remarks>
        public List<DiagramFileMesh> MeshTemplates { get; set; }

        /// <summary>
        /// The file name currently being worked with.
        /// </summary>
        public string LoadedFileName { get; set; }

        /// <summary>
        /// Access a mesh template by name directly.
        /// </summary>
        /// <param name="meshName"></param>
        /// <returns></returns>
        public DiagramFileMesh this[string meshName]
        {
            // Exact, case-sensitive match; returns null when no template has the name.
            get { return this.MeshTemplates.FirstOrDefault(x => x.Name == meshName); }
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the DiagramFile class
        /// </summary>
        public DiagramFile()
        {
            this.Positions = new List<Vector3>();
            this.MeshTemplates = new List<DiagramFileMesh>();
        }

        /// <summary>
        /// Creates a new instance of the DiagramFile class connected
        /// to a Diagram File.
        /// </summary>
        /// <param name="filename"></param>
        public DiagramFile(string filename)
        {
            // Parses the same format as ObvofenLegacyObjReader but keeps each mesh's indices with it
            // and does not split out keys.
            this.LoadedFileName = filename;
            DiagramFileMesh lastMesh = null;

            this.Positions = new List<Vector3>();
            this.MeshTemplates = new List<DiagramFileMesh>();
            
            string[] lines = this.FileReadAllLines(filename);
            // The last mesh is only added after the loop, and only if no template of the same name
            // was added; a file without an "o" line has no mesh to add.
            for (int i=0; i < lines.Length; i++)
            {
                string line = lines[i];
                string[] tokens = line.Split(' ');

                switch (tokens[0])
                {
                    case "o":
                        if (lastMesh != null)
                            this.MeshTemplates.Add(lastMesh);

                        // Substring(2) drops the "o " prefix; a bare "o" line throws.
                        lastMesh = new DiagramFileMesh(line.Substring(2));
                        break;
                    case "v":
                        this.Positions.Add(this.Vertex(tokens));
                        break;
                    case "f":
                        // An "f" line must follow an "o" line; before the first mesh lastMesh is
                        // null.
                        lastMesh.Indices.AddRange(this.ParseEdge(tokens));
                        break;
                }
            }

            // Only add if it hasn't already
            if (lastMesh != null && !this.ContainsMeshName(lastMesh.Name))
                this.MeshTemplates.Add(lastMesh);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines if the file contains a mesh by the given name.
        /// </summary>
        /// <param name="name"><see cref="DiagramFileMesh.Name"/></param>
        /// <returns></returns>
        public bool ContainsMeshName(string name)
        {
            return this.MeshTemplates.Count(x => x.Name == name) > 0;
        }

        private Vector3 Vertex(string[] tokens)
        {
            float x = float.Parse(tokens[1], CultureInfo.InvariantCulture);
            float y = float.Parse(tokens[2], CultureInfo.InvariantCulture);
            float z = float.Parse(tokens[3], CultureInfo.InvariantCulture);

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Turns 1-based file indices into 0-based ones: "f 3 4" gives {2, 3}. File indices above
        /// 32768 overflow short.
        /// </summary>
        private short[] ParseEdge(string[] tokens)
        {
            return new[] 
            { 
                Convert.ToInt16(int.Parse(tokens[1]) - 1), 
                Convert.ToInt16(int.Parse(tokens[2]) - 1) 
            };
        }

        /// <summary>
        /// Returns the number of positions, and mesh templates.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0} position(s), {1} mesh template(s).",
                this.Positions.Count, this.MeshTemplates.Count);
        }

        private string[] FileReadAllLines(string filename)
        {
            string result = "";
            using (var s = File.OpenRead(filename))
            using (var r = new StreamReader(s))
                result = r.ReadToEnd();

            // CRLF line ends are turned into '\n' first, so no line keeps a trailing '\r'. Blank
            // lines match no case and are skipped.
            return result.Replace("\r\n", "\n").Split('\n');
        }

        #endregion

    }
}
