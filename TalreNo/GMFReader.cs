/*
 * Parses the plain text map format into an ObvofenMap, one tagged line at a time. ReadMap reads
 * the whole stream, skips "@@" lines, and looks at each line's first space-separated token to pick
 * a helper. That helper turns the remaining tokens into a position list, mesh, enemy, key, pickup
 * or finish sphere. Meshes, enemies, keys and positions are gathered locally and handed to the map
 * only after the last line; spawns and pickups are added to the map as they are read.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalreNo
{
    /// <summary>
    /// Reads the plain text map format.
    /// Lines start with tags, which define how to interpret the rest of the line.
    /// 
    /// See enum GMFTag for a full list of tags.
    /// 
    /// This is offered for plain text editing.
    /// </summary>
    public sealed class GMFReader : IDisposable
    {
        public StreamReader Stream { get; private set; }
        /// <summary>
        /// The StreamReader wraps the given stream, and Dispose closes it through the StreamReader.
        /// </summary>
        public GMFReader(Stream stream)
        {
            Stream = new StreamReader(stream);
        }
        public GMFReader(String filename)
        {
            Stream = new StreamReader(File.OpenRead(filename));
        }
        public ObvofenMap ReadMap()
        {
            String rawContent = Stream.ReadToEnd();
            // Splitting on both CR and LF with empty entries removed accepts either line ending
            // and drops blank lines, but a line of only spaces still reaches the tag parse.
            String[] lines = rawContent.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            ObvofenMap map = new ObvofenMap();
            List<Vector3> positions = new List<Vector3>();
            List<ObvofenMapMesh> meshes = new List<ObvofenMapMesh>();
            List<ObvofenMapEnemy> enemies = new List<ObvofenMapEnemy>();
            List<ObvofenMapKey> keys = new List<ObvofenMapKey>();
            foreach (String line in lines)
            {
                // Lines beginning with "@@", such as the version header GMFWriter writes, carry no
                // data.
                if (line.StartsWith("@@")) continue;
                // Fields are separated by single spaces; two spaces in a row give an empty field,
                // which fails the numeric parses below.
                String[] parts = line.Split(' ');
                // The tag matches a GMFTag name ignoring case, so "Title" and "TITLE" both work;
                // an unknown tag makes Enum.Parse throw and the whole read fails.
                switch ((GMFTag) Enum.Parse(typeof(GMFTag), parts[0], true))
                {
                    case GMFTag.title:
                        // Skipping the six characters of "title " keeps inner spaces, so "title
                        // Deep Core" gives "Deep Core".
                        map.Name = line.Substring(6).Trim();
                        break;
                    case GMFTag.author:
                        map.Author = line.Substring(7).Trim();
                        break;
                    case GMFTag.positions:
                        // A later positions line replaces the earlier list instead of extending
                        // it.
                        positions = ReadPositions(parts);
                        break;
                    case GMFTag.mesh:
                        meshes.Add(ReadMesh(parts));
                        break;
                    case GMFTag.entity:
                        enemies.Add(ReadEnemy(parts));
                        break;
                    case GMFTag.finish:
                        // Only the last finish line is kept.
                        map.FinishPoint = ReadFinishPoint(parts);
                        break;
                    case GMFTag.spawn:
                        map.AddSpawnPoint(ReadVector3(parts[1]));
                        break;
                    case GMFTag.key:
                        keys.Add(ReadKey(parts));
                        break;
                    case GMFTag.pickup:
                        map.AddPickup(ReadPickup(parts));
                        break;
                }
            }
            // These lists are passed only after every line is read, so tags may appear in any
            // order in the file.
            map.SetData(positions, meshes, keys);
            map.SetData(enemies);
            return map;
        }
        private static Color FromHex(String str)
        {
            // Expects six hex digits rrggbb, so "ff8000" gives (255, 128, 0); characters after the
            // sixth are ignored and fewer than six throw.
            Byte r = Convert.ToByte(str.Substring(0, 2), 16);
            Byte g = Convert.ToByte(str.Substring(2, 2), 16);
            Byte b = Convert.ToByte(str.Substring(4, 2), 16);
            return new Color(r, g, b);
        }
        private BoundingSphere ReadFinishPoint(String[] parts)
        {
            String[] center = parts[1].Split(',');
            // Only x and z are read, so the sphere sits at height zero; "12.5,-4 3" gives center
            // (12.5, 0, -4) and radius 3.
            Vector3 position = new Vector3(Single.Parse(center[0], CultureInfo.InvariantCulture), 0f, Single.Parse(center[1], CultureInfo.InvariantCulture));
            Single radius = Single.Parse(parts[2], CultureInfo.InvariantCulture);
            return new BoundingSphere(position, radius);
        }
        private Vector3 ReadVector3(String sourceValue)
        {
            String[] bits = sourceValue.Split(',');
            // Takes the first and last comma-separated values, so "3,7" gives (3, 0, 7) and a lone
            // "5" gives (5, 0, 5).
            Single x = Single.Parse(bits.First(), CultureInfo.InvariantCulture);
            Single z = Single.Parse(bits.Last(), CultureInfo.InvariantCulture);
            return new Vector3(x, 0f, z);
        }
        private List<Vector3> ReadPositions(String[] parts)
        {
            var positions = new List<Vector3>();
            // Every token after the tag is one x,z point, kept in file order.
            for (int i = 1; i < parts.Length; i++)
            {
                positions.Add(ReadVector3(parts[i]));
            }
            return positions;
        }

        private ObvofenMapMesh ReadMesh(String[] parts)
        {
            String preTag = parts[1];
            List<Int16> tagParts = new List<Int16>();
            // Each index must fit in Int16 (-32768 to 32767) or Int16.Parse throws.
            for (Int32 i = 2; i < parts.Length; i++) tagParts.Add(Int16.Parse(parts[i]));
            return new ObvofenMapMesh(preTag, tagParts.ToArray());
        }

        private ObvofenMapEnemy ReadEnemy(String[] parts)
        {
            String name = parts[1];
            Vector3 position = ReadVector3(parts[2]);
            // Any ObvofenMapEntityDirection name, including aliases such as North, is accepted
            // ignoring case.
            ObvofenMapEntityDirection direction = (ObvofenMapEntityDirection) Enum.Parse(typeof(ObvofenMapEntityDirection), parts[3], true);
            String constraint = parts[4];
            return new ObvofenMapEnemy(name, constraint, direction, position);
        }

        private ObvofenMapPickup ReadPickup(String[] parts)
        {
            ObvofenMapPickupType type = (ObvofenMapPickupType) Enum.Parse(typeof(ObvofenMapPickupType), parts[1], true);
            Vector3 position = ReadVector3(parts[2]);
            return new ObvofenMapPickup(position, type);
        }

        private ObvofenMapKey ReadKey(String[] parts)
        {
            // Field order is name, position, door name, colour; a line with fewer than five fields
            // throws.
            return new ObvofenMapKey(parts[1], ReadVector3(parts[2])) { DoorName = parts[3], Color = FromHex(parts[4]) };
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
