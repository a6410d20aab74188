/*
 * The coordinate spaces a 2D element's position and size may use.
 */
namespace TalneTix.GameFramework {
	public enum CoordinateSystem2d {
		Homogenous,
		WorldPixel,
		ScreenAlignedWorldPixel,
	}
}
