/*
 * Holds a named set of corridor types loaded for a theme folder. Optional name-value metadata can
 * switch on a random tint, which is applied only when Initialize is called.
 */
using System;
using System.Collections.Generic;
using TalneTix.GameFramework;
using System.Collections.Specialized;
using System.IO;
using Microsoft.Xna.Framework;

namespace MetroidGame
{
    public class Theme
    {
        public string Name;
        public Biome Biome;
        public List<CorridorType> CorridorTypes = new List<CorridorType>();

        private StringDictionary m_Metadata = new StringDictionary();
        public Vector4? Tint = null;

        public Theme()
        {
        }

        public Theme(string themePath)
        {
            // Name is the last path segment without its extension. Metadata.inf is looked up
            // inside themePath, and a missing file leaves the metadata empty.
            Name = Path.GetFileNameWithoutExtension(themePath);

            string metadataFilePath = Path.Combine(themePath, "Metadata.inf");

            if (File.Exists(metadataFilePath))
            {
                ParsingUtilities.ParseNameValuePairs(File.ReadAllText(metadataFilePath), ref m_Metadata);
            }
        }

        public void Add(CorridorType corridorType)
        {
            CorridorTypes.Add(corridorType);
            // Sets the back link so each corridor type knows its theme.
            corridorType.Theme = this;
        }

        public void Initialize()
        {
            // bool.Parse accepts "true" or "false" in any case and throws FormatException on other
            // text. Without the key, Tint stays null.
            if (m_Metadata.ContainsKey("RandomizeTint") &&
                bool.Parse(m_Metadata["RandomizeTint"]))
            {
                Tint = Tile.GetRandomTint();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
