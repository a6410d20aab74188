/*
 * Defines a static, lit, collidable tile that holds a list of item drops and releases them once
 * when opened. The constructor loads the color, normal and specular sheets and adds three
 * components: a lit sprite showing frame Crate_0000, a static box entity that blocks others, and a
 * cyan point light. Open switches to frame Crate_0001, hides the light and scatters every queued
 * drop into the parent room. Positioning calls go to the sprite, with the light and collision box
 * kept in step, and DoTilesetPreparation readies the crate for tileset generation.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MetroidGame
{
    public class Crate : Tile, ITilesetPreparable
    {
        /// <summary>
        /// Drops released by Open, then cleared so they are spawned only once.
        /// </summary>
        public List<IItemDrop> Loot = new List<IItemDrop>();
        /// <summary>
        /// Set by Open; while true, further Open calls do nothing.
        /// </summary>
        public bool IsOpen;

        private LitSpriteComponent m_Sprite;
        private Entity2dComponent m_Entity;
        private PointSpriteLightComponent m_Light;
        /// <summary>
        /// Kept so Open can look up the opened frame in the same sheet.
        /// </summary>
        private SpriteSheet m_ColorSheet;

        public Crate(GameObject parent) : base(parent)
        {
            Name = "Crate";

            m_ColorSheet = Content.Load<SpriteSheet>("Content/SpriteSheets/Blocks");
            var normalSheet        = Content.Load<SpriteSheet>("Content/SpriteSheets/Blocks_NRM");
            var specularSheet      = Content.Load<SpriteSheet>("Content/SpriteSheets/Blocks_SPEC");

            m_Sprite                      = new LitSpriteComponent();
            m_Sprite.UseCameraPositioning = true;
            m_Sprite.Size                 = Tile.SIZE;
            m_Sprite.TopLeft              = Vector2.Zero;
            m_Sprite.ColorTexture         = m_ColorSheet.Texture;
            m_Sprite.NormalTexture        = normalSheet.Texture;
            m_Sprite.SpecularTexture      = specularSheet.Texture;
            m_Sprite.SourceRectangle      = m_ColorSheet.SourceRectangle("Crate_0000");
            m_Sprite.GroupId              = 0;
            AddComponent(m_Sprite);

            m_Entity           = new Entity2dComponent();
            m_Entity.IsStatic  = true;
            m_Entity.Shape     = new BoxShape2d(Vector2.Zero, Tile.SIZE);
            m_Entity.DefaultResponse = Collision2dResponse.BlockOther;
            AddComponent(m_Entity);

            m_Light                         = new PointSpriteLightComponent();
            m_Light.UseCameraPositioning    = true;
            // Light covers twice the tile size and is centred on the sprite by SetWorldRectangle.
            m_Light.Size                    = Tile.SIZE * 2f;
            m_Light.Color                   = new Vector4(0.0f, 1.0f, 1.0f, 0.80f);
            AddComponent(m_Light);
        }

        public void Open()
        {
            // The guard makes Open run its effects at most once per crate.
            if (!IsOpen)
            {
                IsOpen = true;
                SoundBank.Play("CrateOpen", 1f, RandomUtilities.Between(-0.2f, 0.2f));
                m_Light.Visible = false;
                m_Sprite.GroupId = 0;
                m_Sprite.SourceRectangle = m_ColorSheet.SourceRectangle("Crate_0001");

                foreach (IItemDrop item in Loot)
                {
                    ParentRoom.Add(item as GameObject);
                    // Each drop starts at the crate's position with a random horizontal speed from
                    // -300 to 300 and a vertical speed from -200 to -100, so every drop gets a
                    // negative vertical velocity; 0.96 damping on both axes then slows it.
                    item.Entity.Position = m_Entity.Position;
                    item.Entity.Velocity = new Vector2(RandomUtilities.Between(-300, 300), RandomUtilities.Between(-200, -100));
                    item.Entity.Damping = new Vector2(0.96f, 0.96f);
                }

                // Emptying the list means a later Open, if the flag were reset, would add no
                // duplicate drops.
                Loot.Clear();
            }
        }

        // I2dPositionable ////////////////////////////////////////////////////////////////////////////////////////////////////
        public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            m_Sprite.GetWorldRectangle(out topLeft, out size);
        }
        public override void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            m_Sprite.SetWorldRectangle(topLeft, size);
            // The light centre is taken from the sprite after its update, e.g. top-left (32,64)
            // plus half the sprite size.
            m_Light.Center          = m_Sprite.TopLeft + m_Sprite.Size / 2f;

            // Without a new top-left the collision box stays where it was; a missing size falls
            // back to one tile.
            if (topLeft == null)
                return;

            if (size == null)
                size = Tile.SIZE;

            m_Entity.Box.SetShapeFromPixelRectangle(topLeft.Value, size.Value);
        }
        public override bool UseCameraPositioning
        {
            get { return true; }
        }


        // ITilesetPreparable /////////////////////////////////////////////////////////////////////////
        public void DoTilesetPreparation()
        {
            // Turns off collision and the light and draws the sprite in screen space in the
            // tileset-generation group.
            m_Entity.IsEnabled          = false;

            m_Sprite.GroupId            = (int)DrawGroup.TilesetGeneration;
            m_Sprite.UseCameraPositioning = false;
            m_Light.Visible             = false;

        }
    }
}
