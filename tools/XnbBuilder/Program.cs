using System;
using System.IO;

namespace XnbBuilder
{
    /// <summary>
    /// XnbBuilder SOURCE_ROOT OUTPUT_ROOT FILE...: builds each .sheet, .effect, .model and
    /// .texturecube file
    /// into OUTPUT_ROOT at its path relative to SOURCE_ROOT, with the extension .xnb. A file is
    /// rebuilt only when it, or a GLSL file an effect uses, is newer than its output.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string sourceRoot = Path.GetFullPath(args[0]);
            string outputRoot = Path.GetFullPath(args[1]);
            for (int i = 2; i < args.Length; i++)
            {
                string source = Path.GetFullPath(args[i]);
                string relative = Path.GetRelativePath(sourceRoot, source);
                string output = Path.Combine(outputRoot, Path.ChangeExtension(relative, ".xnb"));
                if (File.Exists(output) && File.GetLastWriteTimeUtc(output) > LastChange(source))
                    continue;

                switch (Path.GetExtension(source))
                {
                    case ".sheet": SheetWriter.Build(source, output); break;
                    case ".effect": EffectWriter.Build(source, output); break;
                    case ".model": ModelWriter.Build(source, output); break;
                    case ".texturecube": CubeTextureWriter.Build(source, output); break;
                    default:
                        Console.Error.WriteLine(source + ": error: no writer for this kind of file");
                        return 1;
                }
                Console.WriteLine(relative + " -> " + output);
            }
            return 0;
        }

        private static DateTime LastChange(string source)
        {
            DateTime last = File.GetLastWriteTimeUtc(source);
            if (Path.GetExtension(source) == ".effect")
            {
                foreach (var shader in EffectWriter.Parse(source).Shaders)
                {
                    DateTime glsl = File.GetLastWriteTimeUtc(Path.Combine(Path.GetDirectoryName(source), shader.File));
                    last = glsl > last ? glsl : last;
                }
            }
            return last;
        }
    }
}
