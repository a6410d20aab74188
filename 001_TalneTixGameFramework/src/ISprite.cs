/*
 * A positionable sprite with a current animation, flip flags and a quarter-turn rotation flag.
 */
namespace TalneTix.GameFramework {
	public interface ISprite : I2dPositionable {
		SpriteAnimation CurrentAnimation { get; set; }
		bool FlipHorizontally { get; set; }
		bool FlipVertically { get; set; }
		bool Rotate90Clockwise { get; set; }
	}
}
