/*
 * Renders lit sprites of the tileset-generation group once per request. It first draws their
 * colour and then their normal channel into two buffers. It then adds each light's contribution
 * into the output buffer, reading both buffers, and saves that buffer as a PNG. A request is the
 * static flag; the render targets must already exist.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// When asked, renders the TilesetGenerator's objects (colour and normal passes, then their
    /// lights) into the tileset buffers and writes the result to TilesetGenerator.OUTPUT_PATH.
    /// </summary>
    public class TilesetGenerationStage : RenderingStage
    {
        public static bool IsOutputRequested;

        public TilesetGenerationStage(RenderManager renderManager)
            : base(renderManager)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            // A missing output buffer returns before the flag is cleared, so the request waits
            // until the buffer exists.
            if (!IsOutputRequested || RenderTargets.TilesetOutputBuffer == null)
                return;
            // The flag is cleared before drawing, so one request writes one file.
            IsOutputRequested = false;

            // The colour and normal passes use non-premultiplied alpha blending over a transparent
            // clear.
            m_Graphics.BlendState = BlendState.NonPremultiplied;

            m_Graphics.SetRenderTarget(RenderTargets.TilesetColorBuffer);
            m_Graphics.Clear(Color.Transparent);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Color, (int)DrawGroup.TilesetGeneration);

            m_Graphics.SetRenderTarget(RenderTargets.TilesetNormalBuffer);
            m_Graphics.Clear(Color.Transparent);
            m_RenderManager.DrawLitSprites(gameTime, LitSpriteChannel.Normal, (int)DrawGroup.TilesetGeneration);

            m_Graphics.SetRenderTarget(RenderTargets.TilesetOutputBuffer);
            m_Graphics.Clear(Color.Transparent);
            // Additive blending sums every light's contribution into the output.
            m_Graphics.BlendState = BlendState.Additive;
            m_RenderManager.DrawLitSpriteLights(
                gameTime,
                RenderTargets.TilesetColorBuffer,
                RenderTargets.TilesetNormalBuffer,
                (int)DrawGroup.TilesetGeneration);
            // The output buffer is unbound, returning drawing to the back buffer, before its
            // pixels are read back.
            m_Graphics.SetRenderTarget(null);

            // File.Create overwrites any earlier output at the same path.
            using (Stream stream = File.Create(TilesetGenerator.OUTPUT_PATH))
            {
                RenderTargets.TilesetOutputBuffer.SaveAsPng(stream,
                    RenderTargets.TilesetOutputBuffer.Width, RenderTargets.TilesetOutputBuffer.Height);
            }
        }
    }
}
