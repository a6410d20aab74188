/*
 * Base class for enemies that carry two physics entities: one deals contact damage and one can be
 * shot, and the second also holds the position. IsActive switches updating and both entities
 * together. ResetPosition moves the shot entity back to the start corner recorded by
 * SetWorldRectangle.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public abstract class Enemy : GameObject, I2dPositionable
	{
		public abstract void GetWorldRectangle(out Vector2 topLeft, out Vector2 size);
		public abstract bool UseCameraPositioning { get; }

		private bool m_IsActive = true;
		public bool IsActive
		{
			get
			{
				return m_IsActive;
			}
			// Setting the flag pushes it to the update component and to whichever entities exist,
			// so all of them stay in step with IsActive.
			set
			{
				m_IsActive = value;
				UpdateableComponent comp = Find<UpdateableComponent>();
				if(comp != null)
					comp.IsActive = m_IsActive;
				if(ContactDamageEntity != null)
					ContactDamageEntity.IsEnabled = m_IsActive;
				if (ShotTargetEntity != null)
					ShotTargetEntity.IsEnabled = m_IsActive;
			}
		}

		public Vector2 Position
		{
			get { return ShotTargetEntity.Position; }
			set { ShotTargetEntity.Position = value; }
		}

		public bool PreventBunching = false;
		public Entity2dComponent ContactDamageEntity;
		public Entity2dComponent ShotTargetEntity;
		public int ContactDamage = 10;
		public float KnockbackFactor = 1000f;
		public int Health = 30;
		public bool IsMobile = true;

		protected readonly Vector4 DAMAGE_COLOR = new Vector4(1f, 0.2f, 0.2f, 1f);

		private Vector2 m_StartPosition;

		public Enemy(GameObject parent) : base(parent)
		{
		}

		/// <summary>
		/// The base implementation ignores the damage and reports false.
		/// </summary>
		public virtual bool DoDamage(int damage)
		{
			return false;
		}

		// Move this guy to the starting position for this Room
		public virtual void ResetPosition()
		{
			// m_StartPosition is the top-left corner, so the box centre goes half its size minus
			// one pixel below and right of it.
			Vector2 sizeDelta = ShotTargetEntity.Box.Size - new Vector2(1, 1);
			ShotTargetEntity.Position = m_StartPosition + sizeDelta / 2;
			GameUtilities.ChangeRoomsIfNeeded(this, ShotTargetEntity.Position);
			ShotTargetEntity.UpdatePositionSubscribers();
		}

		/// <summary>
		/// Only topLeft is recorded here, as the start position that ResetPosition returns to.
		/// </summary>
		public virtual void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null)
		{
			if(topLeft.HasValue)
				m_StartPosition = topLeft.Value;
		}
	}
}
