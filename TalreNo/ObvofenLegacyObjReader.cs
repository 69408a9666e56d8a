using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// Reads the line-based legacy mesh format: "o name" starts a mesh, "v x y z" adds a position
    /// and "f a b" adds one edge. Disposing closes the underlying stream.
    /// </summary>
    public sealed class ObvofenLegacyObjReader : IDisposable
    {

        #region Properties

        /// <summary>
        /// A stream reader used to read from a legacy OBJ file.
        /// </summary>
        public StreamReader Reader { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ObvofenLegacyObjReader class with a specified stream.
        /// </summary>
        /// <param name="stream"></param>
        private ObvofenLegacyObjReader(Stream stream)
        {
            Reader = new StreamReader(stream);
        }

        #endregion

        #region Reading Methods

        /// <summary>
        /// Reads all of the lines in the OBJ file and breaks them up at new line characters.
        /// </summary>
        /// <returns></returns>
        public string[] ReadAllLines()
        {
            // Splitting on both '\r' and '\n' and dropping empty entries accepts either line
            // ending without producing blank lines.
            return Reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Creates a new ObvofenLegacyObjReader from the specified filename.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static ObvofenLegacyObjReader FromFile(string filename)
        {
            return new ObvofenLegacyObjReader(File.OpenRead(filename));
        }

        /// <summary>
        /// Imports a legacy Obvofen OBJ file.
        /// </summary>
        /// <param name="target"></param>
        public void ImportObj(ObvofenMap target)
        {
            var positions = new List<Vector3>();
            var meshes = new List<ObvofenMapMesh>();
            var keys = new List<ObvofenMapKey>();
            var currentMesh = null as ObvofenMapMesh;
            var indices = new List<short>();

            string[] lines = ReadAllLines();

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                string[] tokens = line.Split(' ');

                switch (tokens[0])
                {
                    case "o":
                        // A mesh is only finished when the next "o" line arrives; until then every
                        // "f" line adds to the shared indices list. Edges read before the first
                        // "o" are kept and go to the first mesh.
                        if (currentMesh != null)
                        {
                            currentMesh.SetData(indices);

                            indices.Clear();

                            // Names starting with "key" in any case become keys, placed at the
                            // average of their positions.
                            if (currentMesh.Name.ToLower().StartsWith("key"))
                                keys.Add(currentMesh.ToKey(ref positions));
                            else
                                meshes.Add(currentMesh);
                        }

                        currentMesh = new ObvofenMapMesh(line.Substring(2), new short[0]);
                        break;
                    case "v":
                        positions.Add(ParsePosition(tokens));
                        break;
                    case "f":
                        indices.AddRange(ParseEdge(tokens));
                        break;
                }
            }

            // The last mesh is still pending here. A file needs at least one "o" line, and the
            // last mesh is dropped if a mesh of the same name was already added.
            if (meshes.Count(x => x.Name == currentMesh.Name) == 0)
            {
                currentMesh.SetData(indices);

                indices.Clear();

                // Check if it's a key
                if (currentMesh.Name.ToLower().StartsWith("key"))
                    keys.Add(currentMesh.ToKey(ref positions));
                else
                    meshes.Add(currentMesh);
            }

            target.SetData(positions, meshes, keys);
        }

        private Vector3 ParsePosition(string[] tokens)
        {
            float x = float.Parse(tokens[1], CultureInfo.InvariantCulture);
            float y = float.Parse(tokens[2], CultureInfo.InvariantCulture);
            float z = float.Parse(tokens[3], CultureInfo.InvariantCulture);

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Turns the file's 1-based indices into 0-based ones: "f 1 2" gives {0, 1}. Only the first
        /// two numbers are read, and file indices above 32768 overflow short.
        /// </summary>
        private short[] ParseEdge(string[] tokens)
        {
            return new[]
            {
                Convert.ToInt16(int.Parse(tokens[1]) - 1),
                Convert.ToInt16(int.Parse(tokens[2]) - 1)
            };
        }

        #endregion

        #region IDisposable Interface Members

        /// <summary>
        /// Disposes the reader.
        /// </summary>
        public void Dispose()
        {
            Reader.Dispose();
        }

        #endregion

    }
}
