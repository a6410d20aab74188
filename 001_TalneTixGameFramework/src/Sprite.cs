/*
 * Child object with one SpriteComponent, C, given a gray framework texture; parent's chain must
 * reach a ContentManagerComponent.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class Sprite : GameObject
	{
		public SpriteComponent C;

		public Sprite(string name, GameObject parent)
			:
			base(name, parent)
		{
			this.C = new SpriteComponent();
			this.C.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelGray");
			this.AddComponent(this.C);
		}

		public Sprite(GameObject parent)
			:
			this("Sprite", parent)
		{
		}

	}
}
