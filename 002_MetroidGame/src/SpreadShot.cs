/*
 * A wieldable weapon holding 15 shots. Each shot fires three bullets: one along the aim direction
 * and one angled to each side of it. Cooldown, damage and range come from the game state's
 * ShotRate, ShotDamage and ShotRange levels. Each shot also plays one of three sounds and shows a
 * muzzle flash.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class SpreadShot : Item
	{
		private const float BULLET_VELOCITY = 1800f;
		private const float SIDE_VELOCITY = 300f;

		public override float CooldownTime
		{
			get
			{
				// Any value outside 0 to 2 gives the fastest rate, 0.035 seconds.
				switch(m_GameState.ShotRate)
				{
					case 0:
						return 0.4f;
					case 1:
						return 0.2f;
					case 2:
						return 0.09f;
					case 3:
					default:
						return 0.035f;
				}
			}
		}
		
		public SpreadShot() : base ()
		{
			Description = "Shoots in a spread fashion.";
			IsEquipped = null;
			ItemName = "Spread Shot";
			Type = ItemType.Wieldable;
			Quantity = 15;
			SheetTextureName = "SpreadShot";
			LowAmmoWarningThreshold = 3;
		}

		private int ProjectileDamage
		{
			get
			{
				// Each level adds 10 damage. Any value other than 0 or 1 gives 30.
				switch(m_GameState.ShotDamage)
				{
					case 0:
						return 10;
					case 1:
						return 20;
					case 2:
					default:
						return 30;
				}
			}
		}

		private float ProjectileRange
		{
			get
			{
				// Range is a multiple of tile width. Any value outside 0 to 2 gives 14 tiles.
				switch(m_GameState.ShotRange)
				{
					case 0:
						return Tile.SIZE.X * 6f;
					case 1:
						return Tile.SIZE.X * 8.5f;
					case 2:
						return Tile.SIZE.X * 11.5f;
					case 3:
					default:
						return Tile.SIZE.X * 14f;
				}
			}
		}

		public override void OnPeriodicFire(FireEventArgs e)
		{
			DecrementQuantity();

			// middle bullet
			PistolBullet bullet = ObjectPool.Take<PistolBullet>();
			bullet.Damage = ProjectileDamage;
			bullet.DistanceLimit = ProjectileRange;
			bullet.Entity.Position = e.MuzzlePosition;
			bullet.Entity.Velocity = GameUtilities.VectorFromDirection(e.MuzzleDirection) * BULLET_VELOCITY;
			// Bullets are added to the player object, unlike RockGun's rock, which goes to the
			// player's parent.
			m_Player.Add(bullet);

			// side bullet 1
			PistolBullet bulletUp = ObjectPool.Take<PistolBullet>();
			bulletUp.Damage = ProjectileDamage;
			bulletUp.DistanceLimit = ProjectileRange;
			bulletUp.Entity.Position = e.MuzzlePosition;
			// The side bullets copy the middle velocity and add 300 across the aim axis; with a
			// middle velocity of (1800, 0), they get (1800, -300) and (1800, 300).
			bulletUp.Entity.Velocity = bullet.Entity.Velocity;
			if (e.MuzzleDirection == FacingDirection.Right || e.MuzzleDirection == FacingDirection.Left)
				bulletUp.Entity.Velocity.Y -= SIDE_VELOCITY;
			else
				bulletUp.Entity.Velocity.X -= SIDE_VELOCITY;
			m_Player.Add(bulletUp);

			// side bullet 2
			PistolBullet bulletDn = ObjectPool.Take<PistolBullet>();
			bulletDn.Damage = ProjectileDamage;
			bulletDn.DistanceLimit = ProjectileRange;
			bulletDn.Entity.Position = e.MuzzlePosition;
			bulletDn.Entity.Velocity = bullet.Entity.Velocity;
			if (e.MuzzleDirection == FacingDirection.Right || e.MuzzleDirection == FacingDirection.Left)
				bulletDn.Entity.Velocity.Y += SIDE_VELOCITY;
			else bulletDn.Entity.Velocity.X += SIDE_VELOCITY;
			m_Player.Add(bulletDn);

			float pitch = RandomUtilities.Between(-0.1f, 0.1f);
			// The random value picks which shot sound plays. All three sounds share the pitch
			// offset drawn above.
			int rand = RandomUtilities.Between(1, 3);
			switch(rand)
			{
				case 1:
					m_Player.SoundBank.Play("PistolShot1", 1f, pitch);
					break;
				case 2:
					m_Player.SoundBank.Play("PistolShot2", 1f, pitch);
					break;
				case 3:
					m_Player.SoundBank.Play("PistolShot3", 1f, pitch);
					break;
			}

			MuzzleFlash flash = ObjectPool.Take<MuzzleFlash>();
			m_Player.Add(flash);
			flash.Center = e.MuzzlePosition;
			flash.FaceToward(e.MuzzleDirection);
			flash.AdjustForFacingDirection();
			flash.MirrorRandomly();
			flash.EntityToTrack = m_Player.Entity;
			// Only the middle bullet is moved back, by 0.4 to 1 frames of its travel, so the side
			// bullets start exactly at the muzzle.
			bullet.Entity.Position -= bullet.Entity.Velocity * e.GameTime.Dt() * RandomUtilities.Between(0.4f, 1f);

			RemoveFromInventoryIfEmpty();
		}
	}
}
