/*
 * A camera object whose view is panned with W, A, S and D in 16-unit steps per input call, and
 * resized with Q and E by a factor of 1.01 per call.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MetroidGame
{
	public class FreeCamera : GameObject
	{
		public Camera2dComponent CameraComponent;
		private const float MOVE_INCREMENT = 16f;
		private const float ZOOM_FACTOR = 1.01f;

		private Vector2 m_OriginalSize;

		public FreeCamera(GameObject parent)
			: base(parent)
		{
			AddComponent(new InputHandlerComponent(HandleInput));

			// Starts 24 by 14 tiles in size, offset half a tile down.
			CameraComponent = new Camera2dComponent
			{
				Size = new Vector2(24f * Tile.SIZE.X, 14f * Tile.SIZE.Y),
				TopLeft = new Vector2(0, Tile.SIZE.Y / 2),
			};
			m_OriginalSize = CameraComponent.Size;

			AddComponent(CameraComponent);
		}

		private void HandleInput(InputContext inputContext)
		{
			if (inputContext.IsDown(Keys.W))
				CameraComponent.TopLeft.Y -= MOVE_INCREMENT;
			if (inputContext.IsDown(Keys.A))
				CameraComponent.TopLeft.X -= MOVE_INCREMENT;
			if (inputContext.IsDown(Keys.S))
				CameraComponent.TopLeft.Y += MOVE_INCREMENT;
			if (inputContext.IsDown(Keys.D))
				CameraComponent.TopLeft.X += MOVE_INCREMENT;

			// camera zooming
			if (inputContext.IsDown(Keys.Q))
			{
				var sizeOld = CameraComponent.Size;
				CameraComponent.Size *= ZOOM_FACTOR;
				// Shifting TopLeft by half the size change keeps the view centre fixed. A width of
				// 768 grows to 775.68, so TopLeft.X moves left by 3.84.
				CameraComponent.TopLeft += (sizeOld - CameraComponent.Size) / 2f;
			}
			if (inputContext.IsDown(Keys.E))
			{
				var sizeOld = CameraComponent.Size;
				CameraComponent.Size /= ZOOM_FACTOR;
				CameraComponent.TopLeft += (sizeOld - CameraComponent.Size) / 2f;
			}
		}
	}
}
