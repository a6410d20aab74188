/*
 * A pooled rock thrown as a projectile that falls under gravity, bounces, carries a dim light and
 * fades over its time limit before going back to the pool. A bounce plays a sound and sprays
 * particles scaled by impact speed. Hitting an enemy deals damage, bursts 15 particles and returns
 * the rock to the pool at once. Initialize builds the sprite and light on first use only, and
 * resets name, damage and elapsed time on every use.
 */
namespace MetroidGame
{
    using System;
    using Microsoft.Xna.Framework;
    using TalneTix.GameFramework;

    public class RockProjectile : Projectile, IPooledObject
    {
        /// <summary>
        /// Lifetime in the same units as gameTime.Dt(), 1.5 by default.
        /// </summary>
        public float TimeLimit = 1.5f;

        private LitSpriteComponent          m_Sprite;
        private PointSpriteLightComponent   m_Light;
        private float m_TimeElapsed;

        public override void Initialize(GameObject temporaryParent)
        {
            base.Initialize(temporaryParent);
            if (m_Sprite == null)
            {
                m_Sprite = temporaryParent.Nearest<SpriteBankComponent>().
                    TakeLit("RockProjectile");
                m_Sprite.Size = new Vector2(20, 20);
                m_Sprite.Play("Default");
                Add(m_Sprite);
                // The box is matched to the 20x20 sprite.
                Entity.Box.Size = m_Sprite.Size;
                Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));
                // Blocking with bounciness 0.5 horizontally and 0.3 vertically is what makes the
                // rock bounce.
                Entity.DefaultResponse = Collision2dResponse.BlockSelf;
                Entity.Bounciness = new Vector2(0.5f, 0.3f);
                Entity.UseGravity = true;
            }
            if (m_Light == null)
            {
                m_Light = new PointSpriteLightComponent();
                m_Light.Color = new Vector4(1, 1, 1, 0.2f);
                m_Light.Size = Tile.SIZE;
                m_Light.UseCameraPositioning = true;
                Add(m_Light);
                Entity.PositionSubscribers.Add(new PositionSubscription(m_Light));
            }

            Name = "RockProjectile";
            // Replaces the base damage of 10.
            Damage = 15;
            m_TimeElapsed = 0;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (Parent == null)
            {
                return;
            }

            // Remove update component later because remove should be
            // called even after the update component is not updated.
            if (m_TimeElapsed > TimeLimit)
            {
                // Past the limit the rock goes back to the pool and stops adding time.
                ObjectPool.GiveBack(this);
            }
            else
            {
                m_TimeElapsed += gameTime.Dt();
            }

            // Fade out.
            float alpha = 1-(m_TimeElapsed / TimeLimit);
            // The linear fade runs from 1 to 0, and Pow(…, 0.1) keeps the rock nearly opaque until
            // late: half way gives 0.93, and 90% of the way gives 0.79.
            alpha = MathHelper.Clamp(alpha, 0, 1);
            m_Sprite.Alpha = (float)Math.Pow(alpha, 0.1f);

            if (Entity.Contacting.Any)
            {
                // Rolling friction keeps 98.3% of horizontal speed per update, so after 60 updates
                // about 36% remains.
                Entity.Velocity.X *= 0.983f;
            }

            base.OnUpdate(gameTime);
        }
        
        protected override void OnCollision(AfterCollision2dEventArgs e)
        {
            // Calculate volume and pitch for the bounce sound.
            float volume = 0;
            // Speed is divided by 800 and clamped to 0..1, so a 400 px/s impact gives 0.5. The
            // same value is passed for both volume and pitch, and impacts below 0.1 are silent.
            if (Entity.Contacting.Left || Entity.Contacting.Right)
            {
                volume = Math.Abs(Entity.Velocity.X / 800.0f);
            }
            else if (Entity.Contacting.Top || Entity.Contacting.Bottom)
            {
                volume = Math.Abs(Entity.Velocity.Y / 800.0f);
            }
            volume = MathHelper.Clamp(volume, 0f, 1f);
            if (volume > 0.1f)
            {
                SoundBank.Play("RockBounce", volume, volume);
            }

            // Show some particles.
            int count = (int)(4 * volume);
            // floor(4 × volume) particles are spawned: volume 0.5 gives 2, and anything under 0.25
            // gives none.
            for (int i = 0; i < count; i++)
            {
                var particle = ObjectPool.Take<RockParticle>();
                Parent.Add(particle);
                particle.Size = RandomUtilities.Between(1, 7);
                particle.MaxAlpha = 0.9f;

                // Set particle position on one of the Bounding box sides.
                var p = e.GetPointOfContact();
                var maxVelocity = new Vector2(300, 300);
                var minVelocity = -maxVelocity;
                // The other entity's contacting side picks which half-plane the particle
                // velocities may use. It also pushes the start point out by 0.6 of the particle's
                // size.
                if (e.OtherEntity.Contacting.Right)
                {
                    minVelocity.X = 0;
                    p.X += particle.Size * 0.6f;
                }
                else if (e.OtherEntity.Contacting.Left)
                {
                    maxVelocity.X = 0;
                    p.X -= particle.Size * 0.6f;
                }
                else if (e.OtherEntity.Contacting.Bottom)
                {
                    minVelocity.Y = 0;
                    p.Y += particle.Size * 0.6f;
                }
                else if (e.OtherEntity.Contacting.Top)
                {
                    maxVelocity.Y = 0;
                    p.Y -= particle.Size * 0.6f;
                }
                particle.Velocity = RandomUtilities.Between(minVelocity, maxVelocity);

                particle.Position = p;
            }

        }
        protected override void OnOverlapOrCollision(AfterCollision2dEventArgs e)
        {
            // The player is never damaged by its own rock.
            if (e.OtherEntity.Owner is Player)
            {
                return;
            }

            if (e.OtherEntity.Owner is Enemy)
            {
                var enemy = (e.OtherEntity.Owner as Enemy);
                enemy.DoDamage(Damage);

                // A lot of particles.
                int count = 15;
                for (int i = 0; i < count; i++)
                {
                    var particle = ObjectPool.Take<RockParticle>();
                    Parent.Add(particle);
                    particle.Size= RandomUtilities.Between(1, 7);

                    var maxVelocity = new Vector2(300, 300);
                    var minVelocity = -maxVelocity;
                    particle.Velocity = RandomUtilities.Between(minVelocity, maxVelocity);
                    particle.Position = e.ThisEntity.Position;
                }

                // Going back to the pool right after the hit means one rock damages one enemy
                // once.
                ObjectPool.GiveBack(this);
            }
        }
    }
}
