/*
 * A wieldable weapon holding 30 rocks with a 0.3-second cooldown. Each periodic fire spends one
 * rock and launches it with a fixed velocity for its aim direction plus part of the player's
 * motion, and plays a sound and a muzzle flash.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class RockGun : Item
	{
		public override float CooldownTime
		{
			get
			{
				return 0.3f;
			}
		}

		private readonly static Vector2 UP_VELOCITY = new Vector2(200f, -1100f);
		private readonly static Vector2 DOWN_VELOCITY = new Vector2(200f, 500f);
		private readonly static Vector2 SIDE_VELOCITY = new Vector2(1000f, 0f);
        
        public RockGun()
			: base()
		{
			Description = "Launchable rocks.";
			IsEquipped = null;
			ItemName = "Rock Projectile";
			Type = ItemType.Wieldable;
			Quantity = 30;
			SheetTextureName = "RockGun";
			LowAmmoWarningThreshold = 5;
		}

		public override void OnPeriodicFire(FireEventArgs e)
		{
			DecrementQuantity();

			// Launch a rock
			RockProjectile rock = ObjectPool.Take<RockProjectile>();
			rock.Entity.Position = e.MuzzlePosition;
			switch (e.MuzzleDirection)
			{
				case FacingDirection.Up:
					rock.Entity.Velocity = UP_VELOCITY;
					break;

				case FacingDirection.Down:
					rock.Entity.Velocity = DOWN_VELOCITY;
					break;

				case FacingDirection.Right:
				case FacingDirection.Left:
					rock.Entity.Velocity = SIDE_VELOCITY;
					break;
			}
			// All the preset velocities point right, so facing left mirrors X, including the
			// forward drift of up and down shots.
			if(m_Player.IsFacingLeft())
				rock.Entity.Velocity.X *= -1f;
			// add momentum
			rock.Entity.Velocity += m_Player.Entity.Velocity * 0.2f;

			// The rock goes to the player's parent, while the flash is attached to the player.
			m_Player.Parent.Add(rock);
			m_Player.SoundBank.Play("RockShot", 1f, -0.5f + RandomUtilities.Between(-0.1f, 0.1f));

			// launch exhaust effects
			MuzzleFlash flash = ObjectPool.Take<MuzzleFlash>();
			m_Player.Add(flash);
			flash.Center = e.MuzzlePosition;
			flash.FaceToward(e.MuzzleDirection);
			flash.AdjustForFacingDirection();
			flash.MirrorRandomly();
			flash.EntityToTrack = m_Player.Entity;
			// Backing the rock off by 1.6 to 4 frames of its own travel varies its start point; at
			// 1000 units/s and a 1/60 s frame, that is about 27 to 67 units.
			rock.Entity.Position -= rock.Entity.Velocity * e.GameTime.Dt() * RandomUtilities.Between(1.6f, 4f);

			RemoveFromInventoryIfEmpty();
		}
	}
}
