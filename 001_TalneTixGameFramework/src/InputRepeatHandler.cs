/*
 * Turns a held input into repeated command calls, much like keyboard auto-repeat. UpdateInput must
 * be called once per frame with the current key state. It runs the action on the press, again
 * after InitialDelay seconds, and then every RepeatInterval seconds while the keys stay held.
 */
using System;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public class InputRepeatHandler {
		public Action CommandAction;
		public float InitialDelay = 0.4f;
		public float RepeatInterval = 0.1f;
		private float m_RepeatTimeRemaining = float.MaxValue;
		private bool m_LastCommandKeysState;

		public InputRepeatHandler() {
		}

		public void UpdateInput(GameTime gameTime, bool areCommandKeysDown) {
			if (areCommandKeysDown == false) {
				// float.MaxValue keeps the countdown from firing until a fresh press sets
				// InitialDelay.
				m_RepeatTimeRemaining = float.MaxValue;
				m_LastCommandKeysState = false;
				return;
			}

			if (areCommandKeysDown && m_LastCommandKeysState == false) {
				DoAction();
				m_RepeatTimeRemaining = InitialDelay;
			}

			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
			m_RepeatTimeRemaining -= elapsedSeconds;

			if (m_RepeatTimeRemaining <= 0) {
				// Adding rather than assigning carries the overshoot forward: a frame that ends at
				// -0.02 with a 0.1 interval leaves 0.08 until the next repeat. It fires at most
				// once per frame.
				m_RepeatTimeRemaining += RepeatInterval;
				DoAction();
			}

			m_LastCommandKeysState = areCommandKeysDown;
		}

		private void DoAction() {
			if (CommandAction != null) {
				CommandAction();
			}
		}
	}
}
