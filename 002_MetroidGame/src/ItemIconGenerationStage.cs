using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class ItemIconGenerationStage : RenderingStage
    {
        public ItemIconGenerationStage(RenderManager renderManager)
            : base(renderManager)
        {
            Enabled = false;
        }

        /// <summary>
        /// Two lit-sprite passes (color, normals), a light pass blended additively into a temporary
        /// buffer, then a drop shadow into the output buffer.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            m_Graphics.BlendState = BlendState.NonPremultiplied;

            // render the "color" and "normal" buffers
            m_Graphics.SetRenderTarget(RenderTargets.ItemIconColorBuffer);
            m_Graphics.Clear(Color.Transparent);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, (int)DrawGroup.ItemIconGeneration);

            m_Graphics.SetRenderTarget(RenderTargets.ItemIconNormalBuffer);
            m_Graphics.Clear(Color.Transparent);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Normal, (int)DrawGroup.ItemIconGeneration);

            // render the "lighting" buffer -- will be basically just the lights but will not blend them onto the other buffers
            m_Graphics.SetRenderTarget(RenderTargets.ItemIconTempBuffer);
            m_Graphics.Clear(Color.Transparent);
            // Set after the color and normal passes so only the light pass adds up overlapping
            // lights.
            m_Graphics.BlendState = BlendState.Additive;
            m_RenderManager.DrawLitSpriteLights(
                gameTime, 
                RenderTargets.ItemIconColorBuffer,
                RenderTargets.ItemIconNormalBuffer,
                (int)DrawGroup.ItemIconGeneration);

            // last step -- apply the drop shadow shader effect and write output to the item icon output buffer
            m_Graphics.SetRenderTarget(RenderTargets.ItemIconOutputBuffer);
            m_Graphics.Clear(Color.Transparent);
            m_RenderManager.DropShadowPostProcess.Apply(RenderTargets.ItemIconTempBuffer, RenderTargets.ItemIconOutputBuffer);
            m_Graphics.SetRenderTarget(null);
        }
    }
}
