using System;
using System.IO;

namespace XnbBuilder
{
    /// <summary>
    /// Writes a plain-shape Model: one bone, one mesh, one part, no effect. A .model description
    /// holds one line naming the shape; "cube" is a unit cube centred on the origin whose
    /// vertices carry Position0, Normal0, TextureCoordinate0 and Tangent0.
    /// </summary>
    public static class ModelWriter
    {
        private static readonly string[] READERS =
        {
            "Microsoft.Xna.Framework.Content.ModelReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.VertexDeclarationReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.VertexBufferReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.IndexBufferReader, MonoGame.Framework",
        };

        public static void Build(string modelPath, string outputPath)
        {
            string shape = "";
            foreach (string line in File.ReadAllLines(modelPath))
                shape += line.Split('#')[0].Trim();
            if (shape != "cube")
                throw new InvalidDataException(modelPath + ": unknown shape " + shape);

            // Six faces, four corners each: position, normal, texture coordinate.
            var vertices = new MemoryStream();
            var vertexWriter = new BinaryWriter(vertices);
            var indices = new MemoryStream();
            var indexWriter = new BinaryWriter(indices);
            int[][] axes = { new[] { 0, 1, 2 }, new[] { 1, 2, 0 }, new[] { 2, 0, 1 } };
            int vertexCount = 0;
            foreach (int[] axis in axes)
            {
                foreach (int sign in new[] { 1, -1 })
                {
                    for (int corner = 0; corner < 4; corner++)
                    {
                        float u = (corner == 1 || corner == 2) ? 1 : 0, v = corner >= 2 ? 1 : 0;
                        var position = new float[3];
                        var normal = new float[3];
                        var tangent = new float[3];
                        position[axis[0]] = 0.5f * sign;
                        position[axis[1]] = (u - 0.5f) * sign;
                        position[axis[2]] = v - 0.5f;
                        normal[axis[0]] = sign;
                        tangent[axis[1]] = sign;
                        foreach (float f in position) vertexWriter.Write(f);
                        foreach (float f in normal) vertexWriter.Write(f);
                        vertexWriter.Write(u);
                        vertexWriter.Write(v);
                        foreach (float f in tangent) vertexWriter.Write(f);
                    }
                    foreach (int i in new[] { 0, 1, 2, 0, 2, 3 })
                        indexWriter.Write((short)(vertexCount + i));
                    vertexCount += 4;
                }
            }

            Xnb.Write(outputPath, false, READERS, 2, writer =>
            {
                Xnb.Write7BitEncodedInt(writer, 1);
                // Bones: one root bone with no name and an identity transform.
                writer.Write(1u);
                Xnb.Write7BitEncodedInt(writer, 0);
                for (int i = 0; i < 16; i++)
                    writer.Write(i % 5 == 0 ? 1f : 0f);
                writer.Write((byte)0);
                writer.Write(0u);
                // Meshes: one mesh on bone 0, bounding sphere around the cube, one part.
                writer.Write(1);
                Xnb.Write7BitEncodedInt(writer, 0);
                writer.Write((byte)1);
                writer.Write(0f); writer.Write(0f); writer.Write(0f); writer.Write((float)Math.Sqrt(0.75));
                Xnb.Write7BitEncodedInt(writer, 0);
                writer.Write(1);
                writer.Write(0);
                writer.Write(vertexCount);
                writer.Write(0);
                writer.Write(vertexCount / 2);
                Xnb.Write7BitEncodedInt(writer, 0);
                Xnb.Write7BitEncodedInt(writer, 1);
                Xnb.Write7BitEncodedInt(writer, 2);
                Xnb.Write7BitEncodedInt(writer, 0);
                // Root bone, no tag.
                writer.Write((byte)1);
                Xnb.Write7BitEncodedInt(writer, 0);

                // Shared resource 1: the vertex buffer (declaration, count, data).
                Xnb.Write7BitEncodedInt(writer, 3);
                writer.Write(44);
                writer.Write(4);
                writer.Write(0); writer.Write(2); writer.Write(0); writer.Write(0);   // Vector3 Position0
                writer.Write(12); writer.Write(2); writer.Write(3); writer.Write(0);  // Vector3 Normal0
                writer.Write(24); writer.Write(1); writer.Write(2); writer.Write(0);  // Vector2 TextureCoordinate0
                writer.Write(32); writer.Write(2); writer.Write(5); writer.Write(0);  // Vector3 Tangent0
                writer.Write((uint)vertexCount);
                writer.Write(vertices.ToArray());

                // Shared resource 2: the 16-bit index buffer.
                Xnb.Write7BitEncodedInt(writer, 4);
                writer.Write(true);
                writer.Write((int)indices.Length);
                writer.Write(indices.ToArray());
            });
        }
    }
}
