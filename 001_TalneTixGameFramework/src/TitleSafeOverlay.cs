/*
 * Debug overlay of two black sprites at alpha 0.2, both centred at (0.5, 0.5) and sized 0.8 and
 * 0.9. Where they overlap the shading stacks, so the inner 0.8 region shows darker than the band
 * out to 0.9, marking both edges.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class TitleSafeOverlay : GameObject
	{
		public TitleSafeOverlay(GameObject parent) : base("TitleSafeOverlay", parent)
		{
			var viewport = Game.GraphicsDevice.Viewport;

			//The visible game screen
			SpriteComponent screenCrop = new SpriteComponent();
			screenCrop.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
			screenCrop.Alpha = 0.2f;
			screenCrop.Position = new Vector2(0.5f, 0.5f);
			screenCrop.Size = new Vector2(0.8f, 0.8f);
			AddComponent(screenCrop);

			//The title safe border
			SpriteComponent titleSafeBorder = new SpriteComponent();
			titleSafeBorder.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
			titleSafeBorder.Alpha = 0.2f;
			titleSafeBorder.Position = new Vector2(0.5f, 0.5f);
			titleSafeBorder.Size = new Vector2(0.9f, 0.9f);
			AddComponent(titleSafeBorder);
		}
	}
}
