using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// Debug tool: lays out one object for every tile code on the map editor's tileset grid
    /// (COLUMNS cells wide, code c in cell c - 1, so a tileset with firstgid 1 gives gid = code),
    /// each prepared as a still image in the TilesetGeneration draw group. Generate asks the
    /// TilesetGenerationStage to render them and write the tileset image.
    /// </summary>
    public class TilesetGenerator : GameObject
    {
        public const int COLUMNS = 10;
        public const int ROWS = 40;
        public static readonly Vector2 CELL_SIZE = new Vector2(24f, 24f);
        public const string OUTPUT_PATH = "Content/Maps/Tileset.png";

        public TilesetGenerator(GameObject parent)
            : base("TilesetGenerator", parent)
        {
        }

        public void AssembleTileset()
        {
            Empty();

            DirectionalSpriteLight light = new DirectionalSpriteLight(this);
            light.C.GroupId = (int)DrawGroup.TilesetGeneration;
            light.C.Ambient = new Vector4(1, 1, 1, 0.4f);
            light.C.Direction = Vector3.Normalize(new Vector3(-1, 1, 1));

            for (int code = 1; code <= COLUMNS * ROWS; code++)
            {
                I2dPositionable tileObject = WorldBuilder.CreateObject(code, this);
                if (tileObject == null)
                    continue;

                int cell = code - 1;
                tileObject.SetWorldRectangle(new Vector2(cell % COLUMNS, cell / COLUMNS) * CELL_SIZE, CELL_SIZE);
                ITilesetPreparable preparable = tileObject as ITilesetPreparable;
                if (preparable != null)
                    preparable.DoTilesetPreparation();
            }
        }

        public void Generate()
        {
            TilesetGenerationStage.IsOutputRequested = true;
        }
    }
}
