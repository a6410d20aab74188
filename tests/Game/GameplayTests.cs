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

        private GameStateComponent StartNewGame()
        {
            if (m_Fixture.Screen<MainMenuScreen>() == null)
                m_Fixture.Game.ScreenManager.TransitionTo(new MainMenuScreen(m_Fixture.Game.ScreenManager));
            m_Fixture.RunFrames(2);
            DebugSettings.MapSeed = 3;
            GameFixture.Invoke(m_Fixture.Screen<MainMenuScreen>(), "StartGame_Click");
            DebugSettings.MapSeed = null;
            m_Fixture.RunFrames(40);
            Assert.NotNull(m_Fixture.Screen<GameplayScreen>());
            return m_Fixture.Game.RootGameObject.Find<GameStateComponent>();
        }

        private static T[] All<T>(GameObject root) where T : GameObject
        {
            var found = new System.Collections.Generic.List<T>();
            var pending = new System.Collections.Generic.Stack<GameObject>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                GameObject current = pending.Pop();
                if (current is T)
                    found.Add((T)current);
                foreach (GameObject child in current.Children)
                    pending.Push(child);
            }
            return found.ToArray();
        }

        [Fact]
        public void ThePlayerStandsOnFloorsAndIsStoppedByWalls()
        {
            GameStateComponent state = StartNewGame();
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
            GameStateComponent state = StartNewGame();
            Player player = state.Player;

            // Contact damage from the first enemy the world holds.
            Enemy enemy = All<Enemy>(state.World).First(e => !(e is FireBarnacle));
            int health = state.Health;
            player.Entity.Position = enemy.ContactDamageEntity.Position;
            m_Fixture.RunFrames(3);
            Assert.True(state.Health < health, "no contact damage from " + enemy.Name);

            // A bullet fired at a closed door opens it.
            Door1 door = All<Door1>(state.World).First(d => !d.IsOpen);
            var bullet = ObjectPool.Take<PistolBullet>();
            door.Parent.Add(bullet);
            bullet.Entity.Position = door.MainEntity.Position + new Vector2(door.Side == DoorSide.Left ? -150 : 150, 40);
            bullet.Entity.Velocity = new Vector2(door.Side == DoorSide.Left ? 1500 : -1500, 0);
            m_Fixture.RunFrames(10);
            Assert.True(door.IsOpen);
        }
    }
}
