/*
 * Base class for projectiles that owns a quarter-tile box entity and routes its collision
 * callbacks into virtual hooks for subclasses. Before-collision filtering lets it pass through
 * other projectiles, pickups, drops and its own side. A solid collision calls OnCollision, then
 * OnOverlapOrCollision. Each overlap calls OnOverlap and OnOverlapOrCollision, while
 * OnOverlapPeriodic fires at most once per object per overlap period. Initialize may run
 * repeatedly for pooled reuse: it adds components only once and resets overlap tracking.
 */
namespace MetroidGame
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using TalneTix.GameFramework;

    public class Projectile : GameObject
    {
        // Make public so inheritors can change properties of the Box.
       public Entity2dComponent                 Entity;
     
        public int                          Damage = 10;
        /// <summary>
        /// Decides which side the projectile passes through: the player when true, enemies when
        /// false.
        /// </summary>
        public bool                         IsFromPlayer = true;

        private AfterCollision2dEventArgs   m_AfterCollisionArgs =
                                                new AfterCollision2dEventArgs();
        /// <summary>
        /// Parallel to m_OverlapTimers: entry i is an object that triggered OnOverlapPeriodic, and
        /// timer i is the time left before it can trigger again. The two lists must always be added
        /// to and removed from together.
        /// </summary>
        private List<GameObject>            m_OverlapObjects =
                                                new List<GameObject>();
        private List<float>                 m_OverlapTimers = 
                                                new List<float>();
        protected float                     m_OverlapPeriod = 0.5f;
 
        public Projectile() {}
        public Projectile(GameObject parent)
            : base("Projectile", parent)
        {
            Initialize(parent);
        }

        public virtual void Initialize(GameObject temporaryParent)
        {
            // These guards keep a reused projectile from gaining duplicate components.
            if (Find<UpdateableComponent>() == null)
            {
                AddComponent(new UpdateableComponent(OnUpdate));
            }
            if (Entity == null)
            {
                Entity = new Entity2dComponent()
                {
                    IsStatic = false,
                    OnlyInteractWithStatic = false,
                    Shape = new BoxShape2d(Vector2.Zero, Tile.SIZE * 0.25f),
                    UseGravity = false,
                    OnBeforeCollision = Entity_OnBeforeCollision,
                    OnAfterCollision = Entity_OnAfterCollision,
                    OnOverlapping = Entity_OnOverlapping,
                };
                AddComponent(Entity);
            }
            m_OverlapObjects.Clear();
            m_OverlapTimers.Clear();
        }

        #region Virtual collision handling methods.
        
        protected virtual void OnCollision(AfterCollision2dEventArgs e)
        { }
        protected virtual void OnOverlap(AfterCollision2dEventArgs e)
        { }
        protected virtual void OnOverlapPeriodic(AfterCollision2dEventArgs e)
        { }
        protected virtual void OnOverlapOrCollision(AfterCollision2dEventArgs e)
        { }

        #endregion

        protected virtual void OnUpdate(GameTime gameTime)
        { }

        private void Entity_OnBeforeCollision(
            BeforeCollision2dEventArgs e)
        {
            // Player or Projectile could have been deleted in the current frame.
            if (Parent == null)
            {
                e.Response = Collision2dResponse.PassThrough;
            }
            else if (
                e.OtherEntity.Owner is Projectile ||
                e.OtherEntity.Owner is ItemPickup ||
                e.OtherEntity.Owner is IItemDrop)
            {
                // Any case not listed keeps the response the entity already had.
                e.Response = Collision2dResponse.PassThrough;
            }
            else if (IsFromPlayer && e.OtherEntity.Owner is Player)
            {
                e.Response = Collision2dResponse.PassThrough;
            }
            else if (!IsFromPlayer && e.OtherEntity.Owner is Enemy)
            {
                e.Response = Collision2dResponse.PassThrough;
            }
        }

        private void Entity_OnAfterCollision(AfterCollision2dEventArgs e)
        {
            // A null Parent means the projectile was removed this frame, so no hooks run.
            if (Parent == null)
            {
                return;
            }
            OnCollision(e);
            OnOverlapOrCollision(e);
        }

        private void Entity_OnOverlapping(
            Entity2dComponent self, 
            Entity2dComponent other)
        {
            if (Parent == null)
            {
                return;
            }
            // Unlike the before-collision filter, this one also ignores crates.
            var otherObject = other.Owner;

            // Don't do anything if overlapping with these objects.
            if (
                otherObject is Projectile ||
                otherObject is ItemPickup ||
                otherObject is Crate ||
                otherObject is IItemDrop ||
                (IsFromPlayer && otherObject is Player || 
                !IsFromPlayer && otherObject is Enemy))
            {
                return;
            }
            
            // One args object is refilled on every overlap, so a hook that keeps a reference will
            // see later values.
            m_AfterCollisionArgs.ThisEntity = self;
            m_AfterCollisionArgs.OtherEntity = other;

            // Handle only other object once per period time.
            float dt = Game.InputManager.Context.CurrentGameTime.Dt();
            // Timers only count down here, so they tick only while this projectile overlaps
            // something. The loop runs backwards so RemoveAt does not skip entries. With a 0.5 s
            // period at dt = 1/60, about 30 overlapping frames pass before the same object can
            // trigger again.
            for (int i = m_OverlapObjects.Count - 1; i >= 0; i--)
            {
                m_OverlapTimers[i] -= dt;
                if (m_OverlapTimers[i] <= 0)
                {
                    m_OverlapTimers.RemoveAt(i);
                    m_OverlapObjects.RemoveAt(i);
                    continue;
                }
            }
            if (!m_OverlapObjects.Contains(otherObject))
            {
                OnOverlapPeriodic(m_AfterCollisionArgs);
                m_OverlapObjects.Add(otherObject);
                m_OverlapTimers.Add(m_OverlapPeriod);
            }

            // Unlike the periodic hook, these run on every overlapping frame.
            OnOverlap(m_AfterCollisionArgs);
            OnOverlapOrCollision(m_AfterCollisionArgs);
        }
    }
}
