/*
 * Draws one frame of the 2D scene with deferred lighting. Lit sprites are first drawn into
 * RenderTargets.ColorBuffer and then into NormalBuffer, in layer order 1, 0, 2, 3. The back buffer
 * is then cleared to the background color and the lights are added on top using both buffers.
 * Last, the plain 2D components at 0, 4 and 8 are drawn, each with its own blend state, and a
 * physics overlay is drawn when the debug setting is on.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace MetroidGame
{
    public class Scene2d
        : RenderingStage
    {
        public Scene2d(RenderManager renderManager)
            : base(renderManager)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            m_Graphics.BlendState = BlendState.NonPremultiplied;
            m_Graphics.SetRenderTarget(RenderTargets.ColorBuffer);
            m_Graphics.Clear(Color.Transparent);
            // Layer 1 goes first, so layer 0 is drawn over it; the color pass then draws layers 2
            // and 3 once with each flag value.
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, 1);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, 0);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, 2, false);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, 2, true);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, 3, false);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, 3, true);
            m_Graphics.SetRenderTarget(RenderTargets.NormalBuffer);
            m_Graphics.Clear(Color.Transparent);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Normal, 1);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Normal, 0);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Normal, 2);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Normal, 3);
            // Both buffers must be filled before this switch, because the light pass samples them
            // as textures.
            m_Graphics.SetRenderTarget(null);
            m_Graphics.Clear(RenderTargets.BackgroundColor);
            // Additive blending lets each light add its contribution on top of the cleared
            // background.
            m_Graphics.BlendState = BlendState.Additive;
            m_RenderManager.DrawLitSpriteLights(gameTime, RenderTargets.ColorBuffer, RenderTargets.NormalBuffer, 0);
            m_Graphics.BlendState = BlendState.NonPremultiplied;
            // Each group of components is drawn after the lighting, so none of them are lit; each
            // group uses the blend state set just before it.
            m_RenderManager.Draw2dComponents(gameTime, 0);
            m_Graphics.BlendState = BlendState.Additive;
            m_RenderManager.Draw2dComponents(gameTime, 4);
            m_Graphics.BlendState = BlendState.AlphaBlend;
            m_RenderManager.Draw2dComponents(gameTime, 8);

            if (DebugSettings.DrawPhysicsEntities)
                m_RenderManager.Draw2dPhysicsEntities(gameTime);
        }
    }
}
