/*
 * Static store of map content loaded from a folder tree under Content/Maps. Biome folders hold
 * theme folders, which hold corridor-type folders, which hold .tmx room files. LoadOrReload clears
 * all four lists and walks the tree in sorted order. It links each object to its parent and also
 * appends it to a flat list for its level. Theme per-world setup is a separate call over whatever
 * themes the last load produced.
 */
namespace MetroidGame
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TalneTix.GameFramework;
    public static class MapDatabase
    {
        public static List<Biome> Biomes = new List<Biome>();
        public static List<Theme> Themes = new List<Theme>();
        public static List<CorridorType> CorridorTypes = new List<CorridorType>();
        public static List<RoomDefinition> RoomDefinitions = new List<RoomDefinition>();


        public static void CopyLastestDefinitions()
        {
            // Deletes the runtime maps folder recursively, then copies the folder three
            // directories up in its place. Directory.Delete throws if the folder is missing.
            Directory.Delete("Content/Maps", true);
            DirectoryUtilities.Copy(
                "../../../Content/Maps",
                "Content/Maps");
        }

        /// <summary>
        /// Only meaningful after LoadOrReload; with no themes loaded it does nothing.
        /// </summary>
        public static void InitializePerWorldValues()
        {
            foreach (Theme t in Themes)
            {
                t.Initialize();
            }
        }
        
        public static void LoadOrReload()
        {
            // Clearing first makes each call replace the previous content rather than append to
            // it.
            Biomes.Clear();
            Themes.Clear();
            CorridorTypes.Clear();
            RoomDefinitions.Clear();
            string[] biomeDirectories = SortedPaths(Directory.GetDirectories("Content/Maps/"));
            foreach (string biomeDirectory in biomeDirectories)
            {
                // GetFileNameWithoutExtension also drops anything after a final dot, so a folder
                // "Caves.old" becomes the biome "Caves".
                var biome = new Biome { Name = Path.GetFileNameWithoutExtension(biomeDirectory) };
                Biomes.Add(biome);
                string[] themeDirectories = SortedPaths(Directory.GetDirectories(biomeDirectory));
                foreach (string themeDirectory in themeDirectories)
                {
                    var theme = new Theme(themeDirectory);
                    biome.Add(theme);
                    Themes.Add(theme);
                    string[] corridorTypeDirectories = SortedPaths(Directory.GetDirectories(themeDirectory));
                    foreach (string corridorTypeDirectory in corridorTypeDirectories)
                    {
                        var corridorType = new CorridorType(corridorTypeDirectory);
                        theme.Add(corridorType);
                        CorridorTypes.Add(corridorType);

                        // Only .tmx files directly inside the corridor-type folder are read, since
                        // GetFiles with a pattern does not recurse by default.
                        string[] roomDefinitions = SortedPaths(Directory.GetFiles(corridorTypeDirectory, "*.tmx"));
                        foreach (string roomDefinition in roomDefinitions)
                        {
                            var roomDef = new RoomDefinition();
                            roomDef.Parse(roomDefinition);
                            corridorType.Add(roomDef);
                            RoomDefinitions.Add(roomDef);
                        }
                    }
                }
            }
        }
    
        /// <summary>
        /// The file system lists folders and files in no set order; sorting them keeps a seeded
        /// world the same on every machine.
        /// </summary>
        private static string[] SortedPaths(string[] paths)
        {
            // Ordinal comparison sorts by character code regardless of culture, so "B" comes
            // before "a" and "Room10" before "Room2".
            return paths.OrderBy(path => path, StringComparer.Ordinal).ToArray();
        }
    }
}
