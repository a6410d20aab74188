/*
 * Identifies the left, middle and right mouse buttons.
 */
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework {
	public enum MouseButton {
		Left,
		Middle,
		Right,
	};
}
