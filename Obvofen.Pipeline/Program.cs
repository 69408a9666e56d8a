using System;
using System.IO;
using System.Linq;
using TalreNo.Legacy;

namespace Obvofen.Pipeline
{
    /// <summary>
    /// The content builder: writes every asset the game loads from the sources in a content
    /// folder into the game's output content folder. Textures (.png) are copied as they are;
    /// shaders (.fx) become Effects, diagram models (.diagram) and levels (.gmf) the game's own
    /// content types; Fonts.txt, Sounds.txt and Songs.txt list the SpriteFonts, the silent sound
    /// effects and the songs (each over the one silent Silence.ogg) by asset name.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Obvofen.Pipeline <source content folder> <output content folder>");
                return 1;
            }
            string source = Path.GetFullPath(args[0]), output = Path.GetFullPath(args[1]);

            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var asset = Path.GetRelativePath(source, file);
                var xnb = Path.Combine(output, Path.ChangeExtension(asset, ".xnb"));
                switch (Path.GetExtension(file))
                {
                    case ".png":
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(output, asset)));
                        File.Copy(file, Path.Combine(output, asset), true);
                        break;
                    case ".fx":
                        EffectBuilder.Build(file, xnb);
                        break;
                    case ".diagram":
                        WriteDiagram(new DiagramFile(file), xnb);
                        break;
                    case ".gmf":
                        XnbWriter.Write(xnb, new[] { "Obvofen.Pipeline.Lib.ObvofenMapModelReader, Obvofen.Pipeline.Lib" }, w => w.Write(File.ReadAllText(file)));
                        break;
                }
            }

            foreach (var font in Assets(source, "Fonts.txt"))
                FontBuilder.Build(font, Path.Combine(output, font + ".xnb"));
            foreach (var sound in Assets(source, "Sounds.txt"))
                WriteSilentSound(Path.Combine(output, sound + ".xnb"));
            foreach (var song in Assets(source, "Songs.txt"))
            {
                var ogg = Path.Combine(output, song + ".ogg");
                Directory.CreateDirectory(Path.GetDirectoryName(ogg));
                // Each song gets its own copy, since a Song is named after its file.
                File.Copy(Path.Combine(source, "Audio/Music/Silence.ogg"), ogg, true);
                XnbWriter.Write(Path.Combine(output, song + ".xnb"), new[] { "SongReader", "Int32Reader" }, w =>
                {
                    w.Write(Path.GetFileName(ogg));
                    w.Write7BitEncodedInt(2);
                    w.Write(60000);
                });
            }
            return 0;
        }

        private static string[] Assets(string source, string list)
        {
            return File.ReadAllLines(Path.Combine(source, list)).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }

        /// <summary>
        /// Writes a diagram's positions and named edge lists; the reader expands the edges to
        /// triangles.
        /// </summary>
        private static void WriteDiagram(DiagramFile diagram, string output)
        {
            XnbWriter.Write(output, new[] { "Obvofen.Pipeline.Lib.DiagramModelContentReader, Obvofen.Pipeline.Lib" }, w =>
            {
                w.Write(diagram.Positions.Count);
                foreach (var p in diagram.Positions)
                {
                    w.Write(p.X);
                    w.Write(p.Y);
                    w.Write(p.Z);
                }
                w.Write(diagram.MeshTemplates.Count);
                foreach (var mesh in diagram.MeshTemplates)
                {
                    w.Write(mesh.Name.Trim());
                    w.Write(mesh.Indices.Count);
                    foreach (var index in mesh.Indices)
                        w.Write(index);
                }
            });
        }

        /// <summary>
        /// A tenth of a second of silent 16-bit mono PCM at 22050 Hz.
        /// </summary>
        private static void WriteSilentSound(string output)
        {
            const int rate = 22050, samples = rate / 10;
            XnbWriter.Write(output, new[] { "SoundEffectReader" }, w =>
            {
                w.Write(18);
                w.Write((short)1);
                w.Write((short)1);
                w.Write(rate);
                w.Write(rate * 2);
                w.Write((short)2);
                w.Write((short)16);
                w.Write((short)0);
                w.Write(samples * 2);
                w.Write(new byte[samples * 2]);
                w.Write(0);
                w.Write(samples);
                w.Write(100);
            });
        }
    }
}
