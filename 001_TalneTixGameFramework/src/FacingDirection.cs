/*
 * Eight facings, ordered counterclockwise starting from Up.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public enum FacingDirection {
		Up,
		UpperLeft,
		Left,
		LowerLeft,
		Down,
		LowerRight,
		Right,
		UpperRight,
	}
}
