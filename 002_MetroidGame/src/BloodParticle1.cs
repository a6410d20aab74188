/*
 * A pooled blood-splat particle that flies off from a point, may fall under gravity, and fades out
 * before returning itself to the object pool. Initialize attaches a lit sprite on first use and
 * resets the life timer on every reuse. One of the two splat methods then sets the position, a
 * random velocity, size and flip, plus the gravity, lifetime and draw group. OnUpdate, registered
 * by both constructors, moves the sprite and fades it each frame. Initialize must run before
 * either splat method, because both write through m_Sprite.
 */
using System;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class BloodParticle1 : GameObject, IPooledObject
    {
        public Vector2 Position
        {
            // Position is the sprite's centre: the getter adds half the size to the top-left
            // corner.
            get { return m_Sprite.TopLeft + m_Sprite.Size / 2; }
            // The setter uses the current size, so a later size change keeps TopLeft fixed and
            // moves the centre.
            set { m_Sprite.TopLeft = value - m_Sprite.Size / 2; }
        }

        public float Size
        {
            get { return m_Sprite.Size.X; }
            set { m_Sprite.Size = new Vector2(value, value); }
        }

        public Vector4 Color
        {
            get { return m_Sprite.Tint; }
            set { m_Sprite.Tint = value; }
        }

        private LitSpriteComponent m_Sprite;

        private Vector2 m_Velocity = Vector2.Zero;
        private Vector2 m_Gravity = Vector2.Zero;
        private float m_LifeDurationSeconds = 1.2f;

        private float m_LifeTimer;

        public BloodParticle1() : base()
        {
            AddComponent(
                new UpdateableComponent(OnUpdate));
        }

        public BloodParticle1(GameObject parent) : base(parent)
        {
            AddComponent(
                new UpdateableComponent(OnUpdate));
        }

        public void Initialize(GameObject temporaryParent)
        {
            // The sprite is taken from the bank only once; a pooled particle keeps the same sprite
            // across reuses.
            if (null == m_Sprite)
            {
                m_Sprite = temporaryParent.SpriteBank.TakeLit("BloodParticle1");
                m_Sprite.UseCameraPositioning = true;
                m_Sprite.Play("Default");
                m_Sprite.GroupId = 1;
                AddComponent(m_Sprite);
            }

            Name = "BloodParticle";

            // At timer 0 the fade formula gives alpha 1, so a reused particle starts fully opaque.
            m_LifeTimer = 0;
        }

        public void DoSmallSplatParticle(Vector2 position)
        {
            Position = position;

            m_Velocity.X = RandomUtilities.Between(-300, 300);
            m_Velocity.Y = RandomUtilities.Between(-300, 300);

            m_Sprite.FlipHorizontally = RandomUtilities.RandomBoolean();
            m_Sprite.FlipVertically = RandomUtilities.RandomBoolean();

            float size = RandomUtilities.Between(20, 80);
            m_Sprite.Size = new Vector2(size, size);

            // With no gravity the small splat moves in a straight line at constant speed.
            m_Gravity = Vector2.Zero;

            m_LifeDurationSeconds = 0.9f;

            m_Sprite.GroupId = 1;
        }

        public void DoLargeSplatParticle(Vector2 position)
        {
            Position = position;

            m_Velocity.X = RandomUtilities.Between(-200, 200);
            // The vertical range runs from -1000 to 100, so most launches have negative Y
            // velocity, which gravity then bends.
            m_Velocity.Y = RandomUtilities.Between(-1000, 100);

            m_Sprite.FlipHorizontally = RandomUtilities.RandomBoolean();
            m_Sprite.FlipVertically = RandomUtilities.RandomBoolean();

            float size = RandomUtilities.Between(20, 80);
            m_Sprite.Size = new Vector2(size, size);

            // Gravity is copied from the game's physics space when the splat starts and is not
            // read again during its life.
            m_Gravity = this.GameState().PhysicsSpace.Gravity;

            m_LifeDurationSeconds = 1;

            m_Sprite.GroupId = 3;
        }

        private void OnUpdate(GameTime gameTime)
        {
            float dt = gameTime.Dt();

            // An unparented particle returns before the timer advances, so it neither moves nor
            // fades and is never given back.
            if (null == Parent)
            {
                return;
            }

            // The position step uses the velocity from before this frame's gravity is added, and
            // only 75% of it.
            Position += m_Velocity * dt * 0.75f;
            m_Velocity += m_Gravity * dt;

            m_LifeTimer += dt;

            if (m_LifeTimer < m_LifeDurationSeconds)
            {
                // Example: with a 0.9 s lifetime and the timer at 0.45 s, 1 - 0.5 = 0.5 and alpha
                // = 0.5^1.7 ≈ 0.31.
                float normalizedTimeLeft = 1 - (m_LifeTimer / m_LifeDurationSeconds);
                m_Sprite.Alpha = (float)System.Math.Pow(normalizedTimeLeft, 1.70);
            }
            else
            {
                // Once the timer reaches the lifetime, the particle goes back to the pool. A later
                // Initialize resets the timer for the next use.
                ObjectPool.GiveBack(this);
            }
        }
    }
}
