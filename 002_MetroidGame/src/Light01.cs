/*
 * A light-source tile built from a normal-mapped block sprite, a point light nine tiles wide and a
 * two-tile glow sprite. The light and glow are centred on the block sprite. On each update a timer
 * re-rolls the light's intensity, copied into the glow's alpha, about 30 times a second. For
 * tileset generation, DoTilesetPreparation bakes the glow's tint into the block sprite. It then
 * strips the light, the glow and the update, leaving a static sprite.
 */
namespace MetroidGame
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TalneTix.GameFramework;

    public class Light01 : Tile, ITilesetPreparable
    {
        private LitSpriteComponent m_Sprite;
        private PointSpriteLightComponent m_Light;
        private Sprite m_GlowSprite;
        private float m_FlickerTimer;

        public Vector4 Color
        {
            get { return m_Light.Color; }
            set
            {
                // Light colour and glow tint are kept equal, and both change only through this
                // setter or the flicker.
                m_Light.Color = value;
                m_GlowSprite.C.Tint = value;
            }
        }

        public Light01(GameObject parent)
            : base(parent)
        {
            AddComponent(new UpdateableComponent(OnUpdate));
            var spriteSheet = Content.Load<SpriteSheet>(@"Content/SpriteSheets/Blocks");
            var spriteSheetNrm = Content.Load<SpriteSheet>(@"Content/SpriteSheets/Blocks_NRM");
            var spriteSheetSpec = Content.Load<SpriteSheet>(@"Content/SpriteSheets/Blocks_SPEC");
            m_Sprite = new LitSpriteComponent();
            m_Sprite.UseCameraPositioning = true;
            m_Sprite.GroupId = 0;
            m_Sprite.ColorTexture = spriteSheet.Texture;
            m_Sprite.NormalTexture = spriteSheetNrm.Texture;
            m_Sprite.SpecularTexture = spriteSheetSpec.Texture;
            m_Sprite.SourceRectangle = spriteSheet.SourceRectangle("Light01");
            m_Sprite.Size = Tile.SIZE;
            AddComponent(m_Sprite);

            m_Light = new PointSpriteLightComponent();
            m_Light.UseCameraPositioning = true;
            // The light spans 9x9 tiles around the block.
            m_Light.Size = Tile.SIZE * 9;
            m_Light.Color = new Vector4(1,1,1,1);
            AddComponent(m_Light);
            
            m_GlowSprite = new Sprite(this);
            m_GlowSprite.C.CoordinateSystem = CoordinateSystem2d.WorldPixel;
            m_GlowSprite.C.GroupId = 4;
            m_GlowSprite.C.UseCameraPositioning = true;
            m_GlowSprite.C.Texture = GetContentManager().Load<Texture2D>(@"Content/Textures/Light01Glow");
            m_GlowSprite.C.Size = Tile.SIZE * 2;
            m_GlowSprite.C.Tint = m_Light.Color;

            // Runs after all sizes are set, since centring depends on them.
            UpdateLightPosition();
        }

        private void OnUpdate(GameTime gameTime)
        {
            var dt =  gameTime.Dt();
            // Once the timer passes 1/30 s it resets to zero and picks a new intensity between 1.6
            // and 1.8. Otherwise it adds dt. The re-roll frame adds no time, so the real period is
            // a little over 1/30 s.
            if (m_FlickerTimer > 0.03333333f)
            {
                m_FlickerTimer = 0;
                m_Light.Color.W = RandomUtilities.Between(1.6f, 1.8000001f);
                m_GlowSprite.C.Alpha = m_Light.Color.W;
            }
            else
            {
                m_FlickerTimer += dt;
            }
        }

        private void UpdateLightPosition()
        {
            // Both the light and the glow are centred on the block sprite, so they follow it
            // whenever this runs after a move.
            GeometryUtilities.Center(m_Light, m_Sprite);
            GeometryUtilities.Center(m_GlowSprite.C, m_Sprite);
        }

        #region Interface implementations.

        public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size )
        {
            m_Sprite.GetWorldRectangle(out topLeft, out size);
        }

        public override void SetWorldRectangle( 
            Vector2? topLeft = null,
            Vector2? size = null )
        {
            m_Sprite.SetWorldRectangle(topLeft, size);
            // Moves the sprite first, then recentres the light and glow on it.
            UpdateLightPosition();
        }

        public override bool UseCameraPositioning 
        { 
            get { return true; } 
        }

        public void DoTilesetPreparation()
        {
            // Moves the sprite into the tileset draw group without camera positioning. Copying the
            // glow tint keeps the light's colour in the baked tile.
            m_Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
            m_Sprite.UseCameraPositioning = false;
            m_Sprite.Tint = m_GlowSprite.C.Tint;

            m_GlowSprite.Remove();
            m_Light.Remove();
            // Disabling the update stops the flicker, which would otherwise touch the removed
            // light and glow.
            this.Find<UpdateableComponent>().IsActive = false;
        }

        #endregion
    }
}
