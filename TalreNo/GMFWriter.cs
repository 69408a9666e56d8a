/*
 * Serialises an ObvofenMap into the tagged text format GMFReader parses. It writes a version
 * header, then one line each for title, author, positions and finish, then a line per mesh,
 * entity, key, spawn and pickup. Points are written as "x,z" in invariant culture, dropping Y,
 * which the reader restores as zero. Text is buffered by the StreamWriter, so Dispose must run for
 * the output to be complete.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalreNo
{
    /// <summary>
    /// Writes map data in a plain text format.
    /// Used to hand edit map data.
    /// 
    /// Should not be viewed and used as a standard.
    /// </summary>
    public sealed class GMFWriter : IDisposable
    {
        public StreamWriter Stream { get; private set; }
        public GMFWriter(Stream stream)
        {
            Stream = new StreamWriter(stream);
        }
        public GMFWriter(String filename)
        {
            // File.OpenWrite does not truncate, so deleting first keeps a shorter map from leaving
            // old trailing lines.
            if (File.Exists(filename)) File.Delete(filename);
            Stream = new StreamWriter(File.OpenWrite(filename));
        }
        public void WriteMap(ObvofenMap map)
        {
            // The reader skips any line starting with "@@".
            Stream.WriteLine("@@VERSION_1_0");
            // Spaces in the title and author survive because the reader takes everything after the
            // tag for these two, whereas mesh, entity and key names must not contain spaces.
            WriteLine(GMFTag.title, new Object[] { map.Name });
            WriteLine(GMFTag.author, new Object[] { map.Author });
            WriteLine(GMFTag.positions, map.Positions.Select(t => String.Format(CultureInfo.InvariantCulture, "{0},{1}", t.X, t.Z)).ToArray());
            WriteLine(GMFTag.finish, new Object[] { String.Format(CultureInfo.InvariantCulture, "{0},{1}", map.FinishPoint.Center.X, map.FinishPoint.Center.Z), map.FinishPoint.Radius });
            // Indices go through WriteMeshLine because an Int16[] cannot pass as the params
            // Object[]; it would print as one array object.
            foreach (ObvofenMapMesh mesh in map.Meshes) WriteMeshLine(GMFTag.mesh, mesh.Name, mesh.Indices);
            foreach (ObvofenMapEnemy enemy in map.Enemies) WriteLine(GMFTag.entity, new Object[] { enemy.Type, String.Format(CultureInfo.InvariantCulture, "{0},{1}", enemy.Position.X, enemy.Position.Z), enemy.Direction, enemy.Constraint });
            foreach (ObvofenMapKey key in map.Keys) WriteLine(GMFTag.key, new Object[] { key.Name, String.Format(CultureInfo.InvariantCulture, "{0},{1}", key.Position.X, key.Position.Z), key.DoorName, ToHex(key.Color) });
            foreach (ObvofenMapSpawn spawn in map.SpawnPoints) WriteLine(GMFTag.spawn, new Object[] { String.Format(CultureInfo.InvariantCulture, "{0},{1}", spawn.Position.X, spawn.Position.Z) });
            foreach (ObvofenMapPickup pickup in map.Pickups)
                WriteLine(GMFTag.pickup, new Object[] { pickup.Type.ToString(), String.Format(CultureInfo.InvariantCulture, "{0},{1}", pickup.Position.X, pickup.Position.Z) });
        }
        private void WriteLine(GMFTag tag, params Object[] args)
        {
            // The tag prints as its enum name, which the reader matches case-insensitively;
            // numbers print with a point for decimals, as the reader parses them.
            Stream.WriteLine(tag + " " + String.Join(" ", args.Select(t => Convert.ToString(t, CultureInfo.InvariantCulture)).ToArray()));
        }
        private void WriteMeshLine(GMFTag tag, String pretag, Int16[] indices)
        {
            String[] parts = indices.Select(t => t.ToString()).ToArray();
            Stream.WriteLine(tag + " " + pretag + " " + String.Join(" ", parts));
        }
        public static String ToHex(Color color)
        {
            // Alpha is dropped; (255, 128, 0) becomes "ff8000", which FromHex reads back as an
            // opaque colour.
            return String.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B).ToLower();
        }
        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
