/*
 * Base for one render pass: the constructor copies the RenderManager's sprite batch, graphics
 * device, sort manager and game Locator into protected fields, and subclasses do the drawing by
 * overriding Draw, which does nothing here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class RenderingStage
	{
		public bool Enabled = true;

		protected GraphicsDevice m_Graphics;
		protected Locator m_Locator;
		protected RenderManager m_RenderManager;
		protected ModelSortManager m_SortManager;
		protected SpriteBatch m_SpriteBatch;

		public RenderingStage(RenderManager renderManager)
		{
			m_RenderManager = renderManager;
			m_SpriteBatch = renderManager.SpriteBatch;
			m_Graphics = renderManager.Graphics;
			// RootObject must already reach a game, or this dereference throws.
			m_Locator = renderManager.RootObject.Game.Locator;
			m_SortManager = renderManager.SortManager;
		}

		public virtual void Draw(GameTime gameTime)
		{
		}

	}
}
