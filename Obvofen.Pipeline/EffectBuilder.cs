/*
 * Turns a shader source into an MGFX effect inside an .xnb file. Build splits the text at the
 * "vertex:" and "pixel:" markers and parses the parameter lines above them. It gives each value
 * parameter a row offset in a shared vec4 array. Each stage's GLSL is prefixed with a Prelude of
 * macros mapping names to those rows, and textures become pixel samplers. Offsets must be assigned
 * before Prelude runs. Build then writes the header, one constant buffer per stage, both shaders
 * through WriteShader, the parameter table and one technique, and passes the bytes to XnbWriter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Obvofen.Pipeline
{
    /// <summary>
    /// Builds an Effect from a shader source: lines "Name Type" declaring its parameters (Matrix,
    /// Vector3, Vector4, Single or Texture2D), then the GLSL of the "vertex:" and "pixel:" stages,
    /// which use the parameters by name. It writes MonoGame's MGFX format for OpenGL: every value
    /// parameter lives in one constant buffer per stage, uploaded as an array of vec4, and each
    /// texture is one sampler of the pixel stage.
    /// </summary>
    public static class EffectBuilder
    {
        /// <summary>
        /// An attribute's index in this array is the usage code written for it; a name not listed
        /// gives -1, written as byte 255.
        /// </summary>
        private static readonly string[] Usages = { "position", "color", "texcoord" };

        private sealed class Parameter
        {
            public string Name, Type;
            public int Offset;

            /// <summary>
            /// Rows counts the vec4 rows a parameter takes in the constant buffer; textures take
            /// none.
            /// </summary>
            public int Rows { get { return Type == "Matrix" ? 4 : Type == "Texture2D" ? 0 : 1; } }

            public int Columns { get { return Type == "Matrix" || Type == "Vector4" ? 4 : Type == "Vector3" ? 3 : Type == "Single" ? 1 : 0; } }
        }

        public static void Build(string source, string output)
        {
            var text = File.ReadAllText(source).Replace("\r", "");
            // If either marker is missing, IndexOf gives -1 and the Substring calls below throw.
            int vertexAt = text.IndexOf("vertex:\n"), pixelAt = text.IndexOf("pixel:\n");
            // Each non-blank line is split on spaces into name and type; a line with a single word
            // throws.
            var parameters = text.Substring(0, vertexAt).Split('\n').Where(l => l.Trim().Length > 0)
                .Select(l => l.Split(' ')).Select(p => new Parameter { Name = p[0], Type = p[1] }).ToList();
            var values = parameters.Where(p => p.Type != "Texture2D").ToList();
            int rows = 0;
            // Offsets are in bytes, 16 per row: World Matrix, Tint Vector4, Time Single get 0, 64
            // and 80, leaving rows at 6.
            foreach (var p in values) { p.Offset = rows * 16; rows += p.Rows; }
            // The vertex code runs from just after "vertex:\n" (8 characters) up to the pixel
            // marker; the GLSL may invoke POSFIXUP after setting gl_Position.
            var vertex = Prelude(values, "vs") + "uniform vec4 posFixup;\n" +
                "#define POSFIXUP gl_Position.y = gl_Position.y * posFixup.y; gl_Position.xy += posFixup.zw * gl_Position.ww; gl_Position.z = gl_Position.z * 2.0 - gl_Position.w\n" +
                text.Substring(vertexAt + 8, pixelAt - vertexAt - 8);
            var textures = parameters.Where(p => p.Type == "Texture2D").ToList();
            // The pixel code is everything after "pixel:\n" (7 characters); each texture name is
            // defined as its sampler ps_s0, ps_s1 and so on.
            var pixel = Prelude(values, "ps") +
                string.Concat(textures.Select((t, i) => string.Format("uniform sampler2D ps_s{0};\n#define {1} ps_s{0}\n", i, t.Name))) +
                text.Substring(pixelAt + 7);

            var mgfx = new MemoryStream();
            using (var w = new BinaryWriter(mgfx, Encoding.UTF8, true))
            {
                w.Write(Encoding.ASCII.GetBytes("MGFX"));
                w.Write((byte)10);
                w.Write((byte)0);
                // Hash of the file name: starts at 17, then h * 31 + c per character, wrapping on
                // overflow; "a" gives 624.
                w.Write(Path.GetFileNameWithoutExtension(source).Aggregate(17, (h, c) => h * 31 + c));

                w.Write(2);
                foreach (var stage in new[] { "vs", "ps" })
                {
                    w.Write(stage + "_uniforms_vec4");
                    // The size is at least 16 bytes even with no value parameters, matching
                    // Prelude's array length of at least 1.
                    w.Write((short)(Math.Max(rows, 1) * 16));
                    w.Write(values.Count);
                    foreach (var p in values)
                    {
                        // Indices point into the full parameter list, textures included, matching
                        // the order of the parameter table below.
                        w.Write(parameters.IndexOf(p));
                        w.Write((ushort)p.Offset);
                    }
                }

                w.Write(2);
                // The vertex stage gets no samplers and constant buffer 0; the pixel stage gets
                // the textures and buffer 1.
                WriteShader(w, true, vertex, new List<Parameter>(), parameters, 0);
                WriteShader(w, false, pixel, textures, parameters, 1);

                // Defaults are written as Rows * Columns zero floats: 16 for a Matrix, 3 for a
                // Vector3, none for a texture.
                w.Write(parameters.Count);
                foreach (var p in parameters)
                {
                    w.Write((byte)(p.Type == "Texture2D" ? 3 : p.Type == "Matrix" ? 2 : p.Type == "Single" ? 0 : 1));
                    w.Write((byte)(p.Type == "Texture2D" ? 7 : 3));
                    w.Write(p.Name);
                    w.Write("");
                    w.Write(0);
                    w.Write((byte)p.Rows);
                    w.Write((byte)p.Columns);
                    w.Write(0);
                    w.Write(0);
                    for (int i = 0; i < p.Rows * p.Columns; i++)
                        w.Write(0f);
                }

                w.Write(1);
                w.Write("Technique1");
                w.Write(0);
                w.Write(1);
                w.Write("Pass1");
                w.Write(0);
                w.Write(0);
                w.Write(1);
                w.Write(false);
                w.Write(false);
                w.Write(false);
                w.Write(Encoding.ASCII.GetBytes("MGFX"));
            }

            // The MGFX bytes go out prefixed by their length.
            XnbWriter.Write(output, new[] { "EffectReader" }, x =>
            {
                x.Write((int)mgfx.Length);
                x.Write(mgfx.ToArray());
            });
        }

        /// <summary>
        /// Declares the stage's constant buffer and names each value parameter's place in it.
        /// </summary>
        private static string Prelude(List<Parameter> values, string stage)
        {
            var buffer = stage + "_uniforms_vec4";
            var prelude = new StringBuilder(string.Format("uniform vec4 {0}[{1}];\n", buffer, Math.Max(values.Sum(p => p.Rows), 1)));
            foreach (var p in values)
            {
                // A Matrix at row 0 becomes mat4(vs_uniforms_vec4[0], ..., [3]), the rows taken as
                // columns; a Single at row 5 becomes vs_uniforms_vec4[5].x.
                int row = p.Offset / 16;
                string value = p.Type == "Matrix"
                    ? string.Format("mat4({0}[{1}], {0}[{2}], {0}[{3}], {0}[{4}])", buffer, row, row + 1, row + 2, row + 3)
                    : string.Format("{0}[{1}]{2}", buffer, row, p.Type == "Vector3" ? ".xyz" : p.Type == "Single" ? ".x" : "");
                prelude.AppendFormat("#define {0} {1}\n", p.Name, value);
            }
            return prelude.ToString();
        }

        private static void WriteShader(BinaryWriter w, bool isVertex, string glsl, List<Parameter> textures, List<Parameter> parameters, byte buffer)
        {
            w.Write(isVertex);
            var code = Encoding.ASCII.GetBytes(glsl);
            w.Write(code.Length);
            w.Write(code);

            w.Write((byte)textures.Count);
            for (int i = 0; i < textures.Count; i++)
            {
                // Sampler i is bound to slot i under the name ps_s{i} declared in the pixel
                // prelude, and linked to its texture parameter by index.
                w.Write((byte)0);
                w.Write((byte)i);
                w.Write((byte)i);
                w.Write(false);
                w.Write("ps_s" + i);
                w.Write((byte)parameters.IndexOf(textures[i]));
            }

            // Each shader uses exactly one constant buffer, the one given by buffer.
            w.Write((byte)1);
            w.Write(buffer);

            // Attributes are named by usage and located in declaration order.
            var attributes = glsl.Split('\n').Where(l => l.StartsWith("attribute "))
                .Select(l => l.TrimEnd(';').Split(' ').Last()).ToList();
            w.Write((byte)attributes.Count);
            for (int i = 0; i < attributes.Count; i++)
            {
                // "attribute vec4 color;" yields the name "color", usage 1 and location i.
                w.Write(attributes[i]);
                w.Write((byte)Array.IndexOf(Usages, attributes[i]));
                w.Write((byte)0);
                w.Write((short)i);
            }
        }
    }
}
