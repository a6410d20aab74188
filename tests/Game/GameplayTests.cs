using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    /// <summary>
    /// New Game from the main menu, then the game's own update loop, frame by frame.
    /// </summary>
    [Collection("Game")]
    public class GameplayTests
    {
        private readonly GameFixture m_Fixture;

        public GameplayTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void ThePlayerStandsOnFloorsAndIsStoppedByWalls()
        {
            GameStateComponent state = m_Fixture.StartNewGame();
            Player player = state.Player;
            Room start = state.World.GetRoomFromPixel(player.Position);

            m_Fixture.RunFrames(20);
            Assert.True(player.IsOnGround());
            Assert.Same(start, state.World.GetRoomFromPixel(player.Position));

            // Into the wall above the left passage: the player ends up beside it, not in it.
            Vector2 wall = start.GetTilePosition(0, 3) + Tile.SIZE / 2;
            player.Entity.Position = wall + new Vector2(Tile.SIZE.X, 0);
            player.Entity.Velocity = new Vector2(-2000, 0);
            m_Fixture.RunFrames(3);
            Assert.True(player.Entity.Box.TopLeft.X >= start.GetTilePosition(1, 0).X - 1);
        }

        [Fact]
        public void EnemiesHurtOnContactAndBulletsOpenDoors()
        {
            GameStateComponent state = m_Fixture.StartNewGame();
            Player player = state.Player;

            // Contact damage from the first enemy the world holds.
            Enemy enemy = GameFixture.All<Enemy>(state.World).First(e => !(e is FireBarnacle));
            int health = state.Health;
            player.Entity.Position = enemy.ContactDamageEntity.Position;
            m_Fixture.RunFrames(3);
            Assert.True(state.Health < health, "no contact damage from " + enemy.Name);

            // A bullet fired at a closed door opens it.
            Door1 door = GameFixture.All<Door1>(state.World).First(d => !d.IsOpen);
            var bullet = ObjectPool.Take<PistolBullet>();
            door.Parent.Add(bullet);
            bullet.Entity.Position = door.MainEntity.Position + new Vector2(door.Side == DoorSide.Left ? -150 : 150, 40);
            bullet.Entity.Velocity = new Vector2(door.Side == DoorSide.Left ? 1500 : -1500, 0);
            m_Fixture.RunFrames(10);
            Assert.True(door.IsOpen);
        }
    }
}
