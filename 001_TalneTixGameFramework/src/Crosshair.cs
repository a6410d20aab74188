/*
 * Adds a child object named Crosshair with one sprite at position (0.5, 0.5) whose visibility
 * IsVisible reads and writes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class Crosshair : GameObject
	{
		private SpriteComponent m_Sprite;

		public bool IsVisible
		{
			get
			{
				return m_Sprite.Visible;
			}
			set
			{
				m_Sprite.Visible = value;
			}
		}

		public Crosshair(GameObject parent)
			:
			base("Crosshair", parent)
		{
			m_Sprite = new SpriteComponent();
			m_Sprite.Alpha = 1;
			m_Sprite.Position = new Vector2(0.5f, 0.5f);
			m_Sprite.Size = new Vector2(0.0112499995f, 0.02f);
			// The base constructor has already attached this object to parent, so this lookup can
			// find a ContentManagerComponent on parent or its ancestors.
			m_Sprite.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/Crosshair");
			this.AddComponent(m_Sprite);
		}
	}
}
