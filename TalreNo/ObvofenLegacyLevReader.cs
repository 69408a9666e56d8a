using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using SyneRix;

namespace TalreNo
{
    /// <summary>
    /// In-place deserializer for legacy LEV files.
    /// </summary>
    public sealed class ObvofenLegacyLevReader : IDisposable
    {
        /// <summary>
        /// Gets the reader underlying the deserializer.
        /// </summary>
        public Stream Reader { get; private set; }

        /// <summary>
        /// Takes ownership of the stream, which Dispose closes.
        /// </summary>
        private ObvofenLegacyLevReader(Stream stream)
        {
            this.Reader = stream;
        }

        public static ObvofenLegacyLevReader FromFile(string filename)
        {
            return new ObvofenLegacyLevReader(File.OpenRead(filename));
        }

        /// <summary>
        /// Imports a legacy LEV into a <see cref="ObvofenMap"/>.
        /// </summary>
        /// <param name="target">The map to import into.</param>
        public void ImportLev(ObvofenMap target)
        {
            // The map is expected to already hold keys named after key meshes; key entities only
            // update those existing keys.
            var doc = SyneRix.XmlDocument.FromStream(Reader);

            target.Name = doc.RootNode.Attributes.TryGetValue("name", "Unnamed");
            // A missing head or author element is not defaulted here.
            target.Author = doc["head"]["author"].InnerText;
            target.SetFinishPoint(ReadFinishPoint(doc));

            foreach(XmlNode element in doc["spawns"].Children)
                target.AddSpawnPoint(ReadVector3(element.InnerText));

            foreach(XmlNode element in doc["entities"].Children)
                ReadEntity(element, ref target);
        }

        /// <summary>
        /// Reads the specified element from the node value.
        /// </summary>
        /// <param name="src">The node to read from.</param>
        /// <param name="target">The map to add the element to.</param>
        private void ReadEntity(XmlNode src, ref ObvofenMap target)
        {
            switch (src.Name)
            {
                case "key":
                    string t = src.Attributes["meshtag"].Value;
                    var key = target.Keys.FirstOrDefault(k => k.Name == t);
                    // FirstOrDefault gives null when no key has this meshtag, so the key must
                    // already exist.
                    key.DoorName = src.Attributes["door"].Value;
                    // Colors are six hex digits, RRGGBB, with no leading '#'; for example "FF8000"
                    // gives (255,128,0).
                    key.Color = ObvofenLegacyLevReader.FromHex(src.Attributes["color"].Value);
                    break;

                case "enemy":
                    string typename = src.Attributes["type"].Value;
                    Vector3 position = ReadVector3(src.Attributes.TryGetValue("position", "0,0"));
                    string path = src.Attributes.TryGetValue("constraint", "");
                    // Parsed case-insensitively and defaults to Forward; an unknown name throws.
                    ObvofenMapEntityDirection direction = (ObvofenMapEntityDirection)Enum.Parse(typeof(ObvofenMapEntityDirection), src.Attributes.TryGetValue("direction", "Forward"), true);

                    target.AddEnemy(new ObvofenMapEnemy(typename, path, direction, position));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Converts a hex color to an XNA color type.
        /// </summary>
        /// <param name="str">The hex string to convert.</param>
        /// <returns>An XNA color value.</returns>
        private static Color FromHex(string str)
        {
            byte r = Convert.ToByte(str.Substring(0, 2), 16);
            byte g = Convert.ToByte(str.Substring(2, 2), 16);
            byte b = Convert.ToByte(str.Substring(4, 2), 16);

            return new Color(r, g, b);
        }

        /// <summary>
        /// Without an fpoint entity the finish point is a unit sphere at the origin. With one, a
        /// missing radius gives 0.
        /// </summary>
        private BoundingSphere ReadFinishPoint(XmlDocument source)
        {
            if(source["entities"].Children.Has("fpoint")) {
                var position = ReadVector3(source["entities"]["fpoint"].Attributes.TryGetValue("position", "0,0"));
                // Decimals use a point whatever the machine locale.
                var radius = float.Parse(source["entities"]["fpoint"].Attributes.TryGetValue("radius", "0"), CultureInfo.InvariantCulture);
                return new BoundingSphere(position, radius);
            }
            return new BoundingSphere(Vector3.Zero, 1.0f);
        }

        /// <summary>
        /// Reads "x,y" into a point on the ground plane (x, 0, y). Only the first and last parts
        /// are used, so "1,2,3" gives (1,0,3) and "5" gives (5,0,5).
        /// </summary>
        private Vector3 ReadVector3(string sourceValue)
        {
            var parts = sourceValue.Split(',');
            var x = float.Parse(parts.First(), CultureInfo.InvariantCulture);
            var y = float.Parse(parts.Last(), CultureInfo.InvariantCulture);

            return new Vector3(x, 0, y);
        }

        public void Dispose()
        {
            Reader.Dispose();
        }
    }
}
