/*
 * A wieldable ammo item that fires pooled pistol bullets. Each periodic fire spends one round and
 * spawns a bullet whose damage and range depend on the game state's shot upgrades. It also plays
 * one of three shot sounds at a jittered pitch and attaches a muzzle flash. The shot-rate upgrade
 * sets the cooldown between shots, and the item takes itself out of the inventory once it is
 * empty.
 */
namespace MetroidGame
{
    using Microsoft.Xna.Framework;
    using TalneTix.GameFramework;

    public class ChainBullets : Item
    {
        private const float BULLET_VELOCITY = 1800f;

        public override float CooldownTime 
        {
            // Shot rate 0 gives 0.1 s between shots, about 10 shots a second. Any other value
            // gives 0.035 s, about 28 a second.
            get { return m_GameState.ShotRate == 0 ? 0.100f : 0.035f; }
        }

        private int ProjectileDamage
        {
            get 
            {
                // Damage rises by 10 per level. Any level above 2 falls into the default and stays
                // at 30.
                switch (m_GameState.ShotDamage)
                {
                    case 0: return 10;
                    case 1: return 20;
                    case 2: default: return 30;
                }
            }
        }

        private float ProjectileRange
        {
            get
            {
                // Range is measured in tile widths: 8.5, 11.5 or 14. Unknown levels fall to the
                // longest.
                switch (m_GameState.ShotRange)
                {
                    case 0: return Tile.SIZE.X * 8.5f;
                    case 1: return Tile.SIZE.X * 11.5f;
                    case 2: default: return Tile.SIZE.X * 14f;
                }
            }
        }

        public ChainBullets()
        {
            Description = "Rapid-fire ammo.";
            IsEquipped = null;
            ItemName = "Chain Bullets";
            Type = ItemType.Wieldable;
            Quantity = 50;
            SheetTextureName = "ChainBullets_0000";
            LowAmmoWarningThreshold = 10;
        }

        public override void OnPeriodicFire(FireEventArgs e)
        {
            // The round is spent before the bullet is built, and the empty check waits until the
            // end, so the last round still fires before the item is removed.
            DecrementQuantity();

            var bullet = ObjectPool.Take<PistolBullet>();
            bullet.Damage = ProjectileDamage;
            bullet.DistanceLimit = ProjectileRange;
            bullet.Entity.Position = e.MuzzlePosition;
            // Unit direction vector scaled by BULLET_VELOCITY.
            bullet.Entity.Velocity =
                GameUtilities.VectorFromDirection(e.MuzzleDirection) * 
                BULLET_VELOCITY;
            m_Player.Add(bullet);

            // Pitch jitters by up to 0.1 either way, and one of the three sound variants is
            // picked.
            float pitch = RandomUtilities.Between(-0.1f, 0.1f);
            int soundNum = RandomUtilities.Between(1, 3);
            switch (soundNum)
            {
                case 1: 
                    m_Player.SoundBank.Play("PistolShot1", 1, pitch);
                    break;
                case 2:
                    m_Player.SoundBank.Play("PistolShot2", 1, pitch);
                    break;
                case 3:
                    m_Player.SoundBank.Play("PistolShot3", 1, pitch);
                    break;
            }

            var muzzleFlash = ObjectPool.Take<MuzzleFlash>();
            m_Player.Add(muzzleFlash);
            muzzleFlash.Center = e.MuzzlePosition;
            muzzleFlash.FaceToward(e.MuzzleDirection);
            muzzleFlash.AdjustForFacingDirection();
            muzzleFlash.MirrorRandomly();
            muzzleFlash.EntityToTrack = m_Player.Entity;
            // Pulls the bullet back along its path by 40–100% of one frame's travel, so rapid
            // shots do not all appear at exactly the muzzle. At dt = 1/60 one frame of travel is
            // 30 pixels, so the pull-back is between 12 and 30 pixels.
            bullet.Entity.Position -= 
                 bullet.Entity.Velocity * 
                e.GameTime.Dt() * 
                RandomUtilities.Between(0.4f, 1f);

            RemoveFromInventoryIfEmpty();
        }
    }
}
