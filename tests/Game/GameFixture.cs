using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    /// <summary>
    /// One running GameMain for the tests of the "Game" collection (the game keeps static state,
    /// so only one is made): started from the test output folder, like the game from its own,
    /// with the save file in a fresh home folder.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly GameMain Game;
        public readonly string Home;
        /// <summary>The screens that were up after the first frames.</summary>
        public readonly GameObject[] FirstScreens;

        public GameFixture()
        {
            Home = Path.Combine(Path.GetTempPath(), "MetroidGameTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game = new GameMain();
            RunFrames(3);
            FirstScreens = new List<GameObject>(Game.ScreenManager.Screens.Children).ToArray();
        }

        public void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        public T Screen<T>() where T : GameObject
        {
            foreach (GameObject screen in Game.ScreenManager.Screens.Children)
                if (screen is T)
                    return (T)screen;
            return null;
        }

        /// <summary>Calls one of the object's own handlers, as its menu or key would.</summary>
        public static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(target, args);
        }

        /// <summary>
        /// Calls the object's input handler for a frame in which the keys were just pressed.
        /// </summary>
        public void Press(object target, params Keys[] keys)
        {
            var context = new InputContext
            {
                CurrentKeyboardState = new KeyboardState(keys),
                LastKeyboardState = new KeyboardState(),
                CurrentGamePadStates = new GamePadState[4],
                LastGamePadStates = new GamePadState[4],
                CurrentGameTime = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60)),
            };
            Invoke(target, "HandleInput", context);
        }

        public static T[] All<T>(GameObject root) where T : GameObject
        {
            var found = new List<T>();
            var pending = new Stack<GameObject>();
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

        /// <summary>New Game from the main menu, on a fixed seed, run into gameplay.</summary>
        public GameStateComponent StartNewGame()
        {
            if (Screen<MainMenuScreen>() == null)
                Game.ScreenManager.TransitionTo(new MainMenuScreen(Game.ScreenManager));
            RunFrames(2);
            DebugSettings.MapSeed = 3;
            Invoke(Screen<MainMenuScreen>(), "StartGame_Click");
            DebugSettings.MapSeed = null;
            RunFrames(40);
            Assert.NotNull(Screen<GameplayScreen>());
            return Game.RootGameObject.Find<GameStateComponent>();
        }

        public void Dispose()
        {
            Game.Dispose();
            Directory.Delete(Home, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
