/*
 * Implements a pooled projectile that turns its sprite to match its velocity and goes back to the
 * pool after travelling a set distance. It damages enemies, and on any hit except the player it
 * scatters rock particles, plays a sound and returns to the pool. Initialize builds the sprite and
 * light only once, so a reused bullet keeps its components and only resets its name and distance.
 * On every return after a hit, the collision shape is first moved 100,000 pixels along x.
 */
using System;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class PistolBullet : Projectile, IPooledObject
	{
		private LitSpriteComponent m_Sprite;
		private PointSpriteLightComponent m_Light;
		private float m_DistanceTraveled;
		/// <summary>
		/// Six tile widths of travel.
		/// </summary>
		public float DistanceLimit = Tile.SIZE.X * 6f;

		public PistolBullet()
		{
		}

		public PistolBullet(GameObject parent)
			: base(parent)
		{
			// The parameterless constructor leaves the sprite and light null until Initialize is
			// called.
			Initialize(parent);
		}

		public void FaceLeft()
		{
			m_Sprite.Play("Horizontal");
			m_Sprite.FlipHorizontally = false;
		}

		public void FaceRight()
		{
			m_Sprite.Play("Horizontal");
			m_Sprite.FlipHorizontally = true;
		}

		public void FaceUp()
		{
			m_Sprite.Play("Vertical");
			m_Sprite.FlipVertically = false;
		}

		public void FaceDown()
		{
			m_Sprite.Play("Vertical");
			m_Sprite.FlipVertically = true;
		}

		public override void Initialize(GameObject temporaryParent)
		{
			base.Initialize(temporaryParent);

			// The null checks stop a reused bullet from gaining duplicate components and position
			// subscriptions.
			if (m_Sprite == null)
			{
				m_Sprite = temporaryParent.Nearest<SpriteBankComponent>().TakeLit("PistolBullet");
				Add(m_Sprite);
				// The subscription makes the sprite follow the collision entity's position.
				Entity.PositionSubscribers.Add(new PositionSubscription(m_Sprite));

				// Solid objects stop the bullet, so the hit is reported at the point of contact
				// with contact sides set, and the object's after-collision event fires.
				Entity.DefaultResponse = Collision2dResponse.BlockSelf; // No matter what, we want to know where the bullet hits, even if it's an impassable object
				FaceLeft();
			}

			if (m_Light == null)
			{
				m_Light = new PointSpriteLightComponent();

				// Reddish light with alpha 0.2.
				m_Light.Color = new Vector4(1f, 0.7f, 0.7f, 0.2f);
				m_Light.Size = Tile.SIZE;

				m_Light.UseCameraPositioning = true;

				Add(m_Light);
				Entity.PositionSubscribers.Add(new PositionSubscription(m_Light));
			}

			Name = "PistolBullet";

			m_DistanceTraveled = 0f;
		}

		protected override void OnUpdate(GameTime gameTime)
		{
			if (Parent == null)
				return;

			// Ties go to horizontal. A zero velocity matches neither horizontal branch and is not
			// vertical, so it falls through to FaceUp.
			bool isVertical = Math.Abs(Entity.Velocity.Y) > Math.Abs(Entity.Velocity.X);
			if (!isVertical && Entity.Velocity.X > 0f)
				FaceRight();
			else if (!isVertical && Entity.Velocity.X < 0f)
				FaceLeft();
			else if (isVertical && Entity.Velocity.Y > 0f)
				FaceDown();
			else
				FaceUp();

			// The limit is checked before the step is added, so the bullet moves one extra frame.
			// For example, 600 px/s at dt 1/60 adds 10 px per frame.
			if (m_DistanceTraveled > DistanceLimit)
				ObjectPool.GiveBack(this);
			else
				m_DistanceTraveled += Entity.Velocity.Length() * gameTime.Dt();

			base.OnUpdate(gameTime);
		}

		protected override void OnOverlapOrCollision(AfterCollision2dEventArgs e)
		{
			// Contact with the player is ignored, so the bullet keeps flying.
			if (e.OtherEntity.Owner is Player)
				return;

			Enemy enemy = e.OtherEntity.Owner as Enemy;
			if (enemy != null)
			{
				// If the enemy survives, execution falls through to the particle and sound path
				// below.
				bool killedEnemy = enemy.DoDamage(Damage);
				if (killedEnemy)
				{
					Entity.Shape.Position += new Vector2(100 * 1000, 0);
					ObjectPool.GiveBack(this);
					return;
				}
			}

			// The loop runs five times; the count being a float does not change that.
			float particleCount = 5;
			for (int i = 0; i < particleCount; i++)
			{
				var rock = ObjectPool.Take<RockParticle>();
				Parent.Add(rock);
				rock.Size = RandomUtilities.Between(1, 7);
				Vector2 position = e.GetPointOfContact();
				Vector2 upperLimit = new Vector2(300, 300);
				Vector2 lowerLimit = -upperLimit;
				// The contact side of the struck entity restricts velocity to the half-plane
				// facing away from it and nudges the spawn point by 0.6 of the rock's size. For
				// example, with Right set, vx is drawn from 0..300 and x moves +0.6*size. With no
				// side set, both axes span -300..300 and there is no nudge.
				if (e.OtherEntity.Contacting.Right)
				{
					lowerLimit.X = 0;
					position.X += rock.Size * 0.6f;
				}
				else if (e.OtherEntity.Contacting.Left)
				{
					upperLimit.X = 0;
					position.X -= rock.Size * 0.6f;
				}
				else if (e.OtherEntity.Contacting.Bottom)
				{
					lowerLimit.Y = 0;
					position.Y += rock.Size * 0.6f;
				}
				else if (e.OtherEntity.Contacting.Top)
				{
					upperLimit.Y = 0;
					position.Y -= rock.Size * 0.6f;
				}
				rock.Velocity = RandomUtilities.Between(lowerLimit, upperLimit);
				rock.Position = position;
			}

			SoundBank.Play("PistolHit", 1f, 1f);

			Entity.Shape.Position += new Vector2(100 * 1000, 0);
			ObjectPool.GiveBack(this);
		}
	}
}
