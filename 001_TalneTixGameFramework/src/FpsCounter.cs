using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class FpsCounter : GameObject
	{
		/// <summary>
		/// Constructor that performs one-time setup for the FPS text, sprite, and updateable
		/// </summary>
		/// <param name="parent">The GameObject to which this object is parented</param>
		public FpsCounter(GameObject parent) : base("FpsCounter", parent)
		{
			//Set text settings that do not change, and get the text live
			m_Text = new TextComponent(10);
			m_Text.Color = Color.White;
			m_Text.Alpha = 1.0f;
			m_Text.Font = GetContentManager().Load<SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
			m_Text.HorizontalAlignment = TextHorizontalAlignment.Left;
			// Position and Size are fractions of the screen, so the text sits 2% in from the
			// top-left corner.
			m_Text.Position = new Vector2(0.02f, 0.02f);
			m_Text.Size = 0.03f;
			m_Text.Visible = true;
			m_Text.IsShadowed = true;
			AddComponent(m_Text);

			UpdateableComponent update = new UpdateableComponent(OnUpdate);
			AddComponent(update);
		}

		/// <summary>
		/// OnUpdate is the update handler for the updateable on this FpsCounter object
		/// </summary>
		/// <param name="gameTime">The current game time</param>
		private void OnUpdate(GameTime gameTime)
		{
            // The existing builder is cleared and refilled each frame rather than creating a new
            // string.
            m_Text.TextBuilder.Length = 0;
            m_Text.TextBuilder.Append("FPS: ");
            // Game.FrameRate only changes about once a second, so the shown value holds steady
            // between those updates.
            var framerate = Game.FrameRate;
            m_Text.TextBuilder.Concat(framerate);
		}

		private TextComponent m_Text;
	}
}
