/*
 * A 2D light sprite that keeps its world rectangle in TopLeft and Size and exposes that rectangle
 * through I2dPositionable, together with a color, a group id and a camera-positioning flag.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public class PointSpriteLightComponent : RenderableComponent, I2dPositionable {
		public Vector2 Center {
			get {
				// Uses Size minus one, so with TopLeft 0 and Size 128 the center is 63.5, the
				// middle of pixels 0 through 127.
				return TopLeft + (Size - new Vector2(1, 1)) / 2;
			}
			set {
				TopLeft = value - (Size - new Vector2(1, 1)) / 2;
			}
		}
		public Vector4 Color = Microsoft.Xna.Framework.Color.White.ToVector4();
		public int GroupId;
		public Vector2 TopLeft = new Vector2(0, 0);
		public Vector2 Size = new Vector2(128, 128);
		private bool m_UseCameraPositioning;

		public PointSpriteLightComponent()
			: base() {
		}

		public void GetWorldRectangle(out Vector2 topLeft, out Vector2 size) {
			topLeft = TopLeft;
			size = Size;
		}

		/// <summary>
		/// A null argument leaves that part unchanged, so position or size can be set alone.
		/// </summary>
		public void SetWorldRectangle(Vector2? topLeft = null, Vector2? size = null) {
			if (topLeft.HasValue) {
				TopLeft = topLeft.Value;
			}
			if (size.HasValue) {
				Size = size.Value;
			}
		}

		public bool UseCameraPositioning {
			get {
				return m_UseCameraPositioning;
			}
			set {
				m_UseCameraPositioning = value;
			}
		}
	}
}
