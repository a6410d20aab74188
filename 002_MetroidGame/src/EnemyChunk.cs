using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// A piece of a dead enemy: a square cut from the enemy's own sprite that is thrown out from
    /// where it died, falls, bounces off static geometry and fades before going back to the pool.
    /// </summary>
    public class EnemyChunk : GameObject, IPooledObject
    {
        private const float LIFE_DURATION_SECONDS = 1.5f;
        private const int CHUNK_SIZE = 16;
        private static readonly Vector2 MAX_VELOCITY = new Vector2(400f, 400f);
        private static readonly Vector2 LAUNCH_VELOCITY = new Vector2(0f, -300f);

        private LitSpriteComponent m_Sprite;
        private Entity2dComponent m_Entity;
        private float m_LifeTimer;

        public EnemyChunk()
        {
            AddComponent(new UpdateableComponent(OnUpdate));
        }

        /// <summary>
        /// The entity is created once and kept across reuse from the pool; the sprite is chosen by
        /// SetSprite.
        /// </summary>
        public void Initialize(GameObject temporaryParent)
        {
            if (m_Entity == null)
            {
                m_Entity = new Entity2dComponent()
                {
                    IsStatic = false,
                    OnlyInteractWithStatic = true,
                    Shape = new BoxShape2d(Vector2.Zero, new Vector2(CHUNK_SIZE, CHUNK_SIZE)),
                    UseGravity = true,
                    Bounciness = new Vector2(0.4f, 0.4f)
                };
                AddComponent(m_Entity);
            }

            Name = "EnemyChunk";
            m_LifeTimer = 0f;
        }

        /// <summary>
        /// Takes the named sprite from the sprite bank and shows a random square of its first
        /// animation's frame.
        /// </summary>
        public void SetSprite(string spriteBankName)
        {
            if (m_Sprite != null)
                RemoveComponent(m_Sprite);

            m_Sprite = SpriteBank.TakeLit(spriteBankName);
            m_Sprite.GroupId = 2;
            m_Sprite.UseCameraPositioning = true;
            m_Sprite.Size = new Vector2(CHUNK_SIZE, CHUNK_SIZE);
            m_Sprite.Play(m_Sprite.Animations.Keys.First());
            AddComponent(m_Sprite);

            SpriteAnimation animation = m_Sprite.CurrentAnimation;
            Rectangle frame = animation.ColorSheet.SourceRectangle(animation.Frames[0].SheetFrameIndex);
            m_Sprite.SourceRectangle = new Rectangle(
                RandomUtilities.Between(0, Math.Max(0, frame.Width - CHUNK_SIZE)),
                RandomUtilities.Between(0, Math.Max(0, frame.Height - CHUNK_SIZE)),
                CHUNK_SIZE,
                CHUNK_SIZE);

            m_Entity.PositionSubscribers.Clear();
            m_Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));
        }

        /// <summary>
        /// Places the chunk near the position and throws it out with a random, mostly upward
        /// velocity.
        /// </summary>
        public void RandomizeFromPosition(Vector2 position)
        {
            m_Entity.Position = position + RandomUtilities.Between(-Tile.SIZE / 4, Tile.SIZE / 4);
            m_Entity.Velocity = RandomUtilities.Between(-MAX_VELOCITY, MAX_VELOCITY) + LAUNCH_VELOCITY;
        }

        private void OnUpdate(GameTime gameTime)
        {
            // If not parented to anything, this object is dormant in an object pool
            if (Parent == null)
                return;

            m_LifeTimer += gameTime.Dt();
            if (m_LifeTimer < LIFE_DURATION_SECONDS)
                m_Sprite.Alpha = (float)Math.Pow(1f - m_LifeTimer / LIFE_DURATION_SECONDS, 0.3);
            else
                ObjectPool.GiveBack(this);
        }
    }
}
