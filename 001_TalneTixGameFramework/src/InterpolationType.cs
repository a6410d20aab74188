/*
 * Four interpolation curve choices; Linear is the default zero value.
 */
namespace TalneTix.GameFramework {
	public enum InterpolationType {
		Linear,
		Decelerating,
		Accelerating,
		Cubic
	}
}
