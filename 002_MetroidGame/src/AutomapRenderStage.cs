/*
 * Renders the automap draw group into its own render target each frame: clears it to black, draws
 * those 2D components with non-premultiplied blending, then restores drawing to the back buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class AutomapRenderStage : RenderingStage
    {
        public AutomapRenderStage(RenderManager renderManager)
            : base(renderManager)
        {
            Enabled = true;
        }

        public override void Draw(GameTime gameTime)
        {
            m_Graphics.SetRenderTarget(RenderTargets.Automap);
            m_Graphics.Clear(Color.Black);
            m_Graphics.BlendState = BlendState.NonPremultiplied;
            m_RenderManager.Draw2dComponents(gameTime, ((int)DrawGroup.Automap));
            m_Graphics.SetRenderTarget(null);
        }
    }
}
