/*
 * Attaches itself to a parent object and shows a black sprite whose alpha drives a fade. The
 * sprite uses a one-pixel black texture at size (1, 1), placed at half its size, (0.5, 0.5). Alpha
 * reads and writes that sprite's alpha. OnTransitionChanged sets the alpha as the inverse of a
 * transition position.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace TalneTix.GameFramework
{
	public class FadeLayer : GameObject
	{
		#region Members
		private SpriteComponent m_Sprite;
		#endregion

		#region Construction
		public FadeLayer(GameObject parent) : base("FadeLayer")
		{
			parent.Add(this);

			m_Sprite = new SpriteComponent();
			m_Sprite.Texture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");
			m_Sprite.Size = new Vector2(1, 1);
			m_Sprite.Position = m_Sprite.Size / 2;
			m_Sprite.Alpha = 1;
			AddComponent(m_Sprite);
		}
		#endregion

		#region Public
		public float Alpha
		{
			get
			{
				if (m_Sprite != null)
				{
					return m_Sprite.Alpha;
				}
				return 0;
			}
			set
			{
				if (m_Sprite != null)
				{
					m_Sprite.Alpha = value;
				}
			}
		}

		public void OnTransitionChanged(float transitionPosition)
		{
			// Position 0 gives alpha 1, fully black; 0.25 gives 0.75; 1 gives 0.
			Alpha = 1 - transitionPosition;
		}
		#endregion
	}
}
