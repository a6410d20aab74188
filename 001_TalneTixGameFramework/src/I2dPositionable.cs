/*
 * Contract for objects with a world rectangle that can be read, set in part, and camera-mapped.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public interface I2dPositionable {
		void GetWorldRectangle(out Vector2 topLeft, out Vector2 size);
		void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null);
		bool UseCameraPositioning { get; }
	}
}
