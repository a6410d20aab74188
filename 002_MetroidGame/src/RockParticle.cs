/*
 * Models a short-lived pooled debris square that falls under gravity, bounces off static geometry,
 * fades over one second and then returns itself to the pool. Initialize creates the sprite and
 * collision entity only once and resets the life timer, so a reused particle starts fresh. Size
 * and Position read the components Initialize creates, so they must be set after it runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class RockParticle : GameObject, IPooledObject
	{
		private const float LIFE_DURATION_SECONDS = 1f;
		private const float PASS_THROUGH_DELAY = 0.1f;

		public float MaxAlpha = 1f;

		private LitSpriteComponent m_Sprite;
		private Entity2dComponent m_Entity;

		/// <summary>
		/// This should be the CENTER of the rock
		/// </summary>
		public Vector2 Position
		{
			get { return m_Entity.Shape.Position; }
			set { m_Entity.Shape.Position = value; }
		}

		/// <summary>
		/// Width == Height of the particle's square image
		/// </summary>
		public float Size
		{
			get { return m_Sprite.Size.X; }
			set
			{
				m_Sprite.Size = new Vector2(value, value);
				m_Entity.Box.SetShapeFromPixelRectangle(m_Sprite.TopLeft, m_Sprite.Size);
				// The first subscriber is the sprite subscription added in Initialize, so resizing
				// re-centers the sprite on the entity.
				m_Entity.PositionSubscribers[0].CenterOnParentEntity();
			}
		}

		public Vector2 Velocity
		{
			get { return m_Entity.Velocity; }
			set { m_Entity.Velocity = value; }
		}

		private float m_LifeTimer;

		public RockParticle()
		{
			AddComponent(new UpdateableComponent(OnUpdate));
		}

		public RockParticle(GameObject parent)
			: base(parent)
		{
			AddComponent(new UpdateableComponent(OnUpdate));
		}

		public void Initialize(GameObject temporaryParent)
		{
			if (m_Sprite == null)
			{
				m_Sprite = new LitSpriteComponent()
				{
					ColorTexture = temporaryParent.Content.Load<Texture2D>("Content/Textures/TestParticle"),
					NormalTexture = temporaryParent.Content.Load<Texture2D>("Content/Textures/TestParticle_NRM"),
					SpecularTexture = temporaryParent.Content.Load<Texture2D>("Content/Textures/TestParticle_SPEC"),
					Size = new Vector2(16f, 16f),
					TopLeft = Vector2.Zero,
					UseCameraPositioning = true
				};
				AddComponent(m_Sprite);
			}

			if (m_Entity == null)
			{
				m_Entity = new Entity2dComponent()
				{
					IsStatic = false,
					OnlyInteractWithStatic = true,
					Shape = new BoxShape2d(m_Sprite.TopLeft, m_Sprite.Size),
					Velocity = Vector2.Zero,
					UseGravity = true,
					Bounciness = new Vector2(0.4f, 0.4f)
				};
				m_Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));
				AddComponent(m_Entity);
			}

			Name = "RockParticle";

			m_LifeTimer = 0f;
		}

		private void OnUpdate(GameTime gameTime)
		{
			// If not parented to anything, this object is dormant in an object pool
			if (Parent == null)
				return;

			m_LifeTimer += gameTime.Dt();
			if (m_LifeTimer < LIFE_DURATION_SECONDS)
			{
				// Fade out faster as it dies
				float normedLifetime = (1f - m_LifeTimer / LIFE_DURATION_SECONDS);
				// Alpha is (1 - t)^0.3 * MaxAlpha. At t = 0.5 that is about 0.81 and at t = 0.9
				// about 0.50, so the particle stays bright and drops off near the end.
				m_Sprite.Alpha = (float)Math.Pow(normedLifetime, 0.3) * MaxAlpha;
			}
			else
			{
				// Reached once the timer reaches one second.
				ObjectPool.GiveBack(this);
			}
		}
	}
}
