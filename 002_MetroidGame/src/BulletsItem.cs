/*
 * Defines the starting weapon item. Each periodic fire takes a bullet and a muzzle flash from the
 * object pool, adds them to the player and plays one of three shot sounds at a random pitch.
 * Damage, range and cooldown are not stored. They are recomputed on each read from rank fields in
 * the shared game state, so a rank change applies to the very next shot.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
	public class BulletsItem : Item
	{
		#region Constructors

		public BulletsItem()
		{
			this.Description = "Good for shooting things.";
			this.IsEquipped = null;
			this.ItemName = "Bullets";
			this.Type = ItemType.Wieldable;

			this.Quantity = 50;

			this.SheetTextureName = "ItemPickups_0000";
			this.ItemDropInset = new Rectangle(12, 22, 42, 20);
		}

		#endregion

		#region Overrides / Implementations

		public override void OnPeriodicFire(FireEventArgs e)
		{
			{
				// The bullet's velocity is the muzzle direction vector scaled by BULLET_VELOCITY.
				PistolBullet bullet = ObjectPool.Take<PistolBullet>();
				bullet.Damage = this.ProjectileDamage;
				bullet.DistanceLimit = this.ProjectileRange;
				bullet.Entity.Position = e.MuzzlePosition;
				bullet.Entity.Velocity = GameUtilities.VectorFromDirection(e.MuzzleDirection) * BulletsItem.BULLET_VELOCITY;
				m_Player.Add(bullet);


				float pitch = RandomUtilities.Between(-0.1f, 0.1f);
				// The dice value selects one of three shot samples, and every sample gets a pitch
				// offset in the -0.1 to 0.1 range.
				int dice = RandomUtilities.Between(1, 3);
				switch (dice)
				{
					case 1:
						m_Player.SoundBank.Play("PistolShot1", volume: 1f, pitch: pitch);
						break;

					case 2:
						m_Player.SoundBank.Play("PistolShot2", volume: 1f, pitch: pitch);
						break;

					case 3:
						m_Player.SoundBank.Play("PistolShot3", volume: 1f, pitch: pitch);
						break;
				}

				MuzzleFlash flash = ObjectPool.Take<MuzzleFlash>();
				m_Player.Add(flash);
				flash.Center = e.MuzzlePosition;
				flash.FaceToward(e.MuzzleDirection);
				flash.AdjustForFacingDirection();
				flash.MirrorRandomly();
				// After this the bullet is pulled back along its velocity by 40 to 100 percent of
				// one frame's travel. For example, a 1/60 s frame gives 1800/60 * 0.4..1, which is
				// 12 to 30 units.
				flash.EntityToTrack = m_Player.Entity;

				// hackish... move backwards
				bullet.Entity.Position -= bullet.Entity.Velocity * e.GameTime.Dt() * RandomUtilities.Between(0.4f, 1f);
			}
		}

		#endregion

		#region Methods

		private int ProjectileDamage
		{
			get
			{
				// Rank 0 gives 8 and rank 1 gives 10. Every other value, including negatives,
				// falls to the default of 20.
				switch (m_GameState.ShotDamage)
				{
					case 0: return 8;
					case 1: return 10;
					default: return 20;
				}
			}
		}

		private float ProjectileRange
		{
			get
			{
				// The range is a number of tile widths: 6, 8.5, 11.5, and 14 for rank 3 and
				// anything outside 0 to 2.
				switch (m_GameState.ShotRange)
				{
					case 0: return Tile.SIZE.X * 6f;
					case 1: return Tile.SIZE.X * 8.5f;
					case 2: return Tile.SIZE.X * 11.5f;
					default: return Tile.SIZE.X * 14f;
				}
			}
		}

		#endregion

		#region Public Members

		public override float CooldownTime
		{
			get
			{
				// Seconds between shots: 0.4, 0.2, 0.09 and 0.035. That is about 2.5, 5, 11 and 28
				// shots per second; unknown ranks use the fastest.
				switch (m_GameState.ShotRate)
				{
					case 0: return 2f / 5f;
					case 1: return 1f / 5f;
					case 2: return 0.09f;
					case 3: default: return 0.035f;
				}
			}
		}

		private const float BULLET_VELOCITY = 1800f;

		#endregion
	}
}
