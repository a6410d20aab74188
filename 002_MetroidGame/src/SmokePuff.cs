/*
 * A pooled smoke particle that drifts at a constant velocity and fades out, then returns itself to
 * the object pool. Initialize attaches the sprite once and resets the life timer on each reuse.
 * One of the two presets then sets the size, position, velocity and fade curve: lava smoke is
 * larger, slower to fade and lasts 1 s, and footstep smoke is smaller, dimmer and lasts 0.5 s.
 * OnUpdate moves and fades the puff each frame while it has a parent.
 */
using System;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class SmokePuff : GameObject, IPooledObject
    {
        public Vector2 Position
        {
            get { return m_Sprite.TopLeft + m_Sprite.Size / 2; }
            set { m_Sprite.TopLeft = value - m_Sprite.Size / 2; }
        }

        public float Size
        {
            get { return m_Sprite.Size.X; }
            set { m_Sprite.Size = new Vector2(value, value); }
        }

        private LitSpriteComponent m_Sprite;

        private Vector2 m_Velocity = Vector2.Zero;
        private float m_LifeDurationSeconds = 1;

        private float m_LifeTimer;

        private double m_AlphaCurveExponent = 0.30;
        private float m_AlphaFactor = 1;

        public SmokePuff() : base()
        {
            AddComponent(
                new UpdateableComponent(OnUpdate));
        }

        public SmokePuff(GameObject parent) : base(parent)
        {
            AddComponent(
                new UpdateableComponent(OnUpdate));
        }

        public void Initialize(GameObject temporaryParent)
        {
            // The sprite is taken only on the first Initialize; pooled reuse keeps it.
            if (null == m_Sprite)
            {
                m_Sprite = temporaryParent.SpriteBank.TakeLit("SmokeParticle");
                m_Sprite.UseCameraPositioning = true;
                m_Sprite.Play("Default");
                AddComponent(m_Sprite);
            }

            Name = "SmokePuff";

            m_LifeTimer = 0;
        }

        public void AddRandomLavaSmoke(Vector2 position)
        {
            m_Velocity.X = RandomUtilities.Between(-128, 128);
            // The vertical velocity is always negative, from -192 to -32, so lava smoke always
            // moves toward negative Y.
            m_Velocity.Y = RandomUtilities.Between(-192, -32);

            m_Sprite.Size = RandomUtilities.Between(
                new Vector2(48f, 48f),
                new Vector2(128f, 128f));
            // Position is set after the size, so the centre lands exactly on the given point.
            Position = position;

            m_LifeDurationSeconds = 1;
            m_AlphaCurveExponent = 0.30;
            m_AlphaFactor = 1;
        }

        public void AddRandomFootstepSmoke(Vector2 position)
        {
            m_Velocity.X = RandomUtilities.Between(-128, 128);
            m_Velocity.Y = RandomUtilities.Between(-100, -32);

            m_Sprite.Size = RandomUtilities.Between(
                new Vector2(48f, 48f),
                new Vector2(80f, 80f));
            Position = position;

            m_LifeDurationSeconds = 0.5f;
            // A larger exponent makes the fade more linear, and the 0.8 factor caps footstep smoke
            // at 80% opacity.
            m_AlphaCurveExponent = 0.8;
            m_AlphaFactor = 0.8f;
        }

        private void OnUpdate(GameTime gameTime)
        {
            float dt = gameTime.Dt();

            // An unparented puff stops advancing and is never returned to the pool.
            if (null == Parent)
            {
                return;
            }

            Position += m_Velocity * dt;

            m_LifeTimer += dt;

            if (m_LifeTimer < m_LifeDurationSeconds)
            {
                float normalizedTimeLeft = 1 - (m_LifeTimer / m_LifeDurationSeconds);
                // Example at half of the lifetime: lava smoke gives 0.5^0.3 ≈ 0.81, and footstep
                // smoke gives 0.5^0.8 × 0.8 ≈ 0.46.
                m_Sprite.Alpha = (float)Math.Pow(normalizedTimeLeft, m_AlphaCurveExponent) * m_AlphaFactor;
            }
            else
            {
                ObjectPool.GiveBack(this);
            }
        }
    }
}
