/*
 * Turns a text .effect description and its GLSL files into an XNB-wrapped MGFX effect for
 * MonoGame's EffectReader. Parse reads the description line by line into an Effect: parameters,
 * shaders with their uniforms, samplers, attributes and defines, and techniques with passes. Once
 * every line is read, Parse puts each shader's generated Header before its GLSL. Build then
 * serializes the Effect with WriteBody, hashes the body to get the MGFX header key, and wraps the
 * result in an XNB file. Uniforms, samplers and constant buffers refer to parameters by their
 * index in Effect.Params, so that list's order is shared by every part of the output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace XnbBuilder
{
    /// <summary>
    /// Builds a MonoGame OpenGL effect (MGFX version 10) from GLSL shaders and a description
    /// (.effect), one statement a line, '#' starts a comment:
    ///   param NAME TYPE [COUNT]   bool int float float2 float3 float4 float4x4 texture2d texturecube
    ///   vertex FILE | pixel FILE  starts a shader; FILE is GLSL relative to the description
    ///     uniform NAME            the parameter takes this shader's next constant registers
    ///     sampler GLSLNAME SLOT PARAM
    ///     attribute GLSLNAME USAGE INDEX   USAGE is a VertexElementUsage name
    ///     define NAME             #define NAME before the shader's text, for variants of one file
    ///   technique NAME
    ///     pass NAME VS PS         shader indexes in declaration order, - for none
    /// Each shader gets a generated header: its constant registers (uniform vec4
    /// vs_uniforms_vec4[] or ps_uniforms_vec4[]) with a #define for each parameter, its samplers
    /// and attributes, and in a vertex shader posFixup with the POS_FIXUP statement that must end
    /// main().
    /// </summary>
    public static class EffectWriter
    {
        /// <summary>
        /// The reader type name written into the XNB, which selects the reader that loads the
        /// effect.
        /// </summary>
        public const string READER = "Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.1.303, Culture=neutral, PublicKeyToken=null";

        /// <summary>
        /// An attribute's USAGE is stored as its position in this array, which follows
        /// VertexElementUsage's order. A name that is not in the array gives -1.
        /// </summary>
        private static readonly string[] USAGES = { "Position", "Color", "TextureCoordinate", "Normal", "Binormal", "Tangent", "BlendIndices", "BlendWeight", "Depth", "Fog", "PointSize", "Sample", "TessellateFactor" };

        public class Param
        {
            public string Name, Type;
            public int Count;
            /// <summary>
            /// The number of vec4 registers the parameter takes: four for a float4x4 and one for
            /// any other type, times the array length, where Count 0 means not an array. Example: a
            /// float4x4 with Count 3 takes 12 registers, and a float with Count 0 takes 1.
            /// </summary>
            public int Registers { get { return (Type == "float4x4" ? 4 : 1) * Math.Max(Count, 1); } }
        }

        public class ShaderSource
        {
            public bool IsVertex;
            public string File;
            /// <summary>
            /// Kept in the order of the uniform lines. That order fixes each uniform's register
            /// offset, in the same way in Header and in WriteBody.
            /// </summary>
            public List<Param> Uniforms = new List<Param>();
            /// <summary>
            /// The GLSL sampler name, the texture slot, and the texture parameter the sampler
            /// binds.
            /// </summary>
            public List<Tuple<string, int, Param>> Samplers = new List<Tuple<string, int, Param>>();
            /// <summary>
            /// The GLSL attribute name, the usage's index in USAGES, and the usage index number.
            /// </summary>
            public List<Tuple<string, int, int>> Attributes = new List<Tuple<string, int, int>>();
            public List<string> Defines = new List<string>();
            public string Glsl;
        }

        public class Effect
        {
            public List<Param> Params = new List<Param>();
            public List<ShaderSource> Shaders = new List<ShaderSource>();
            /// <summary>
            /// Each technique holds a name and its passes. Each pass holds a name and indexes into
            /// Shaders for the vertex and pixel shader, with -1 meaning none.
            /// </summary>
            public List<Tuple<string, List<Tuple<string, int, int>>>> Techniques = new List<Tuple<string, List<Tuple<string, int, int>>>>();
        }

        public static Effect Parse(string effectPath)
        {
            var effect = new Effect();
            ShaderSource shader = null;
            foreach (string rawLine in File.ReadAllLines(effectPath))
            {
                // Everything after '#' is dropped and the rest is split on whitespace. Blank lines
                // and comment-only lines give no words and are skipped.
                string[] w = rawLine.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0)
                    continue;
                switch (w[0])
                {
                    case "param":
                        effect.Params.Add(new Param { Name = w[1], Type = w[2], Count = w.Length > 3 ? int.Parse(w[3]) : 0 });
                        break;
                    case "vertex":
                    case "pixel":
                        shader = new ShaderSource { IsVertex = w[0] == "vertex", File = w[1] };
                        effect.Shaders.Add(shader);
                        break;
                    // The uniform, sampler, attribute and define lines all apply to the most
                    // recent vertex or pixel line, so they need one before them. A parameter they
                    // name must already be declared by an earlier param line.
                    case "uniform":
                        shader.Uniforms.Add(Find(effect, w[1]));
                        break;
                    case "sampler":
                        shader.Samplers.Add(Tuple.Create(w[1], int.Parse(w[2]), Find(effect, w[3])));
                        break;
                    case "attribute":
                        shader.Attributes.Add(Tuple.Create(w[1], Array.IndexOf(USAGES, w[2]), int.Parse(w[3])));
                        break;
                    case "define":
                        shader.Defines.Add(w[1]);
                        break;
                    case "technique":
                        effect.Techniques.Add(Tuple.Create(w[1], new List<Tuple<string, int, int>>()));
                        break;
                    case "pass":
                        // A pass belongs to the latest technique line. Its indexes count vertex
                        // and pixel shaders together, in declaration order.
                        effect.Techniques.Last().Item2.Add(Tuple.Create(w[1], w[2] == "-" ? -1 : int.Parse(w[2]), w[3] == "-" ? -1 : int.Parse(w[3])));
                        break;
                    default:
                        throw new InvalidDataException(effectPath + ": unknown statement " + w[0]);
                }
            }
            // A shader's uniform, sampler and define lines come after its own line, so its header
            // can be built only once the whole description is read. Each GLSL file is read
            // relative to the description's folder.
            foreach (ShaderSource s in effect.Shaders)
                s.Glsl = Header(s) + File.ReadAllText(Path.Combine(Path.GetDirectoryName(effectPath), s.File));
            return effect;
        }

        /// <summary>
        /// Looks a parameter up by its exact name and throws InvalidDataException if no param line
        /// declared it.
        /// </summary>
        private static Param Find(Effect effect, string name)
        {
            Param param = effect.Params.FirstOrDefault(p => p.Name == name);
            if (param == null)
                throw new InvalidDataException("undeclared parameter " + name);
            return param;
        }

        /// <summary>
        /// The declarations a shader's GLSL is compiled with, put before its own text.
        /// </summary>
        public static string Header(ShaderSource shader)
        {
            var text = new StringBuilder();
            // The defines come first, so #ifdef blocks in the shader text can choose a variant of
            // the same file.
            foreach (string define in shader.Defines)
                text.AppendFormat("#define {0}\n", define);
            string registers = shader.IsVertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
            int total = shader.Uniforms.Sum(u => u.Registers);
            // No register array is declared when the shader has no uniforms, because GLSL rejects
            // arrays of size zero.
            if (total > 0)
                text.AppendFormat("uniform vec4 {0}[{1}];\n", registers, total);
            int register = 0;
            foreach (Param u in shader.Uniforms)
            {
                // Each parameter becomes a macro that reads its registers. An array parameter
                // takes an index (i), which is scaled by four for matrices. Example: a float4x4
                // array starting at register 3 of a vertex shader reads vs_uniforms_vec4[3 + 4 *
                // (i)].
                string at = u.Count > 0 ? string.Format("{0}[{1} + {2}(i)]", registers, register, u.Type == "float4x4" ? "4 * " : "")
                                        : string.Format("{0}[{1}]", registers, register);
                string value;
                switch (u.Type)
                {
                    case "bool": value = "(" + at + ".x != 0.0)"; break;
                    case "int": value = "int(" + at + ".x)"; break;
                    case "float": value = at + ".x"; break;
                    case "float2": value = at + ".xy"; break;
                    case "float3": value = at + ".xyz"; break;
                    case "float4": value = at; break;
                    case "float4x4":
                        // A matrix is built from four consecutive registers by adding 1, 2 and 3
                        // inside the brackets. Example: the form [3 + 4 * (i)] becomes [3 + 4 *
                        // (i) + 2] for the third register.
                        value = string.Format("mat4({0}, {1}, {2}, {3})", at, at.Replace("]", " + 1]"), at.Replace("]", " + 2]"), at.Replace("]", " + 3]"));
                        break;
                    // Texture parameters cannot be read from registers, so naming one in a uniform
                    // line throws here.
                    default: throw new InvalidDataException("parameter " + u.Name + " of type " + u.Type + " cannot be a uniform");
                }
                // Example: a float named Alpha at register 0 of a pixel shader gives #define Alpha
                // (ps_uniforms_vec4[0].x), and an array parameter's macro takes (i).
                text.AppendFormat("#define {0}{1} ({2})\n", u.Name, u.Count > 0 ? "(i)" : "", value);
                // Each offset advances by the parameter's register count. WriteBody advances its
                // byte offsets by that same count times 16, so the two stay aligned.
                register += u.Registers;
            }
            foreach (var sampler in shader.Samplers)
                text.AppendFormat("uniform {0} {1};\n", sampler.Item3.Type == "texturecube" ? "samplerCube" : "sampler2D", sampler.Item1);
            foreach (var attribute in shader.Attributes)
                text.AppendFormat("attribute vec4 {0};\n", attribute.Item1);
            if (shader.IsVertex)
                text.Append("uniform vec4 posFixup;\n#define POS_FIXUP gl_Position.y = gl_Position.y * posFixup.y; gl_Position.xy += posFixup.zw * gl_Position.ww; gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n");
            return text.ToString();
        }

        public static void Build(string effectPath, string outputPath)
        {
            // The body is built first because its hash goes into the header that is written before
            // it.
            Effect effect = Parse(effectPath);
            byte[] body = WriteBody(effect);
            byte[] hash = SHA256.HashData(body);

            var mgfx = new MemoryStream();
            using (var writer = new BinaryWriter(mgfx))
            {
                writer.Write(Encoding.ASCII.GetBytes("MGFX"));
                // Version 10, followed by a zero byte.
                writer.Write((byte)10);
                writer.Write((byte)0);
                // MonoGame caches effects by this key, so it must differ between effects.
                writer.Write(BitConverter.ToInt32(hash, 0));
                // The body follows the key, and the "MGFX" tag is repeated after it.
                writer.Write(body);
                writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            }
            byte[] code = mgfx.ToArray();
            // The content is written as reader index 1, which is READER, the only reader listed,
            // followed by the MGFX block's length and its bytes.
            Xnb.Write(outputPath, false, new[] { READER }, 0, writer =>
            {
                Xnb.Write7BitEncodedInt(writer, 1);
                writer.Write(code.Length);
                writer.Write(code);
            });
        }

        private static byte[] WriteBody(Effect effect)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                // One constant buffer for each shader that has uniforms.
                var buffers = effect.Shaders.Where(s => s.Uniforms.Count > 0).ToList();
                writer.Write(buffers.Count);
                foreach (ShaderSource s in buffers)
                {
                    // The buffer name matches the array declared in Header, and its size is
                    // registers times 16 bytes. Example: a float4x4 and a float take 5 registers,
                    // which is 80 bytes.
                    writer.Write(s.IsVertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4");
                    writer.Write((short)(s.Uniforms.Sum(u => u.Registers) * 16));
                    writer.Write(s.Uniforms.Count);
                    int offset = 0;
                    foreach (Param u in s.Uniforms)
                    {
                        // Each uniform is recorded as its index in Params and its byte offset in
                        // the buffer, in the same order in which Header assigned registers.
                        writer.Write(effect.Params.IndexOf(u));
                        writer.Write((ushort)offset);
                        offset += u.Registers * 16;
                    }
                }

                writer.Write(effect.Shaders.Count);
                foreach (ShaderSource s in effect.Shaders)
                {
                    writer.Write(s.IsVertex);
                    // Under ASCII encoding, any non-ASCII character in the GLSL is written as '?'.
                    byte[] glsl = Encoding.ASCII.GetBytes(s.Glsl);
                    writer.Write(glsl.Length);
                    writer.Write(glsl);
                    writer.Write((byte)s.Samplers.Count);
                    foreach (var sampler in s.Samplers)
                    {
                        writer.Write((byte)(sampler.Item3.Type == "texturecube" ? 1 : 0));
                        // The slot is written twice, then a false flag, the GLSL sampler name, and
                        // the bound parameter's index narrowed to a byte.
                        writer.Write((byte)sampler.Item2);
                        writer.Write((byte)sampler.Item2);
                        writer.Write(false);
                        writer.Write(sampler.Item1);
                        writer.Write((byte)effect.Params.IndexOf(sampler.Item3));
                    }
                    // A shader has a buffer only when it has uniforms. The shader writes a count
                    // of 0 or 1, followed by its position in buffers when it has one.
                    int buffer = buffers.IndexOf(s);
                    writer.Write((byte)(buffer < 0 ? 0 : 1));
                    if (buffer >= 0)
                        writer.Write((byte)buffer);
                    writer.Write((byte)s.Attributes.Count);
                    foreach (var attribute in s.Attributes)
                    {
                        writer.Write(attribute.Item1);
                        // The usage and its index are narrowed to bytes and followed by a zero
                        // short.
                        writer.Write((byte)attribute.Item2);
                        writer.Write((byte)attribute.Item3);
                        writer.Write((short)0);
                    }
                }

                // Parameters are written in declaration order, the order that every parameter
                // index above refers to.
                writer.Write(effect.Params.Count);
                foreach (Param p in effect.Params)
                    WriteParameter(writer, p, p.Name, p.Count);

                writer.Write(effect.Techniques.Count);
                foreach (var technique in effect.Techniques)
                {
                    // Each technique and each pass is followed by a zero int. A pass then gives
                    // its vertex and pixel shader indexes, with -1 for none, and three false
                    // flags.
                    writer.Write(technique.Item1);
                    writer.Write(0);
                    writer.Write(technique.Item2.Count);
                    foreach (var pass in technique.Item2)
                    {
                        writer.Write(pass.Item1);
                        writer.Write(0);
                        writer.Write(pass.Item2);
                        writer.Write(pass.Item3);
                        writer.Write(false);
                        writer.Write(false);
                        writer.Write(false);
                    }
                }
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Writes one parameter and calls itself for arrays: an array writes Count element entries,
        /// each of the same type with an empty name and count 0. Only non-array numeric parameters
        /// end with rows times columns zero floats as their default value. Example: a float3 writes
        /// 1 row, 3 columns and 3 floats, and a float4x4 writes 16 floats.
        /// </summary>
        private static void WriteParameter(BinaryWriter writer, Param p, string name, int count)
        {
            // The class and type codes follow the effect reader's numbering. Textures have zero
            // rows and columns.
            byte parameterClass, type, rows = 1, columns = 1;
            switch (p.Type)
            {
                case "bool": parameterClass = 0; type = 1; break;
                case "int": parameterClass = 0; type = 2; break;
                case "float": parameterClass = 0; type = 3; break;
                case "float2": parameterClass = 1; type = 3; columns = 2; break;
                case "float3": parameterClass = 1; type = 3; columns = 3; break;
                case "float4": parameterClass = 1; type = 3; columns = 4; break;
                case "float4x4": parameterClass = 2; type = 3; rows = 4; columns = 4; break;
                case "texture2d": parameterClass = 3; type = 7; rows = 0; columns = 0; break;
                case "texturecube": parameterClass = 3; type = 9; rows = 0; columns = 0; break;
                default: throw new InvalidDataException("unknown parameter type " + p.Type);
            }
            writer.Write(parameterClass);
            writer.Write(type);
            writer.Write(name);
            writer.Write("");
            writer.Write(0);
            writer.Write(rows);
            writer.Write(columns);
            writer.Write(count);
            for (int i = 0; i < count; i++)
                WriteParameter(writer, p, "", 0);
            writer.Write(0);
            // In the switch above, type codes up to 3 cover the bool, int and float-based types,
            // so textures get no default floats.
            if (count == 0 && type <= 3)
            {
                for (int i = 0; i < rows * columns; i++)
                    writer.Write(0f);
            }
        }
    }
}
