using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// There is a static coroutine to manage all the coroutines in the game
    /// </summary>
    public static class CoroutineManager
    {
        /// <summary>
        /// Should coroutines in that go through the manager be updated
        /// </summary>
        public static bool IsActive = true;

        /// <summary>
        /// Reference to the locator
        /// </summary>
        internal static Locator Locator;

        /// <summary>
        /// Called by locator, updates coroutines as they wait, and then steps through them one step at a time
        /// </summary>
        /// <param name="gameTime">Game Time object</param>
        internal static void Update(GameTime gameTime)
        {
            // When inactive, every coroutine freezes, including its wait timers.
            if (!IsActive) return;
            foreach (var coroutine in Locator.ActiveCoroutines)
            {
                // if the coroutine wants us to wait, wait till the wait condition is done, then proceed
                if (coroutine.IsStarted && !coroutine.IsPaused)
                {
                    // A seconds wait and a frames wait run side by side, and both must reach zero
                    // before the coroutine steps.
                    if (coroutine.WaitSecondsRemaining > 0)
                        coroutine.WaitSecondsRemaining -= gameTime.Dt();
                    if (coroutine.WaitFramesRemaining > 0)
                        coroutine.WaitFramesRemaining--;

                    if (coroutine.WaitSecondsRemaining <= 0 && coroutine.WaitFramesRemaining <= 0)
                    {
                        // At most one step runs per coroutine per frame. A step that changes
                        // ActiveCoroutines while it is being enumerated would break the foreach.
                        coroutine.ExecuteStep();
                    }
                }
            }
        }
    }
}
