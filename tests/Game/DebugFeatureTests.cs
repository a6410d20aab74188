/*
 * Checks debug-only features on the shared game. A seed menu item steps between unset and a
 * clamped range, and a second suspension keeps game time moving forward. An input handler turned
 * off earlier in the same dispatch gets no input, and the test world holds only rooms that match
 * the debug search.
 */
using System.Linq;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class DebugFeatureTests
    {
        private readonly GameFixture m_Fixture;

        public DebugFeatureTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void TheSeedItemStartsUnsetStepsFromZeroClampsAndStepsBackToUnset()
        {
            var menu = new ListMenu(m_Fixture.Game.RootGameObject);
            var seed = new SeedMenuItem(menu, "Random Seed: ") { MaxValue = 2 };
            // The callback never reports -5, so the later asserts can tell that a call happened.
            int? reported = -5;
            seed.OnChanged = value => reported = value;

            Assert.Null(seed.Value);
            // From unset, the first increment gives 0, not 1.
            seed.Increment();
            Assert.Equal(0, seed.Value);
            Assert.Equal(0, reported);
            seed.Increment();
            seed.Increment();
            // Three increments from 0 would reach 3, but MaxValue 2 holds the value at 2.
            seed.Increment();
            Assert.Equal(2, seed.Value);
            seed.Value = 0;
            // Decrementing from 0 returns to unset rather than -1, and the callback reports null.
            seed.Decrement();
            Assert.Null(seed.Value);
            Assert.Null(reported);
            menu.Remove();
        }

        [Fact]
        public void ASecondSuspensionFreezesTheTimeItStartsAtAndInactiveHandlersGetNoInput()
        {
            // F9 suspends, F10 resumes; the game keeps running in between.
            System.TimeSpan seen = System.TimeSpan.Zero;
            var clock = new GameObject("Clock", m_Fixture.Game.RootGameObject);
            clock.AddComponent(new UpdateableComponent(time => seen = time.TotalGameTime));
            m_Fixture.Game.IsSuspended = true;
            m_Fixture.RunFrames(2);
            // Records TotalGameTime as the clock saw it during the first suspension.
            System.TimeSpan firstSuspension = seen;
            m_Fixture.Game.IsSuspended = false;
            m_Fixture.RunFrames(5);
            m_Fixture.Game.IsSuspended = true;
            m_Fixture.RunFrames(2);
            m_Fixture.Game.IsSuspended = false;
            // By now seen holds the time from the second suspension, and after five unsuspended
            // frames it must be later than the first.
            Assert.True(seen > firstSuspension, "the second suspension went back to the first one's time");

            // A handler that an earlier handler turns off in the same frame gets no input.
            int calls = 0;
            var later = new InputHandlerComponent(context => calls++);
            // This handler on clock turns off later, which sits on a child GameObject, before
            // later is offered the input.
            clock.AddComponent(new InputHandlerComponent(context => later.IsActive = false));
            new GameObject("Later", clock).AddComponent(later);
            m_Fixture.Game.Locator.Update();
            m_Fixture.Game.InputManager.Update(new Microsoft.Xna.Framework.GameTime());
            clock.Remove();
            // later was inactive when its turn came, so its counter stays at zero.
            Assert.Equal(0, calls);
        }

        [Fact]
        public void TheTestWorldIsFiveRoomsOfTheSearchedName()
        {
            // The menu is opened only if it isn't already the current screen, and two frames let
            // the transition settle.
            if (m_Fixture.Screen<MainMenuScreen>() == null)
                m_Fixture.Game.ScreenManager.TransitionTo(new MainMenuScreen(m_Fixture.Game.ScreenManager));
            m_Fixture.RunFrames(2);
            MainMenuScreen main = m_Fixture.Screen<MainMenuScreen>();

            // Calls the private SetUpNewGame by reflection with true, the same test-world setup
            // the enemy tests use.
            GameFixture.Invoke(main, "SetUpNewGame", true);

            // Rooms is cast because it is a grid, and the null entries for empty cells are
            // dropped.
            Room[] rooms = main.GameState().World.Rooms.Cast<Room>().Where(r => r != null).ToArray();
            Assert.Equal(5, rooms.Length);
            // Each room's definition name joined to its corridor type name must contain the search
            // string, and a Y of 0 puts all five rooms in one row.
            Assert.All(rooms, r => Assert.Contains(DebugSettings.TestMapRoomSearch, r.Definition.Name + r.Definition.CorridorType.Name));
            Assert.All(rooms, r => Assert.Equal(0, r.GridPosition.Y));
        }
    }
}
