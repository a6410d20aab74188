/*
 * Writes a Model XNB for one of three fixed shapes named in a .model file. Build reads the shape
 * name and asks Boxes for a mesh made of axis-aligned boxes. It then writes, in the model reader's
 * field order, one identity root bone, one mesh with one part, and two shared resources: the
 * vertex buffer and the index buffer. For the skinned bar it also lists the animation readers and
 * writes WriteAnimationData as the model's tag. That tag refers to readers by the index constants,
 * so AnimationReaders and those constants must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace XnbBuilder
{
    /// <summary>
    /// Writes a plain-shape Model: one bone, one mesh, one part, no effect. A .model description
    /// holds one line naming the shape:
    ///   cube        a unit cube centred on the origin (Position0, Normal0, TextureCoordinate0,
    ///               Tangent0)
    ///   skinnedbar  a 0.4 x 2 x 0.4 bar standing on the origin in two segments, each bound to one
    ///               bone of a two-bone skeleton (BlendIndices0, BlendWeight0 added), whose Tag is
    ///               the framework's ModelAnimationData with a two-second "Wave" clip
    ///   line        a thin unit-long box along Y centred on the origin, the segment LineSegment
    ///               scales, turns and places
    /// </summary>
    public static class ModelWriter
    {
        private const string MONOGAME = ", MonoGame.Framework";
        private const string FRAMEWORK = ", TalneTixGameFramework";

        private class Mesh
        {
            /// <summary>
            /// The vertex bytes, Stride bytes per vertex, laid out as Elements describes.
            /// </summary>
            public MemoryStream Vertices = new MemoryStream();
            public List<short> Indices = new List<short>();
            public int VertexCount;
            public int Stride;
            // Offset, VertexElementFormat, VertexElementUsage, usage index.
            public List<int[]> Elements = new List<int[]>();
            public int PrimitiveCount;
            /// <summary>
            /// The radius of the bounding sphere centred on the origin.
            /// </summary>
            public float Radius;
        }

        public static void Build(string modelPath, string outputPath)
        {
            string shape = "";
            // All lines are joined after their comments and whitespace are stripped, so the file
            // must hold only the shape name. Example: "cube" on one line and "line" on another
            // gives "cubeline", an unknown shape.
            foreach (string line in File.ReadAllLines(modelPath))
                shape += line.Split('#')[0].Trim();

            Mesh mesh;
            bool skinned = shape == "skinnedbar";
            if (shape == "cube")
                mesh = Boxes(false, Tuple.Create(new float[] { 0, 0, 0 }, new float[] { 1, 1, 1 }, 0));
            else if (skinned)
                mesh = Boxes(true, Tuple.Create(new[] { 0f, 0.5f, 0f }, new[] { 0.4f, 1f, 0.4f }, 0),
                                   Tuple.Create(new[] { 0f, 1.5f, 0f }, new[] { 0.4f, 1f, 0.4f }, 1));
            else if (shape == "line")
                mesh = Boxes(false, Tuple.Create(new float[] { 0, 0, 0 }, new[] { 0.02f, 1f, 0.02f }, 0));
            else
                throw new InvalidDataException(modelPath + ": unknown shape " + shape);

            // The order here gives the 1-based reader indexes used below: 1 for the model, 3 for
            // the vertex buffer and 4 for the index buffer. The animation readers continue from 5.
            var readers = new List<string>
            {
                "Microsoft.Xna.Framework.Content.ModelReader" + MONOGAME,
                "Microsoft.Xna.Framework.Content.VertexDeclarationReader" + MONOGAME,
                "Microsoft.Xna.Framework.Content.VertexBufferReader" + MONOGAME,
                "Microsoft.Xna.Framework.Content.IndexBufferReader" + MONOGAME,
            };
            if (skinned)
                readers.AddRange(AnimationReaders);

            // The 2 matches the two shared resources written after the model.
            Xnb.Write(outputPath, false, readers, 2, writer =>
            {
                Xnb.Write7BitEncodedInt(writer, 1);
                // Bones: one root bone with no name and an identity transform.
                writer.Write(1u);
                Xnb.Write7BitEncodedInt(writer, 0);
                // The condition i % 5 == 0 selects 0, 5, 10 and 15, the diagonal of a row-major
                // 4x4, which gives the identity matrix.
                for (int i = 0; i < 16; i++)
                    writer.Write(i % 5 == 0 ? 1f : 0f);
                writer.Write((byte)0);
                writer.Write(0u);
                // Meshes: one mesh on bone 0 with its bounding sphere, one part.
                writer.Write(1);
                Xnb.Write7BitEncodedInt(writer, 0);
                writer.Write((byte)1);
                // The bounding sphere is centred on the origin with the mesh's radius.
                writer.Write(0f); writer.Write(0f); writer.Write(0f); writer.Write(mesh.Radius);
                Xnb.Write7BitEncodedInt(writer, 0);
                // One part, covering VertexCount vertices from offset 0 and PrimitiveCount
                // triangles from index 0.
                writer.Write(1);
                writer.Write(0);
                writer.Write(mesh.VertexCount);
                writer.Write(0);
                writer.Write(mesh.PrimitiveCount);
                // The part's tag is null, followed by references to shared resource 1 (the vertex
                // buffer) and 2 (the index buffer), and 0 for no effect.
                Xnb.Write7BitEncodedInt(writer, 0);
                Xnb.Write7BitEncodedInt(writer, 1);
                Xnb.Write7BitEncodedInt(writer, 2);
                Xnb.Write7BitEncodedInt(writer, 0);
                // Root bone, then the tag.
                writer.Write((byte)1);
                if (skinned)
                    WriteAnimationData(writer);
                else
                    Xnb.Write7BitEncodedInt(writer, 0);

                // Shared resource 1: the vertex buffer (declaration, count, data).
                Xnb.Write7BitEncodedInt(writer, 3);
                // The vertex declaration is written inline: the stride, then each element's four
                // ints in the order Elements lists them.
                writer.Write(mesh.Stride);
                writer.Write(mesh.Elements.Count);
                foreach (int[] element in mesh.Elements)
                    foreach (int value in element)
                        writer.Write(value);
                writer.Write((uint)mesh.VertexCount);
                writer.Write(mesh.Vertices.ToArray());

                // Shared resource 2: the 16-bit index buffer.
                Xnb.Write7BitEncodedInt(writer, 4);
                writer.Write(true);
                // The byte length is two per 16-bit index.
                writer.Write(mesh.Indices.Count * 2);
                foreach (short index in mesh.Indices)
                    writer.Write(index);
            });
        }

        /// <summary>
        /// Boxes given by centre, size and bone; six faces of four corners each.
        /// </summary>
        private static Mesh Boxes(bool skinned, params Tuple<float[], float[], int>[] boxes)
        {
            // A plain vertex is 44 bytes: three Vector3s and a Vector2 (12 + 12 + 8 + 12). A
            // skinned vertex adds a Byte4 and a Vector4 (4 + 16), for 64 bytes.
            var mesh = new Mesh { Stride = skinned ? 64 : 44 };
            mesh.Elements.Add(new[] { 0, 2, 0, 0 });     // Vector3 Position0
            mesh.Elements.Add(new[] { 12, 2, 3, 0 });    // Vector3 Normal0
            mesh.Elements.Add(new[] { 24, 1, 2, 0 });    // Vector2 TextureCoordinate0
            mesh.Elements.Add(new[] { 32, 2, 5, 0 });    // Vector3 Tangent0
            if (skinned)
            {
                mesh.Elements.Add(new[] { 44, 5, 6, 0 }); // Byte4 BlendIndices0
                mesh.Elements.Add(new[] { 48, 3, 7, 0 }); // Vector4 BlendWeight0
            }
            var writer = new BinaryWriter(mesh.Vertices);
            // Each triple names a face's normal axis, then its u axis, then its v axis. Cycling
            // through X, Y and Z produces all three pairs of faces.
            int[][] axes = { new[] { 0, 1, 2 }, new[] { 1, 2, 0 }, new[] { 2, 0, 1 } };
            foreach (var box in boxes)
            {
                foreach (int[] axis in axes)
                {
                    // The sign picks the positive or negative face and also reverses the u
                    // direction. That keeps each face's winding the same relative to its outward
                    // normal.
                    foreach (int sign in new[] { 1, -1 })
                    {
                        for (int corner = 0; corner < 4; corner++)
                        {
                            // Corners 0 to 3 go around the face at (u, v) = (0,0), (1,0), (1,1),
                            // (0,1).
                            float u = (corner == 1 || corner == 2) ? 1 : 0, v = corner >= 2 ? 1 : 0;
                            var unit = new float[3];
                            var normal = new float[3];
                            var tangent = new float[3];
                            unit[axis[0]] = 0.5f * sign;
                            // Example: corner 2 sits at unit (0.5, 0.5, 0.5) on the +X face and at
                            // (-0.5, -0.5, 0.5) on the -X face.
                            unit[axis[1]] = (u - 0.5f) * sign;
                            unit[axis[2]] = v - 0.5f;
                            normal[axis[0]] = sign;
                            tangent[axis[1]] = sign;
                            for (int i = 0; i < 3; i++)
                                writer.Write(box.Item1[i] + unit[i] * box.Item2[i]);
                            foreach (float f in normal) writer.Write(f);
                            writer.Write(u);
                            writer.Write(v);
                            foreach (float f in tangent) writer.Write(f);
                            if (skinned)
                            {
                                // Every vertex is bound wholly to its box's bone: the bone index
                                // goes in the first byte and weight 1 goes in the first slot.
                                writer.Write(new[] { (byte)box.Item3, (byte)0, (byte)0, (byte)0 });
                                writer.Write(1f); writer.Write(0f); writer.Write(0f); writer.Write(0f);
                            }
                        }
                        // Each face gets two triangles, 0-1-2 and 0-2-3, offset by the number of
                        // vertices already written.
                        foreach (int i in new[] { 0, 1, 2, 0, 2, 3 })
                            mesh.Indices.Add((short)(mesh.VertexCount + i));
                        mesh.VertexCount += 4;
                    }
                }
            }
            // Six faces of two triangles each give 12 triangles per box, so 24 for the skinned
            // bar.
            mesh.PrimitiveCount = mesh.Indices.Count / 3;
            // The unit cube's corners lie sqrt(0.75), about 0.866, from its centre. The line box
            // uses the same radius, and the bar uses 2.
            mesh.Radius = skinned ? 2f : (float)Math.Sqrt(0.75);
            return mesh;
        }

        // Reader indexes (1-based) after the four model readers.
        private const int ANIMATION_DATA = 5, DICTIONARY = 6, STRING = 7, CLIP = 8, TIMESPAN = 9,
            KEYFRAME_LIST = 10, KEYFRAME = 11, INT32 = 12, MATRIX = 13, MATRIX_LIST = 14, INT_LIST = 15;

        /// <summary>
        /// The order must match the index constants above: the first entry is reader 5 and the last
        /// is reader 15.
        /// </summary>
        private static readonly string[] AnimationReaders =
        {
            "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[TalneTix.GameFramework.ModelAnimationData" + FRAMEWORK + "]]" + MONOGAME,
            "Microsoft.Xna.Framework.Content.DictionaryReader`2[[System.String, System.Private.CoreLib],[TalneTix.GameFramework.ModelAnimationClip" + FRAMEWORK + "]]" + MONOGAME,
            "Microsoft.Xna.Framework.Content.StringReader" + MONOGAME,
            "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[TalneTix.GameFramework.ModelAnimationClip" + FRAMEWORK + "]]" + MONOGAME,
            "Microsoft.Xna.Framework.Content.TimeSpanReader" + MONOGAME,
            "Microsoft.Xna.Framework.Content.ListReader`1[[TalneTix.GameFramework.ModelKeyframe" + FRAMEWORK + "]]" + MONOGAME,
            "Microsoft.Xna.Framework.Content.ReflectiveReader`1[[TalneTix.GameFramework.ModelKeyframe" + FRAMEWORK + "]]" + MONOGAME,
            "Microsoft.Xna.Framework.Content.Int32Reader" + MONOGAME,
            "Microsoft.Xna.Framework.Content.MatrixReader" + MONOGAME,
            "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Matrix" + MONOGAME + "]]" + MONOGAME,
            "Microsoft.Xna.Framework.Content.ListReader`1[[System.Int32, System.Private.CoreLib]]" + MONOGAME,
        };

        /// <summary>
        /// The skinned bar's ModelAnimationData, field by field as MonoGame's reflective reader
        /// reads it: bone 1 sits one unit above bone 0, and the "Wave" clip sways it about Z.
        /// </summary>
        private static void WriteAnimationData(BinaryWriter writer)
        {
            // Each matrix is 16 row-major floats. Bone 1's local transform lifts it one unit along
            // Y.
            float[] identity = Translation(0, 0, 0);
            float[] above = Translation(0, 1, 0);

            Xnb.Write7BitEncodedInt(writer, ANIMATION_DATA);
            // Animations: one clip.
            Xnb.Write7BitEncodedInt(writer, DICTIONARY);
            // A single dictionary entry: the key "Wave" is read by the string reader and the value
            // by the clip reader.
            writer.Write(1);
            Xnb.Write7BitEncodedInt(writer, STRING);
            writer.Write("Wave");
            Xnb.Write7BitEncodedInt(writer, CLIP);
            // The clip's duration, written in ticks: two seconds.
            writer.Write(TimeSpan.FromSeconds(2).Ticks);
            Xnb.Write7BitEncodedInt(writer, KEYFRAME_LIST);
            // Nine keyframes, 0.25 s apart from 0 to 2 inclusive. The angle 0.6 sin(πt) is 0 at 0
            // s, 0.6 rad at 0.5 s, 0 at 1 s, -0.6 at 1.5 s and 0 at 2 s.
            const int steps = 8;
            writer.Write(steps + 1);
            for (int step = 0; step <= steps; step++)
            {
                float seconds = 2f * step / steps;
                double angle = 0.6 * Math.Sin(seconds * Math.PI);
                Xnb.Write7BitEncodedInt(writer, KEYFRAME);
                // Each keyframe drives bone 1 at its time: the bone turns about its own origin and
                // is then lifted one unit.
                writer.Write(1);
                writer.Write(TimeSpan.FromSeconds(seconds).Ticks);
                WriteMatrix(writer, Multiply(RotationZ(angle), above));
            }
            // BindPose, BindPoseAbsolute, InverseBindPose, SkeletonHierarchy.
            WriteMatrices(writer, identity, above);
            WriteMatrices(writer, identity, above);
            WriteMatrices(writer, identity, Translation(0, -1, 0));
            // The skeleton hierarchy: bone 0 has parent -1, making it the root, and bone 1 has
            // parent 0.
            Xnb.Write7BitEncodedInt(writer, INT_LIST);
            writer.Write(2);
            writer.Write(-1);
            writer.Write(0);
        }

        private static void WriteMatrices(BinaryWriter writer, params float[][] matrices)
        {
            Xnb.Write7BitEncodedInt(writer, MATRIX_LIST);
            writer.Write(matrices.Length);
            foreach (float[] matrix in matrices)
                WriteMatrix(writer, matrix);
        }

        private static void WriteMatrix(BinaryWriter writer, float[] matrix)
        {
            foreach (float value in matrix)
                writer.Write(value);
        }

        // Row-major XNA matrices (M11 M12 M13 M14 M21 ...), row vectors on the left.
        private static float[] Translation(float x, float y, float z)
        {
            // The translation sits in the fourth row (M41 to M43) because points are row vectors
            // multiplied on the left.
            return new[] { 1f, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1 };
        }

        private static float[] RotationZ(double angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            // With row vectors, the X axis (1, 0, 0) maps to (c, s, 0), which is a
            // counter-clockwise turn about Z for a positive angle.
            return new[] { c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        private static float[] Multiply(float[] a, float[] b)
        {
            var result = new float[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    for (int k = 0; k < 4; k++)
                        result[row * 4 + column] += a[row * 4 + k] * b[k * 4 + column];
            return result;
        }
    }
}
