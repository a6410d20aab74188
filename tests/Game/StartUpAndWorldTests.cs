/*
 * Runs the game through the shared GameFixture to check start-up and world generation. The world
 * tests set the static DebugSettings.MapSeed and clear WorldBuilder. Through BuildWorld they then
 * call the menu's non-public SetUpNewGame, and afterwards they inspect the room grid of the World
 * left in the game state. MapSeed is static state shared between tests, so the tests set it back
 * to null when they finish. The "Game" collection keeps these tests from running in parallel with
 * the other tests in that collection.
 */
using System.Collections.Generic;
using System.Linq;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class StartUpAndWorldTests
    {
        private readonly GameFixture m_Fixture;

        public StartUpAndWorldTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void GameStartsOnTheMainMenu()
        {
            Assert.Single(m_Fixture.FirstScreens);
            Assert.IsType<MainMenuScreen>(m_Fixture.FirstScreens[0]);
            Assert.NotNull(m_Fixture.Game.RootGameObject.Find<SoundBankComponent>());
            Assert.NotNull(m_Fixture.Game.RootGameObject.Find<SpriteBankComponent>());
        }

        [Fact]
        public void NewGameBuildsAWorldWithACriticalPathAWinRoomAndItemRooms()
        {
            // Reuses the main menu the fixture already has on screen, or otherwise makes a fresh
            // one on the game's screen manager. Either way, GameState supplies the component that
            // the new world is written into.
            var menu = m_Fixture.Screen<MainMenuScreen>() ?? new MainMenuScreen(m_Fixture.Game.ScreenManager);
            GameStateComponent gameState = menu.GameState();
            for (int seed = 1; seed <= 6; seed++)
            {
                DebugSettings.MapSeed = seed;
                WorldBuilder.Clear();
                World world = BuildWorld(menu, gameState);

                // World.Rooms is a grid with null cells where no room sits, so nulls are filtered
                // out before counting. The range 10 to 60 must hold for each of seeds 1 through 6.
                List<Room> rooms = world.Rooms.Cast<Room>().Where(r => r != null).ToList();
                Assert.InRange(rooms.Count, 10, 60);
                Room start = rooms.Single(r => r.Definition.IsStartingRoom);
                Assert.Single(rooms, r => r.Definition.IsWinRoom);
                Assert.Contains(rooms, r => r.Definition.IsItemRoom);
                // The player starts inside the starting room.
                Assert.Same(start, world.GetRoomFromPixel(gameState.Player.Position));
                // Every door half is paired with the other half across the seam.
                foreach (Room room in rooms)
                {
                    foreach (Door1 door in room.Tiles.Cast<Tile>().OfType<Door1>())
                    {
                        // For a left half the partner is the tile one column to the right, and for
                        // any other side it is one column to the left. In both cases the partner
                        // must also be a Door1.
                        Tile partner = door.GetNeighbor(door.Side == DoorSide.Left ? 1 : -1, 0);
                        Assert.IsType<Door1>(partner);
                    }
                }
            }
            // Seed 94 leaves room only for the vertical win corridor; its rooms take vertical
            // win layouts.
            DebugSettings.MapSeed = 94;
            WorldBuilder.Clear();
            Room[] winRooms = BuildWorld(menu, gameState).Rooms.Cast<Room>().Where(r => r != null && r.Definition.IsWinRoom).ToArray();
            Assert.Contains(winRooms, r => r.ScrollType == ScrollingType.Vertical);
            // Every win room keeps its own definition's scroll type, so the vertical win corridor
            // never carries a horizontal layout.
            Assert.All(winRooms, r => Assert.Equal(r.ScrollType, r.Definition.ScrollType));
            DebugSettings.MapSeed = null;
        }

        [Fact]
        public void TheSameSeedBuildsTheSameWorld()
        {
            var menu = m_Fixture.Screen<MainMenuScreen>() ?? new MainMenuScreen(m_Fixture.Game.ScreenManager);
            GameStateComponent gameState = menu.GameState();
            var layouts = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                DebugSettings.MapSeed = 1234;
                WorldBuilder.Clear();
                World world = BuildWorld(menu, gameState);
                // Each room is reduced to its grid position, definition name and chosen object
                // layer, joined in the grid's enumeration order. Any change in placement, room
                // choice or layer variant therefore makes the two strings differ.
                layouts.Add(string.Join(";", world.Rooms.Cast<Room>().Where(r => r != null)
                    .Select(r => r.GridPosition + r.Definition.Name + r.ObjectLayerIndex)));
            }
            DebugSettings.MapSeed = null;
            Assert.Equal(layouts[0], layouts[1]);
        }

        /// <summary>
        /// New Game's own set-up, retried on the generator's failures as the menu's New Game does.
        /// </summary>
        private static World BuildWorld(MainMenuScreen menu, GameStateComponent gameState)
        {
            // Attempts 0 through 19 are caught and retried. The exception filter requires attempt
            // < 20, so a failure on attempt 20 is not caught and reaches the test.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    // A failure inside the set-up is caught as TargetInvocationException, the
                    // wrapper that reflection puts around an exception thrown by an invoked
                    // method.
                    GameFixture.Invoke(menu, "SetUpNewGame", false);
                    return gameState.World;
                }
                catch (System.Reflection.TargetInvocationException) when (attempt < 20)
                {
                }
            }
        }
    }
}
