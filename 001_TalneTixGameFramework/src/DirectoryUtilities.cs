/*
 * Recursively copies a directory tree, creating the destination folder if it is missing, then
 * copying this level's files, then each subfolder into a subfolder of the same name.
 */
using System.IO;

namespace TalneTix.GameFramework
{
    public static class DirectoryUtilities
    {
        public static void Copy(string sourcePath, string destPath)
        {
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }

            foreach (string file in Directory.GetFiles(sourcePath))
            {
                string dest = Path.Combine(destPath, Path.GetFileName(file));
                // File.Copy without overwrite throws IOException when the target file already
                // exists, so copying onto a tree that already holds a file of the same name stops
                // with that exception.
                File.Copy(file, dest);
            }

            foreach (string folder in Directory.GetDirectories(sourcePath))
            {
                string dest = Path.Combine(destPath, Path.GetFileName(folder));
                Copy(folder, dest);
            }
        }
    }
}
