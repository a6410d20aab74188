/*
 * Maps an object's world rectangle into screen pixels by subtracting the camera's TopLeft and
 * scaling by viewport size divided by camera Size. ApplyCamera caches that scale, so WorldToScreen
 * and ScreenToWorld reflect the last call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework {
	public class Camera2dComponent : FrameworkComponent {
		public Vector2 WorldToScreen { get { return m_WorldToScreen; } }
		public Vector2 ScreenToWorld {
			get {
				return new Vector2(1, 1) / m_WorldToScreen;
			}
		}
		public Vector2 Center {
			get {
				return TopLeft + Size / 2;
			}
			set {
				TopLeft = value - Size / 2;
			}
		}
		public Vector2 TopLeft = new Vector2(0, 0);
		public Vector2 Size = new Vector2(1280, 720);
		private Vector2 m_WorldToScreen = new Vector2(1, 1);

		public Camera2dComponent() {
		}

		public void ApplyCamera(I2dPositionable positionableObject, out Vector2 screenTopLeft, out Vector2 screenSize) {
			Vector2 worldTopLeft, worldSize;
			positionableObject.GetWorldRectangle(out worldTopLeft, out worldSize);
			Viewport viewport;
			if (Owner != null && Owner.Game != null && Owner.Game.GraphicsDevice != null) {
				viewport = Owner.Game.GraphicsDevice.Viewport;
			}
			else {
				screenTopLeft = worldTopLeft;
				screenSize = worldSize;
				return;
			}
			// Example: a 1920x1080 viewport over the default 1280x720 view gives a scale of (1.5,
			// 1.5).
			Vector2 worldToScreen = new Vector2(viewport.Width, viewport.Height) / this.Size;
			m_WorldToScreen = worldToScreen;
			// Example: with camera TopLeft (100,0) and scale 1.5, an object at (200,50) lands at
			// (150,75).
			screenTopLeft = (worldTopLeft - TopLeft) * worldToScreen;
			screenSize = worldSize * worldToScreen;
		}
	}
}
