using System;
using System.IO;
using System.Text;

namespace Obvofen.Pipeline
{
    /// <summary>
    /// Writes one asset as an .xnb file the way ContentManager reads it: the header, the type
    /// readers the asset needs, no shared resources, then the asset as the first reader's payload.
    /// </summary>
    public static class XnbWriter
    {
        public const string Framework = ", MonoGame.Framework";

        public static void Write(string path, string[] readers, Action<BinaryWriter> payload)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(Encoding.ASCII.GetBytes("XNBd"));
                writer.Write((byte)5);
                writer.Write((byte)0);
                writer.Write(0);
                writer.Write7BitEncodedInt(readers.Length);
                foreach (var reader in readers)
                {
                    writer.Write(reader.StartsWith("Obvofen") ? reader : "Microsoft.Xna.Framework.Content." + reader);
                    writer.Write(0);
                }
                writer.Write7BitEncodedInt(0);
                writer.Write7BitEncodedInt(1);
                payload(writer);

                writer.Seek(6, SeekOrigin.Begin);
                writer.Write((int)stream.Length);
                File.WriteAllBytes(path, stream.ToArray());
            }
        }
    }
}
