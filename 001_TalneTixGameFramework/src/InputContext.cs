using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// <para>
    /// The <see cref="InputContext"/> class provides
    /// utility functions for checking mouse, keyboard and gamepad
    /// input.
    /// </para>
    /// <para>
    /// Use these utility functions instead of XNA's built-in
    /// ones to speed up input checking.
    /// </para>
    /// </summary>
    public class InputContext
    {
        #region Public Static Fields

        public static InputContext Empty;

        #endregion
        #region Public Fields

        public GamePadState[] CurrentGamePadStates;
        public MouseState CurrentMouseState;
        public KeyboardState CurrentKeyboardState;
        public GamePadState[] LastGamePadStates;
        public MouseState LastMouseState;
        public KeyboardState LastKeyboardState;
        public GameTime CurrentGameTime;
        /// <summary>
        /// At zero or below, thumbstick directions are judged by XNA's own stick buttons. Above
        /// zero, DoCustomStickCheck compares the raw stick axes against this value.
        /// </summary>
        public float StickToButtonCustomThreshold;

        #endregion
        #region Private Static Fields

        /// <summary>
        /// This list decides which buttons DoCustomStickCheck handles. Any button not listed always
        /// falls through to IsButtonDown.
        /// </summary>
        private List<Buttons> m_StickButtons = new List<Buttons> { 
            Buttons.LeftThumbstickUp, 
            Buttons.LeftThumbstickLeft, 
            Buttons.LeftThumbstickRight, 
            Buttons.LeftThumbstickDown, 
            Buttons.RightThumbstickUp, 
            Buttons.RightThumbstickLeft, 
            Buttons.RightThumbstickRight, 
            Buttons.RightThumbstickDown 
        };

        #endregion
        #region Public Methods

        /// <summary>
        /// Determines whether a key is down.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True if down, otherwise false.</returns>
        public bool IsDown(Keys key)
        {
            if (CurrentKeyboardState.IsKeyDown(key))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Determines whether a button is down for any controller.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True if down, otherwise false.</returns>
        public bool IsDown(Buttons button)
        {
            // True if any of the tracked pads has the button down.
            for(int index = 0; index < CurrentGamePadStates.Length; index++)
            {
                if (IsDown(button, (PlayerIndex)index))
                    return true;
            }

            return false;   
        }

        /// <summary>
        /// Determines whether a button is down for a controller.
        /// </summary>
        /// <returns>True if down, otherwise false.</returns>
        public bool IsDown(Buttons button, PlayerIndex? playerIndex)
        {
            // A null player index means no controller, so the answer is always false.
            if (!playerIndex.HasValue)
                return false;

            int index = (int)playerIndex.Value;

            // Check for custom stick behavior first 
            // stick check could return a value or be out of the switch scope
            var stickCheck = DoCustomStickCheck(button, CurrentGamePadStates[index]);
            // When the custom threshold applies, its answer is final. The pad's own stick-button
            // state is not consulted.
            if (stickCheck.HasValue)
                return stickCheck.Value;

            if (CurrentGamePadStates[index].IsButtonDown(button))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether a mouse button is down.
        /// </summary>
        public bool IsDown(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return (CurrentMouseState.LeftButton == ButtonState.Pressed);
                case MouseButton.Middle:
                    return (CurrentMouseState.MiddleButton == ButtonState.Pressed);
                case MouseButton.Right:
                    return (CurrentMouseState.RightButton == ButtonState.Pressed);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether a key has been pressed for a single frame.
        /// </summary>
        /// <param name="key">The key to query.</param>
        /// <returns>True if single-pressed, otherwise false.</returns>
        public bool IsSinglePress(Keys key)
        {
            // Currently down, but it was not last frame
            if (CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether a button has been pressed on a controller
        /// for a single frame.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <param name="playerIndex">The player index of the controller.</param>
        /// <returns>True if single-pressed, otherwise false.</returns>
        public bool IsSinglePress(Buttons button, PlayerIndex? playerIndex)
        {
            if (!playerIndex.HasValue)
                return false;

            int index = (int)playerIndex.Value;

            // Check for custom stick behavior first 
            // stick check could return a value or be out of the switch scope
            var stickCheck = DoCustomStickCheck(button, CurrentGamePadStates[index]);

            // If we're using sticks, return true only if the state changed from false to true
            var previousStickCheck = DoCustomStickCheck(button, LastGamePadStates[index]);
            // Both checks return a value together or neither does, since they share the button and
            // threshold. The result is true only on the frame the stick first crosses the
            // threshold.
            if (stickCheck.HasValue && previousStickCheck.HasValue)
                return stickCheck.Value && !previousStickCheck.Value;

            // Currently down, but it was not last frame
            if (CurrentGamePadStates[index].IsButtonDown(button) && LastGamePadStates[index].IsButtonUp(button))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether a button has been pressed on any controller
        /// for a single frame.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True if single-pressed, otherwise false.</returns>
        public bool IsSinglePress(Buttons button)
        {
            for (int index = 0; index < CurrentGamePadStates.Length; index++)
            {
                // Each pad is tested on its own, so a press on one pad is not cancelled by a hold
                // on another.
                if (IsSinglePress(button, (PlayerIndex)index))
                    return true;
            }

            return false;   
        }

        /// <summary>
        /// Determines whether a mouse button has been pressed for a single frame.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>True if single-pressed, otherwise false.</returns>
        public bool IsSinglePress(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                        // A single press means Pressed this frame and Released last frame. Holding
                        // the button gives true only once.
                        return (CurrentMouseState.LeftButton == ButtonState.Pressed &&
                                LastMouseState.LeftButton == ButtonState.Released);
                case MouseButton.Middle:
                        return (CurrentMouseState.MiddleButton == ButtonState.Pressed &&
                                LastMouseState.MiddleButton == ButtonState.Released);
                case MouseButton.Right:
                        return (CurrentMouseState.RightButton == ButtonState.Pressed &&
                                LastMouseState.RightButton == ButtonState.Released);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks to see which controller is pressing a button.
        /// </summary>
        /// <param name="button">The button to check.</param>
        /// <returns>Returns the index of the controller which is pressing
        /// the button, or null.</returns>
        public PlayerIndex? WhosPressing(Buttons button)
        {
            // Indices 0–3 match the four-element state arrays. The lowest pressing index wins.
            // This method ignores the custom stick threshold.
            for (int index = 0; index <= 3; index++)
            {
                if (CurrentGamePadStates[index].IsButtonDown(button))
                    return (PlayerIndex)index;
            }

            return null;
        }

        /// <summary>
        /// Updates all input.
        /// </summary>
        public void Update(GameTime gameTime, GamePadDeadZone deadZoneMode)
        {
            this.CurrentGameTime = gameTime;

            // Game Pad
            for(int index = 0; index < CurrentGamePadStates.Length; index++)
            {
                // Last must be copied before Current is refreshed. In the other order both would
                // hold the same state, and single presses would never register.
                LastGamePadStates[index] = CurrentGamePadStates[index];
                // The dead-zone mode shapes the stick values the custom threshold later reads.
                CurrentGamePadStates[index] = GamePad.GetState((PlayerIndex)index, deadZoneMode);
            }

            // Keyboard
            this.LastKeyboardState = CurrentKeyboardState;
            this.CurrentKeyboardState = Keyboard.GetState();

            // Mouse
            this.LastMouseState = CurrentMouseState;
            this.CurrentMouseState = Mouse.GetState();
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Just a plain vanilla constructor.
        /// </summary>
        public InputContext()
        {
            // There are four slots, one for each PlayerIndex value from One to Four.
            this.CurrentGamePadStates = new GamePadState[4];
            this.LastGamePadStates = new GamePadState[4];
            // Before the first Update every state is the default, with nothing pressed. After the
            // first Update, Last is still that default, so a key held at startup counts as a
            // single press on that frame.
            this.CurrentKeyboardState = new KeyboardState();
            this.LastKeyboardState = new KeyboardState();
            this.CurrentMouseState = new MouseState();
            this.LastMouseState = new MouseState();
            this.CurrentGameTime = new GameTime();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Check if we should threshold analog sticks as buttons, and do so.
        /// </summary>
        /// <param name="button">Custom button.</param>
        /// <param name="padState">Gamepad state.</param>
        /// <returns>Null indicates the stick button was not found. True if down, false if not.</returns>
        private bool? DoCustomStickCheck(Buttons button, GamePadState padState)
        {
            // Check for thumbstick button
            if (!m_StickButtons.Contains(button))
                return null;

            // Check for threshold
            if (StickToButtonCustomThreshold <= 0)
                return null;
            // Comparisons are strict. With a threshold of 0.5, a stick at exactly 0.5 does not
            // count.
            float threshold = StickToButtonCustomThreshold;

            // Do our stick checking
            switch (button)
            {
                case (Buttons.LeftThumbstickDown):
                    // XNA stick Y is positive upward, so down means Y below -threshold. For
                    // example, with a threshold of 0.5, Left.Y = -0.6 is down.
                    return (padState.ThumbSticks.Left.Y < -threshold);
                case (Buttons.LeftThumbstickLeft):
                    return (padState.ThumbSticks.Left.X < -threshold);
                case (Buttons.LeftThumbstickRight):
                    return (padState.ThumbSticks.Left.X > threshold);
                case (Buttons.LeftThumbstickUp):
                    return (padState.ThumbSticks.Left.Y > threshold);
                case (Buttons.RightThumbstickDown):
                    return (padState.ThumbSticks.Right.Y < -threshold);
                case (Buttons.RightThumbstickLeft):
                    return (padState.ThumbSticks.Right.X < -threshold);
                case (Buttons.RightThumbstickRight):
                    return (padState.ThumbSticks.Right.X > threshold);
                case (Buttons.RightThumbstickUp):
                    return (padState.ThumbSticks.Right.Y > threshold);
                // Unreachable for listed buttons, since every listed button has a case above.
                default:
                    return null;
            }
        }

        #endregion
    }
}
