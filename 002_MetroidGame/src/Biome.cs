using System.Collections.Generic;

namespace MetroidGame
{
    /// <summary>
    /// A named group of themes: the top folder level of the map tree.
    /// </summary>
    public class Biome
    {
        public string Name;
        public List<Theme> Themes = new List<Theme>();

        public void Add(Theme theme)
        {
            Themes.Add(theme);
            theme.Biome = this;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
