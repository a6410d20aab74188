/*
 * Horizontal text alignment options; Left is the default zero value.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public enum TextHorizontalAlignment {
		Left,
		Center,
		Right,
	}
}
