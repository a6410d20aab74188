using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MetroidGame
{
    /// <summary>
    /// One room design, read from a Tiled .tmx map of Room.WIDTH x Room.HEIGHT tiles. The map's
    /// properties give the scroll type and the room flags; its tile layers (CSV encoded) give the
    /// tile codes that WorldBuilder.CreateObject turns into objects. The tileset's firstgid must
    /// be 1, so a tile's gid is its code.
    /// </summary>
    public class RoomDefinition
    {
        /// <summary>
        /// Tiled keeps its flip flags in the top three bits of a gid.
        /// </summary>
        private const uint GID_MASK = 0x1FFFFFFF;

        public string Name;
        public CorridorType CorridorType { get; set; }
        public ScrollingType ScrollType;
        public bool IsStartingRoom;
        public bool IsItemRoom;
        public bool IsWinRoom;

        /// <summary>
        /// Each layer is indexed [row, column]; 0 is an empty cell.
        /// </summary>
        public int[,] MainLayer;
        public int[,] CapsLayer;
        public int[,] DoorsLayer;

        /// <summary>
        /// Alternative object placements; one is picked at random for each room built.
        /// </summary>
        public List<int[,]> ObjectLayers = new List<int[,]>();

        /// <summary>
        /// The name is the file name. Map properties: ScrollType (Horizontal or Vertical) and the
        /// bools StartingRoom, ItemRoom and WinRoom. Layers: Main, Caps, Doors, and every layer
        /// whose name starts with Objects is an object layer.
        /// </summary>
        public void Parse(string tmxPath)
        {
            Name = Path.GetFileNameWithoutExtension(tmxPath);
            XElement map = XDocument.Load(tmxPath).Root;

            Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            XElement propertiesNode = map.Element("properties");
            if (propertiesNode != null)
            {
                foreach (XElement property in propertiesNode.Elements("property"))
                    properties[(string)property.Attribute("name")] = (string)property.Attribute("value");
            }
            ScrollType = (ScrollingType)Enum.Parse(typeof(ScrollingType), properties["ScrollType"], true);
            IsStartingRoom = GetFlag(properties, "StartingRoom");
            IsItemRoom = GetFlag(properties, "ItemRoom");
            IsWinRoom = GetFlag(properties, "WinRoom");

            ObjectLayers.Clear();
            foreach (XElement layer in map.Elements("layer"))
            {
                string layerName = (string)layer.Attribute("name");
                int[,] grid = ParseLayer(layer);
                if (layerName == "Main")
                    MainLayer = grid;
                else if (layerName == "Caps")
                    CapsLayer = grid;
                else if (layerName == "Doors")
                    DoorsLayer = grid;
                else if (layerName.StartsWith("Objects"))
                    ObjectLayers.Add(grid);
            }
        }

        private static bool GetFlag(Dictionary<string, string> properties, string name)
        {
            string value;
            return properties.TryGetValue(name, out value) && bool.Parse(value);
        }

        private static int[,] ParseLayer(XElement layer)
        {
            int width = (int)layer.Attribute("width");
            int height = (int)layer.Attribute("height");
            uint[] gids = layer.Element("data").Value
                .Split(new[] { ',', '\n', '\r', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(uint.Parse).ToArray();

            int[,] grid = new int[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    grid[y, x] = (int)(gids[y * width + x] & GID_MASK);
            return grid;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
