/*
 * Turns a text cube description into an XNB TextureCube whose faces are each one solid colour.
 * Parsing collects a face size and a colour for each named face; writing then walks the fixed face
 * list in order, so a face that has no line makes the dictionary lookup throw.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace XnbBuilder
{
    /// <summary>
    /// Writes a plain-colour TextureCube: a .texturecube description holds "size N" and one
    /// "face NAME R G B" line for each of PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ and
    /// NegativeZ (bytes, 0-255).
    /// </summary>
    public static class CubeTextureWriter
    {
        /// <summary>
        /// This order is the order the faces are written in.
        /// </summary>
        private static readonly string[] FACES = { "PositiveX", "NegativeX", "PositiveY", "NegativeY", "PositiveZ", "NegativeZ" };

        public static void Build(string cubePath, string outputPath)
        {
            // Stays 1 when no size line appears; a later size line replaces an earlier one.
            int size = 1;
            var colours = new Dictionary<string, byte[]>();
            foreach (string rawLine in File.ReadAllLines(cubePath))
            {
                // Text after '#' is dropped and the rest split on whitespace, so "face PositiveX
                // 255 0 0 # red" gives five words.
                string[] w = rawLine.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0)
                    continue;
                if (w[0] == "size")
                    size = int.Parse(w[1]);
                else if (w[0] == "face")
                    colours[w[1]] = new[] { byte.Parse(w[2]), byte.Parse(w[3]), byte.Parse(w[4]), (byte)255 };
                else
                    throw new InvalidDataException(cubePath + ": unknown statement " + w[0]);
            }

            Xnb.Write(outputPath, false, new[] { "Microsoft.Xna.Framework.Content.TextureCubeReader, MonoGame.Framework" }, 0, writer =>
            {
                Xnb.Write7BitEncodedInt(writer, 1);
                writer.Write(0);     // SurfaceFormat.Color
                writer.Write(size);
                writer.Write(1);     // one mip level
                foreach (string face in FACES)
                {
                    // Each face is size*size pixels of four bytes each; for size 2 that is 16
                    // bytes, then the face colour is written four times.
                    writer.Write(size * size * 4);
                    for (int i = 0; i < size * size; i++)
                        writer.Write(colours[face]);
                }
            });
        }
    }
}
