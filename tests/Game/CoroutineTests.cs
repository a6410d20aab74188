/*
 * Drives coroutines by hand, one sixtieth of a second per update, to check that a step function's
 * commands run in order and on time: wait frames, jump, wait seconds and stop. It also checks that
 * a coroutine starts without an owning GameObject.
 */
using System.Collections.Generic;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Game
{
    [Collection("Game")]
    public class CoroutineTests
    {
        private readonly GameFixture m_Fixture;

        public CoroutineTests(GameFixture fixture)
        {
            m_Fixture = fixture;
        }

        private class Stepper : GameObject
        {
            /// <summary>
            /// Its initializer leaves this null, yet the test calls Start on it right after
            /// constructing a Stepper, so the test depends on construction having assigned it.
            /// </summary>
            public Coroutine c_Steps = null;
            public List<int> Log = new List<int>();

            public Stepper(GameObject parent) : base("Stepper", parent)
            {
            }

            /// <summary>
            /// Receives the current step number; the Goto skips step 2, and step 4 falls through to
            /// the default Stop.
            /// </summary>
            private Command Steps(int step)
            {
                Log.Add(step);
                switch (step)
                {
                    case 0: return Command.WaitFrames(3);
                    case 1: return Command.Goto(3);
                    case 3: return Command.WaitSeconds(0.1f);
                    default: return Command.Stop();
                }
            }
        }

        /// <summary>One coroutine update of a 60th of a second, as GameBase runs it each frame.</summary>
        private void Update(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                m_Fixture.Game.Locator.Update();
                // Total time stays zero, so only the elapsed sixtieth counts toward waits.
                CoroutineManager.Update(new Microsoft.Xna.Framework.GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1.0 / 60)));
            }
        }

        [Fact]
        public void ACoroutineOfNoGameObjectStarts()
        {
            var coroutine = new Coroutine(step => Command.Stop());
            coroutine.Start();
            Assert.True(coroutine.IsRunning());
        }

        [Fact]
        public void CoroutinesWaitFramesJumpWaitSecondsAndStop()
        {
            var stepper = new Stepper(m_Fixture.Game.RootGameObject);
            stepper.c_Steps.Start();
            Assert.Equal(new[] { 0 }, stepper.Log);

            Update(3);
            // Three updates end the three-frame wait, and the Goto has already run step 3 by the
            // end of those updates.
            Assert.Equal(new[] { 0, 1, 3 }, stepper.Log);
            Update(4);
            Assert.Equal(new[] { 0, 1, 3 }, stepper.Log);
            Update(4);
            // Eight updates make about 0.133 s, past the 0.1 s wait, whereas four made only about
            // 0.067 s; so step 4 runs now and stops the coroutine.
            Assert.Equal(new[] { 0, 1, 3, 4 }, stepper.Log);
            Assert.False(stepper.c_Steps.IsRunning());
            // Detaches the stepper from the shared root.
            stepper.Remove();
        }
    }
}
