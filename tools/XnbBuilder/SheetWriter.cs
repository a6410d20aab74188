using System;
using System.Collections.Generic;
using System.IO;

namespace XnbBuilder
{
    /// <summary>
    /// A sprite sheet description (.sheet), one statement a line, '#' starts a comment:
    ///   texture NAME            the texture asset, relative to the sheet's folder
    ///   variant SUFFIX NAME     also write sheet+SUFFIX with the same frames over texture NAME
    ///   frame NAME X Y W H      the next frame, in sheet order
    ///   grid PREFIX COUNT COLUMNS W H   COUNT frames PREFIX_0000, PREFIX_0001, ... laid out in
    ///                           rows of COLUMNS cells of W x H after the frames so far
    /// It is read by TalneTix.GameFramework.SpriteSheetReader.
    /// </summary>
    public static class SheetWriter
    {
        public const string READER = "TalneTix.GameFramework.SpriteSheetReader, TalneTixGameFramework";

        public static void Build(string sheetPath, string outputPath)
        {
            string texture = null;
            var variants = new List<KeyValuePair<string, string>>();
            var frames = new List<KeyValuePair<string, int[]>>();
            int gridTop = 0;

            foreach (string rawLine in File.ReadAllLines(sheetPath))
            {
                string[] words = rawLine.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                switch (words[0])
                {
                    case "texture":
                        texture = words[1];
                        break;
                    case "variant":
                        variants.Add(new KeyValuePair<string, string>(words[1], words[2]));
                        break;
                    case "frame":
                        int[] rect = { int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4]), int.Parse(words[5]) };
                        frames.Add(new KeyValuePair<string, int[]>(words[1], rect));
                        gridTop = Math.Max(gridTop, rect[1] + rect[3]);
                        break;
                    case "grid":
                        int count = int.Parse(words[2]), columns = int.Parse(words[3]);
                        int w = int.Parse(words[4]), h = int.Parse(words[5]);
                        for (int i = 0; i < count; i++)
                            frames.Add(new KeyValuePair<string, int[]>(string.Format("{0}_{1:0000}", words[1], i),
                                new[] { (i % columns) * w, gridTop + (i / columns) * h, w, h }));
                        gridTop += (count + columns - 1) / columns * h;
                        break;
                    default:
                        throw new InvalidDataException(sheetPath + ": unknown statement " + words[0]);
                }
            }

            WriteSheet(outputPath, texture, frames);
            foreach (var variant in variants)
            {
                string variantPath = Path.Combine(Path.GetDirectoryName(outputPath),
                    Path.GetFileNameWithoutExtension(outputPath) + variant.Key + ".xnb");
                WriteSheet(variantPath, variant.Value, frames);
            }
        }

        public static void WriteSheet(string outputPath, string texture, IList<KeyValuePair<string, int[]>> frames)
        {
            Xnb.Write(outputPath, false, new[] { READER }, 0, writer =>
            {
                Xnb.Write7BitEncodedInt(writer, 1);
                writer.Write(texture ?? "");
                writer.Write(frames.Count);
                foreach (var frame in frames)
                {
                    writer.Write(frame.Key);
                    foreach (int value in frame.Value)
                        writer.Write(value);
                }
            });
        }
    }
}
