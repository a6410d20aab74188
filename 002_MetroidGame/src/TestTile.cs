/*
 * Builds a lit tile from one frame of a sprite sheet, with normal and specular textures taken from
 * the sheet's _NRM and _SPEC companions. Reading and setting the world rectangle go straight to
 * the sprite. DoTilesetPreparation moves the sprite into the tileset-generation draw group and off
 * camera positioning, so TilesetGenerationStage can draw it into its buffers at fixed coordinates.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// Debug tile that shows one named frame of a named sprite sheet (with its _NRM and _SPEC
    /// sheets), lit like the other tiles and without collision.
    /// </summary>
    public class TestTile : Tile, ITilesetPreparable
    {
        private LitSpriteComponent m_Sprite;

        public TestTile(GameObject parent, string sheetName, string textureName)
            : base(parent)
        {
            Name = "TestTile";
            var spriteSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/" + sheetName);
            m_Sprite = new LitSpriteComponent();
            m_Sprite.UseCameraPositioning = true;
            // The sprite covers exactly one tile, starting from the object's own origin.
            m_Sprite.Size = Tile.SIZE;
            m_Sprite.TopLeft = Vector2.Zero;
            m_Sprite.ColorTexture = spriteSheet.Texture;
            m_Sprite.NormalTexture = Content.Load<SpriteSheet>("Content/SpriteSheets/" + sheetName + "_NRM").Texture;
            m_Sprite.SpecularTexture = Content.Load<SpriteSheet>("Content/SpriteSheets/" + sheetName + "_SPEC").Texture;
            // One source rectangle, looked up in the colour sheet only, is used for all three
            // textures, so the companion sheets must share the colour sheet's layout.
            m_Sprite.SourceRectangle = spriteSheet.SourceRectangle(textureName);
            AddComponent(m_Sprite);
        }

        public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            m_Sprite.GetWorldRectangle(out topLeft, out size);
        }

        public override void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            m_Sprite.SetWorldRectangle(topLeft, size);
        }

        public override bool UseCameraPositioning
        {
            // This stays true even after DoTilesetPreparation turns camera positioning off on the
            // sprite itself.
            get { return true; }
        }

        public void DoTilesetPreparation()
        {
            m_Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
            m_Sprite.UseCameraPositioning = false;
        }
    }
}
