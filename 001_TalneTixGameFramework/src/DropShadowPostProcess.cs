/*
 * Draws an input texture through a drop-shadow effect into a render target. The effect is loaded
 * once from the root object's content manager. Apply binds the output, draws the input stretched
 * over the game viewport and passes the target's size to the shader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class DropShadowPostProcess
    {
        private GameObject m_RootObject;
        private GraphicsDevice m_Graphics;
        private Effect m_Shader;
        private SpriteBatch m_SpriteBatch;

        public DropShadowPostProcess(RenderManager renderManager)
        {
            m_RootObject = renderManager.RootObject;
            m_SpriteBatch = renderManager.SpriteBatch;
            m_Graphics = renderManager.Graphics;

            m_Shader = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/DropShadow");
        }

        public void Apply(Texture2D input, RenderTarget2D output)
        {
            m_Graphics.SetRenderTarget(output);
            
            m_SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, m_Shader);
            // Setting the parameter after Begin still takes effect because Immediate mode applies
            // the effect at each Draw.
            m_Shader.Parameters["gResolution"].SetValue(new Vector2(output.Width, output.Height));
            m_SpriteBatch.Draw(input, m_RootObject.Game.GraphicsDevice.Viewport.Bounds, Color.White);
            m_SpriteBatch.End();
        }

    }
}
