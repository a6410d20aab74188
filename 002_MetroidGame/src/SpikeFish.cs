/*
 * An enemy that swims left and right at a constant speed, turning around when it touches a wall,
 * and that cannot be damaged. A 50×20 physics box carries the movement, and a position
 * subscription makes the sprite follow it. The same box serves as both the shot target and the
 * contact-damage body. A collision callback lets doors pass through and blocks projectiles.
 * DoTilesetPreparation switches the sprite to the tileset-generation draw group and turns off
 * collision targets and updates.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class SpikeFish : Enemy, ITilesetPreparable
    {
        private const float VELOCITY = 120;

        private LitSpriteComponent m_Sprite;

        private Entity2dComponent m_Entity;

        /// <summary>
        /// The fish starts moving left, toward negative X.
        /// </summary>
        private float m_XVelocity = -VELOCITY;

        public SpikeFish(GameObject parent) : base(parent)
        {
            AddComponent(
                new UpdateableComponent(OnUpdate));

            IsMobile = true;
            Health = -1;

            m_Sprite = SpriteBank.TakeLit("SpikeFish");
            m_Sprite.UseCameraPositioning = true;
            m_Sprite.TopLeft = Vector2.Zero;
            m_Sprite.GroupId = 0;
            m_Sprite.Play("Idle");
            AddComponent(m_Sprite);

            m_Entity = new Entity2dComponent();
            m_Entity.IsStatic = false;
            m_Entity.Shape = new BoxShape2d(Vector2.Zero, new Vector2(50, 20));
            m_Entity.DefaultResponse = Collision2dResponse.NotSpecified;
            // The sprite follows the physics entity's position instead of being moved directly.
            m_Entity.PositionSubscribers.Add(
                new PositionSubscription(m_Sprite));
            m_Entity.OnBeforeCollision = Entity_BeforeCollision;

            AddComponent(m_Entity);

            ShotTargetEntity = m_Entity;
            ContactDamageEntity = m_Entity;
        }

        public override bool DoDamage(int damage)
        {
            // Every hit only plays the block sound. Health is never changed and the call always
            // returns false.
            SoundBank.Play("SpikeFishBulletBlock");

            return false;
        }

        private void OnUpdate(GameTime gameTime)
        {
            float dt = gameTime.Dt();

            GameUtilities.ChangeRoomsIfNeeded(this, m_Entity.Position);

            // The speed is written again every frame, so the fish holds 120 units per second
            // whatever the physics did last frame.
            m_Entity.Velocity.X = m_XVelocity;

            // Zero velocity counts as moving right. The fish turns only on contact on the side it
            // is heading toward.
            if (m_Entity.Velocity.X >= 0 && m_Entity.Contacting.Right ||
                m_Entity.Velocity.X < 0 && m_Entity.Contacting.Left)
            {
                m_XVelocity *= -1;
                m_Entity.Velocity.X = m_XVelocity;
                m_Sprite.FlipHorizontally = !m_Sprite.FlipHorizontally;
            }
        }

        private void Entity_BeforeCollision(BeforeCollision2dEventArgs e)
        {
            if (e.OtherEntity.Owner is Door1)
            {
                // Doors do not stop the fish.
                e.Response = Collision2dResponse.PassThrough;
            }

            if (e.OtherEntity.Owner is Projectile)
            {
                // Projectiles are blocked.
                e.Response = Collision2dResponse.BlockOther;
            }
        }

        public override void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            m_Sprite.GetWorldRectangle(out topLeft, out size);
        }

        public override void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
        {
            // The base class and the sprite get the rectangle first. The entity is then centred
            // inside it.
            base.SetWorldRectangle(topLeft, size);

            m_Sprite.SetWorldRectangle(topLeft, size);

            // With no top-left the entity keeps its current position.
            if (null == topLeft)
            {
                return;
            }

            if(null == size)
            {
                size = Tile.SIZE;
            }

            // Example: topLeft (100,200) with size (64,64) gives (100,200) + (63,63)/2 = (131.5,
            // 231.5).
            Vector2 position = topLeft.Value + ((size.Value - new Vector2(1, 1)) / 2);
            m_Entity.Position = position;
        }

        public override bool UseCameraPositioning
        {
            get { return true; }
        }

        public void DoTilesetPreparation()
        {
            // During tileset generation the sprite is drawn in its own group with camera
            // positioning off. Collision targets are disabled and the update component is stopped,
            // so the fish neither moves nor hurts.
            m_Sprite.GroupId = (int)DrawGroup.TilesetGeneration;
            m_Sprite.UseCameraPositioning = false;
            ContactDamageEntity.IsEnabled = false;
            ShotTargetEntity.IsEnabled = false;
            Find<UpdateableComponent>().IsActive = false;
        }
    }
}
