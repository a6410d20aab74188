/*
 * Which channel of a lit sprite is meant: color or normal.
 */
namespace TalneTix.GameFramework {
	public enum LitSpriteChannel {
		Color,
		Normal,
	}
}
