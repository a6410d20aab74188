/*
 * Holds a view and projection matrix pair, starting with a camera at z=2 looking at the origin. It
 * also caches the near and far plane distances derived from those matrices.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public class CameraComponent : FrameworkComponent {
		public Matrix View;
		public Matrix ViewInverse;
		public Matrix Projection;
		public float NearPlaneDistance { get; private set; }
		public float FarPlaneDistance { get; private set; }

		public CameraComponent() {
			View = Matrix.CreateLookAt(new Vector3(0, 0, 2), Vector3.Zero, Vector3.Up);
			ViewInverse = Matrix.Invert(View);
			Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(60), 1.778f, 0.1f, 30f);
			UpdateViewPlanes();
		}

		/// <summary>
		/// Call this again after replacing View or Projection, because the distances are cached
		/// rather than recomputed on read.
		/// </summary>
		public void UpdateViewPlanes() {
			float nearPlaneDistance, farPlaneDistance;
			GeometryUtilities.GetCameraPlanes(this.View, this.Projection, out nearPlaneDistance, out farPlaneDistance);
			NearPlaneDistance = nearPlaneDistance;
			FarPlaneDistance = farPlaneDistance;
		}
	}
}
