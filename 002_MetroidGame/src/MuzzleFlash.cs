/*
 * Pooled, short-lived muzzle flash sprite with an orange point light. Initialize takes the sprite
 * from the SpriteBank and creates the light on first use only. On every reuse it plays one of two
 * animations at random and clears tracking. Callers position the flash through Center, orient it
 * with FaceToward, can shift it by half its size with AdjustForFacingDirection, and can attach
 * EntityToTrack. Each frame the flash follows that entity at a fixed offset and returns itself to
 * the pool once its animation stops.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class MuzzleFlash : GameObject , IPooledObject
    {
        SpriteComponent m_Sprite = null;

        /// <summary>
        /// The setter also moves the light, so the light stays centred on the sprite. It needs the
        /// sprite from Initialize.
        /// </summary>
        public Vector2 Center
        {
            get
            {
                return m_Sprite.CenterPosition;
            }
            set
            {
                m_Sprite.CenterPosition = value;
                UpdateLightToMatchSprite();
            }
        }

        Entity2dComponent m_EntityToTrack = null;
        /// <summary>
        /// The offset is captured at assignment, so set Center first. For example, Center (110,50)
        /// with the entity at (100,50) stores the offset (10,0).
        /// </summary>
        public Entity2dComponent EntityToTrack
        {
            get
            {
                return m_EntityToTrack;
            }
            set
            {
                m_EntityToTrack = value;
                if (value != null)
                {
                    // This is measured from the entity shape's Position, the same point OnUpdate
                    // adds the offset back to.
                    m_OffsetFromEntityCenter = Center - m_EntityToTrack.Shape.Position;
                }
            }
        }

        FacingDirection m_FacingDirection = FacingDirection.Left;
        Vector2 m_OffsetFromEntityCenter = Vector2.Zero;
        PointSpriteLightComponent m_Light = null;



        public MuzzleFlash() : base()
        {
            AddComponent(new UpdateableComponent(OnUpdate));
        }

        public MuzzleFlash(GameObject parent) : base(parent)
        {
            AddComponent(new UpdateableComponent(OnUpdate));
        }



        public void Initialize(GameObject temporaryParent)
        {
            if (m_Sprite == null)
            {
                m_Sprite = temporaryParent.SpriteBank.Take("MuzzleFlash");
                // Rotation is set once when the sprite is created. The Face methods overwrite it
                // later.
                m_Sprite.Rotate90Clockwise = true;
                AddComponent(m_Sprite);
            }

            if ( m_Light == null )
            {
                m_Light = new PointSpriteLightComponent();
                m_Light.Color = new Vector4(1.0f, 0.4f, 0.2f, 1.3f);
                m_Light.Size = Tile.SIZE * 7.0f;
                m_Light.UseCameraPositioning = true;
                Add(m_Light);
            }

            switch (RandomUtilities.Between(0, 1))
            {
                case 0:
                    m_Sprite.RewindAndPlay("MuzzleFlash01");
                    break;
                case 1:
                    m_Sprite.RewindAndPlay("MuzzleFlash02");
                    break;
                default:
                    break;
            }

            Name = "MuzzleFlash";
            // Clearing tracking on each reuse stops a recycled flash from following its previous
            // entity.
            EntityToTrack = null;
        }

        public void FaceToward(FacingDirection direction)
        {
            switch (direction)
            { 
                    case FacingDirection.Up:
                        FaceUp();
                        break;
    	            case FacingDirection.Right:
                        FaceRight();
                        break;
	                case FacingDirection.Down:
                        FaceDown();
                        break;
	                case FacingDirection.Left:
                        FaceLeft();
                        break;
	                default:
                        break;
            }
        }

        /// <summary>
        /// Up and Down rotate the sprite, and Right flips it horizontally. FaceLeft uses the sprite
        /// unrotated and unflipped.
        /// </summary>
        public void FaceUp()
        {
            m_Sprite.Rotate90Clockwise = true;
            m_Sprite.FlipVertically = false;
            m_Sprite.FlipHorizontally = true;

            m_FacingDirection = FacingDirection.Up;
        }

        public void FaceDown()
        {
            m_Sprite.Rotate90Clockwise = true;
            m_Sprite.FlipVertically = false;
            m_Sprite.FlipHorizontally = false;

            m_FacingDirection = FacingDirection.Down;
        }

        public void FaceLeft()
        {
            m_Sprite.Rotate90Clockwise = false;
            m_Sprite.FlipVertically = false;
            m_Sprite.FlipHorizontally = false;

            m_FacingDirection = FacingDirection.Left;
        }

        public void FaceRight()
        {
            m_Sprite.Rotate90Clockwise = false;
            m_Sprite.FlipVertically = false;
            m_Sprite.FlipHorizontally = true;

            m_FacingDirection = FacingDirection.Right;
        }

        /// <summary>
        /// Each Face method resets FlipVertically to false, so call this after setting the facing
        /// direction.
        /// </summary>
        public void MirrorRandomly()
        {
            bool shouldMirror = RandomUtilities.RandomBoolean();
            m_Sprite.FlipVertically = shouldMirror;
        }

        /// <summary>
        /// Pushes the sprite half its size further along the facing direction. For example, a
        /// 32-pixel-tall sprite facing Up moves 16 up. Each call shifts it again, and the light is
        /// re-synced afterwards.
        /// </summary>
        public void AdjustForFacingDirection()
        {
            switch (m_FacingDirection)
            {
                case FacingDirection.Up:
                    m_Sprite.Position.Y -= m_Sprite.Size.Y / 2.0f;
                    break;
                case FacingDirection.Down:
                    m_Sprite.Position.Y += m_Sprite.Size.Y / 2.0f;
                    break;
                case FacingDirection.Left:
                    m_Sprite.Position.X -= m_Sprite.Size.X / 2.0f;
                    break;
                case FacingDirection.Right:
                    m_Sprite.Position.X += m_Sprite.Size.X / 2.0f;
                    break;
                default:
                    break;
            }

            UpdateLightToMatchSprite();
        }

        private void UpdateLightToMatchSprite()
        {
            // Places the light's top-left so the light is centred on the sprite.
            m_Light.TopLeft = this.Center - m_Light.Size / 2.0f;
        }

        private void OnUpdate(GameTime gameTime)
        {
            if ( Parent == null ) 
            {
                return;
            }

            // The tracked position is reapplied every frame, before the animation check.
            if ( EntityToTrack != null ) 
            {
                this.Center = EntityToTrack.Shape.Position + 
                    m_OffsetFromEntityCenter;
            }
            
            // Returning to the pool when the animation stops ends the flash's life.
            if ( m_Sprite.CurrentAnimation.IsStopped() ) 
            {
                ObjectPool.GiveBack(this);
            }
        }

    }
}
