namespace MetroidGame
{
    using System;
    using Microsoft.Xna.Framework;
    using TalneTix.GameFramework;

    /// <summary>
    /// The FireBarnacle's shot: a small fireball that flies straight, burns out after TimeLimit,
    /// stops at the first solid thing it meets and hurts the player it hits.
    /// </summary>
    public class MiniFireball : Projectile, IPooledObject
    {
        public float TimeLimit = 1.5f;

        private LitSpriteComponent          m_Sprite;
        private PointSpriteLightComponent   m_Light;
        private float m_TimeElapsed;

        public override void Initialize(GameObject temporaryParent)
        {
            base.Initialize(temporaryParent);
            // The sprite, light and physics setup happen once per pooled instance. The timer
            // resets on every reuse.
            if (m_Sprite == null)
            {
                m_Sprite = temporaryParent.Nearest<SpriteBankComponent>().TakeLit("MiniFireball");
                m_Sprite.Size = new Vector2(20, 20);
                m_Sprite.GroupId = 3;
                m_Sprite.Play("Default");
                Add(m_Sprite);
                Entity.Box.Size = m_Sprite.Size;
                Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));
                // Solid things stop the fireball, so its hits are reported like a bullet's.
                Entity.DefaultResponse = Collision2dResponse.BlockSelf;
            }
            if (m_Light == null)
            {
                m_Light = new PointSpriteLightComponent();
                m_Light.Color = new Vector4(1f, 0.5f, 0f, 0.6f);
                m_Light.Size = Tile.SIZE * 2;
                m_Light.UseCameraPositioning = true;
                Add(m_Light);
                Entity.PositionSubscribers.Add(new PositionSubscription(m_Light));
            }

            Name = "MiniFireball";
            IsFromPlayer = false;
            Damage = 10;
            m_TimeElapsed = 0;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (Parent == null)
            {
                return;
            }

            if (m_TimeElapsed > TimeLimit)
            {
                ObjectPool.GiveBack(this);
            }
            else
            {
                m_TimeElapsed += gameTime.Dt();
            }

            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// Only what blocks the fireball ends it: things that let it pass, such as the player's
        /// detector, merely overlap it and it flies on.
        /// </summary>
        protected override void OnCollision(AfterCollision2dEventArgs e)
        {
            Player player = this.GameState().Player;
            if (player != null && e.OtherEntity == player.Entity && !DebugSettings.PlayerInvincible)
            {
                this.GameState().RemoveHealth(Damage);
            }

            // The shape is moved far away before going back to the pool, so it cannot register
            // more overlaps before it is taken out.
            Entity.Shape.Position += new Vector2(100 * 1000, 0);
            ObjectPool.GiveBack(this);
        }
    }
}
