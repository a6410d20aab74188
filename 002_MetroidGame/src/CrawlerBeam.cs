/*
 * A wieldable beam item that starts with ten shots. Each periodic fire spends one shot and takes a
 * ball from ObjectPool. It sets the ball's damage, range, position and velocity, adds it to the
 * player's parent and picks a crawl direction. It then plays a launch sound and pulls the ball
 * back, and the item leaves the inventory once empty. Shot delay and range scale with the game
 * state's ShotRate and ShotRange levels.
 */
using System;
using System.Linq;

using TalneTix;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class CrawlerBeam : Item
    {
        public override float CooldownTime
        {
            get 
            {
                // ShotRate 0, 1 and 2 give delays of 0.4, 0.2 and 0.09 seconds. Any other value,
                // including a negative one, falls to the fastest delay of 0.035.
                switch ( m_GameState.ShotRate )
                {
                    case 0:
                        return 0.4f;
                    case 1:
                        return 0.2f;
                    case 2:
                        return 0.09f;
                    default:
                        return 0.035f;
                }
            }
        }

        public CrawlerBeam()
        {
            Description = "Clings to the scenery.";
            IsEquipped = null;
            ItemName = "Crawler Beam";
            Type = ItemType.Wieldable;
            Quantity = 10;
            SheetTextureName = "CrawlerBeamPickup";
            LowAmmoWarningThreshold = 3;
        }

        public override void OnPeriodicFire(FireEventArgs e)
        {
            DecrementQuantity();

            // Balls can come back from the pool already used, so every value the ball needs is
            // assigned here after taking it.
            CrawlerBeamBall ball = ObjectPool.Take<CrawlerBeamBall>();
            ball.Damage = ProjectileDamage;
            ball.DistanceLimit = ProjectileRange;
            ball.Entity.Position = e.MuzzlePosition;
            ball.Velocity = BALL_VELOCITY;
            // Velocity keeps the scalar speed, while the entity gets the muzzle direction's vector
            // scaled by that same 800.
            ball.Entity.Velocity = GameUtilities.VectorFromDirection(e.MuzzleDirection) * BALL_VELOCITY;

            m_Player.Parent.Add(ball);

            // Up and Down fix the crawl direction, while Right and Left flip it by IsFacingLeft.
            // Any other direction leaves CrawlDirection as it already was.
            switch (e.MuzzleDirection)
            {
                case FacingDirection.Up:
                    ball.CrawlDirection = CrawlHandler.Direction.Counterclockwise;
                    break;
                case FacingDirection.Down:
                    ball.CrawlDirection = CrawlHandler.Direction.Clockwise;
                    break;
                case FacingDirection.Right:
                    if ( m_Player.IsFacingLeft() ) ball.CrawlDirection = CrawlHandler.Direction.Clockwise;
                    else ball.CrawlDirection = CrawlHandler.Direction.Counterclockwise;
                    break;
                case FacingDirection.Left:
                    if ( m_Player.IsFacingLeft() ) ball.CrawlDirection = CrawlHandler.Direction.Counterclockwise;
                    else ball.CrawlDirection = CrawlHandler.Direction.Clockwise;
                    break;
            }

            m_Player.SoundBank.Play("CrawlerBeamLaunch");

            // Avoid inadvertantly jumping into the ball
            ball.Entity.Position -= ball.Entity.Velocity * e.GameTime.Dt() * 5f;

            // This comes after the launch, so the final shot still fires before the item is
            // removed.
            RemoveFromInventoryIfEmpty();
        }

        private int ProjectileDamage { get { return 30; } }

        private float ProjectileRange
        {
            get 
            { 
                // Example: ShotRange 0 gives Tile.SIZE.X * 15, which is fifteen tiles' width. Any
                // value outside 0 to 2 gives thirty.
                switch ( m_GameState.ShotRange )
                {
                    case 0:
                        return Tile.SIZE.X * 15;
                    case 1:
                        return Tile.SIZE.X * 20;
                    case 2:
                        return Tile.SIZE.X * 25;
                    default:
                        return Tile.SIZE.X * 30;
                }
            }
        }

        private const float BALL_VELOCITY = 800f;
    }
}
