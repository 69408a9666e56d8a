using System.IO;
using System.Linq;
using StbTrueTypeSharp;

namespace Obvofen.Pipeline
{
    /// <summary>
    /// Builds a SpriteFont named "Fonts/Family/StyleSize" (Regular12, Bold24 and so on) by
    /// rasterising DejaVu Sans, bold for the Bold styles: printable ASCII, '?' for any other
    /// character, a size in points at 96 dots per inch.
    /// </summary>
    public static class FontBuilder
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu/";
        private const char First = ' ', Last = '~';

        public static void Build(string assetName, string output)
        {
            var style = Path.GetFileName(assetName);
            bool bold = style.StartsWith("Bold");
            float points = float.Parse(new string(style.Where(char.IsDigit).ToArray()));
            var ttf = File.ReadAllBytes(FontFolder + (bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"));
            // The pixel height spans ascent to descent, about 1.16 em for DejaVu Sans.
            float pixelHeight = points * 96f / 72f * 1.16f;

            int count = Last - First + 1, width = 256, height = 64;
            var glyphs = new StbTrueType.stbtt_bakedchar[count];
            byte[] coverage;
            while (true)
            {
                coverage = new byte[width * height];
                // Glyphs that no longer fit are left empty, the last one first.
                StbTrueType.stbtt_BakeFontBitmap(ttf, 0, pixelHeight, coverage, width, height, First, count, glyphs);
                if (glyphs[count - 1].x1 > glyphs[count - 1].x0)
                    break;
                height *= 2;
            }
            int ascent = (int)(pixelHeight * 0.76f + 0.5f);

            XnbWriter.Write(output, new[]
            {
                "SpriteFontReader", "Texture2DReader",
                "ListReader`1[[Microsoft.Xna.Framework.Rectangle" + XnbWriter.Framework + "]]", "RectangleReader",
                "ListReader`1[[System.Char]]", "CharReader",
                "ListReader`1[[Microsoft.Xna.Framework.Vector3" + XnbWriter.Framework + "]]", "Vector3Reader"
            }, w =>
            {
                // The texture: premultiplied white, alpha from the coverage.
                w.Write7BitEncodedInt(2);
                w.Write(0);
                w.Write(width);
                w.Write(height);
                w.Write(1);
                w.Write(coverage.Length * 4);
                foreach (var a in coverage)
                    w.Write(new[] { a, a, a, a });

                w.Write7BitEncodedInt(3);
                w.Write(count);
                foreach (var g in glyphs)
                    WriteRectangle(w, g.x0, g.y0, g.x1 - g.x0, g.y1 - g.y0);

                w.Write7BitEncodedInt(3);
                w.Write(count);
                foreach (var g in glyphs)
                    WriteRectangle(w, 0, ascent + (int)g.yoff, g.x1 - g.x0, g.y1 - g.y0);

                w.Write7BitEncodedInt(5);
                w.Write(count);
                for (char c = First; c <= Last; c++)
                    w.Write(c);

                w.Write((int)(pixelHeight + 0.5f));
                w.Write(0f);

                // Kerning holds the left bearing, the glyph width and the right bearing, which add
                // up to the advance.
                w.Write7BitEncodedInt(7);
                w.Write(count);
                foreach (var g in glyphs)
                {
                    w.Write(g.xoff);
                    w.Write((float)(g.x1 - g.x0));
                    w.Write(g.xadvance - g.xoff - (g.x1 - g.x0));
                }

                w.Write(true);
                w.Write('?');
            });
        }

        private static void WriteRectangle(BinaryWriter w, int x, int y, int width, int height)
        {
            w.Write(x);
            w.Write(y);
            w.Write(width);
            w.Write(height);
        }
    }
}
