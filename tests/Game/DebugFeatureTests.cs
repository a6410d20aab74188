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
            int? reported = -5;
            seed.OnChanged = value => reported = value;

            Assert.Null(seed.Value);
            seed.Increment();
            Assert.Equal(0, seed.Value);
            Assert.Equal(0, reported);
            seed.Increment();
            seed.Increment();
            seed.Increment();
            Assert.Equal(2, seed.Value);
            seed.Value = 0;
            seed.Decrement();
            Assert.Null(seed.Value);
            Assert.Null(reported);
            menu.Remove();
        }

        [Fact]
        public void TheTestWorldIsFiveRoomsOfTheSearchedName()
        {
            if (m_Fixture.Screen<MainMenuScreen>() == null)
                m_Fixture.Game.ScreenManager.TransitionTo(new MainMenuScreen(m_Fixture.Game.ScreenManager));
            m_Fixture.RunFrames(2);
            MainMenuScreen main = m_Fixture.Screen<MainMenuScreen>();

            GameFixture.Invoke(main, "SetUpNewGame", true);

            Room[] rooms = main.GameState().World.Rooms.Cast<Room>().Where(r => r != null).ToArray();
            Assert.Equal(5, rooms.Length);
            Assert.All(rooms, r => Assert.Contains(DebugSettings.TestMapRoomSearch, r.Definition.Name + r.Definition.CorridorType.Name));
            Assert.All(rooms, r => Assert.Equal(0, r.GridPosition.Y));
        }
    }
}
