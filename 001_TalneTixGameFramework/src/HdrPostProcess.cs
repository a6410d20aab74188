/*
 * Applies HDR tone mapping with bloom to a rendered scene texture. Initialize sizes every render
 * target from the main scene target and must run before Process. Each Process call halves nothing
 * but quarters the scene twice, then reduces its luminance to one pixel. It blends that pixel with
 * the previous frame's adapted value, then blurs and thresholds a tone-mapped small copy for
 * bloom. Finally it tone maps the full source with that bloom into the destination. Tuning values
 * come from public fields, which LoadSettingsFromFile can fill from an XML file and ReloadSettings
 * can re-read.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace TalneTix.GameFramework
{
    public class HdrPostProcess
    {
        private GameObject m_RootObject;
        private Effect m_AdaptLuminanceEffect;
        private RenderTarget2D m_BloomBlurTarget;
        private RenderTarget2D m_BloomFinalTarget;
        private Effect m_BloomThresholdEffect;
        /// <summary>
        /// Two targets, at 1/4 and 1/16 of the scene size. Index 1 is also reused as scratch for
        /// the horizontal blur pass in Process.
        /// </summary>
        private RenderTarget2D[] m_DownscaleTargets;
        private Effect m_DownscaleEffect;
        private Effect m_GetLuminanceEffect;
        /// <summary>
        /// Set by Initialize. While true, Process has no earlier adapted luminance and adapts from
        /// the current frame's own value.
        /// </summary>
        private bool m_IsFirstFrame;
        /// <summary>
        /// Holds the 1x1 luminance measured for the current frame.
        /// </summary>
        private RenderTarget2D m_LuminanceCurrentFrame;
        /// <summary>
        /// The 1x1 adapted-luminance output. Process swaps it with m_LuminanceLastFrame at the end
        /// of each call, so these two targets alternate roles.
        /// </summary>
        private RenderTarget2D m_LuminanceCurrentAdapted;
        private RenderTarget2D m_LuminanceLastFrame;
        /// <summary>
        /// Square luminance targets, largest first, with each one a quarter of the previous one's
        /// side.
        /// </summary>
        private RenderTarget2D[] m_LuminanceTargets;
        private RenderManager m_RenderManager;
        /// <summary>
        /// Remembered so ReloadSettings can read the same file again.
        /// </summary>
        private string m_SettingsPath;
        private SpriteBatch m_SpriteBatch;
        private Effect m_ToneMapEffect;

        /// <summary>
        /// Default values stay in use until LoadSettingsFromFile reads replacements. Each value
        /// reaches a shader parameter or the blur in Process.
        /// </summary>
        public float BloomBlurRadius = 2.5f;
        public float BloomThreshold = 0.4f;
        public float MaxLuminance = 1.0f;
        public float MiddleGrey = 0.5f;
        public float LightAdjustmentRate = 1.0f;

        public HdrPostProcess(GameObject rootObject, SpriteBatch spriteBatch)
        {
            m_RootObject = rootObject;
            m_SpriteBatch = spriteBatch;
        }

        /// <summary>
        /// Loads the file as XML and copies any of the five tuning values found under its root into
        /// the public fields.
        /// </summary>
        public void LoadSettingsFromFile(string path)
        {
            m_SettingsPath = path;

            using StreamReader fileReader = File.OpenText(path);
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so external entities in the file are not
            // fetched.
            readerSettings.DtdProcessing = DtdProcessing.Ignore;
            readerSettings.XmlResolver = null;
            XDocument scene = XDocument.Load(XmlReader.Create(fileReader, readerSettings));

            ParsingUtilities.GetXmlFloatValue(scene.Root, "BloomBlurRadius", ref BloomBlurRadius);
            ParsingUtilities.GetXmlFloatValue(scene.Root, "BloomThreshold", ref BloomThreshold);
            ParsingUtilities.GetXmlFloatValue(scene.Root, "MaxLuminance", ref MaxLuminance);
            ParsingUtilities.GetXmlFloatValue(scene.Root, "MiddleGrey", ref MiddleGrey);
            ParsingUtilities.GetXmlFloatValue(scene.Root, "LightAdjustmentRate", ref LightAdjustmentRate);

            fileReader.Close();
        }

        /// <summary>
        /// Renders one frame of the post process from source into destination. It needs the targets
        /// created by Initialize. frameElapsedSeconds drives how fast the adapted luminance moves
        /// toward the current one.
        /// </summary>
        public void Process(Texture2D source, RenderTarget2D destination, float frameElapsedSeconds)
        {
            // A single null check guards the loading of all five effects, because they are always
            // loaded together here.
            if( m_DownscaleEffect == null )
            {
                m_DownscaleEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/Downscale4");
                m_GetLuminanceEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/GetLuminance");
                m_ToneMapEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/ToneMap");
                m_AdaptLuminanceEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/AdaptLuminance");
                m_BloomThresholdEffect = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/BloomThreshold");
            }

            if( m_RenderManager == null )
            {
                m_RenderManager = m_RootObject.Game.RenderManager;
            }

            // Downscale
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_DownscaleTargets[0]);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_DownscaleEffect);
            m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(source.Width, source.Height));
            // Quarters the source, for example from 1280x720 to 320x180. gSourceDimensions tells
            // the shader the size of the input it samples.
            m_SpriteBatch.Draw(source, m_DownscaleTargets[0].Bounds, Color.White);
            m_SpriteBatch.End();

            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_DownscaleTargets[1]);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_DownscaleEffect);
            m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(m_DownscaleTargets[0].Width, m_DownscaleTargets[0].Height));
            // The second pass quarters again, for example from 320x180 to 80x45.
            m_SpriteBatch.Draw(m_DownscaleTargets[0], m_DownscaleTargets[1].Bounds, Color.White);
            m_SpriteBatch.End();

            // Get luminance
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceTargets[0]);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_GetLuminanceEffect);
            // Converts the 1/16 image to luminance in the largest square target, for example
            // 256x256.
            m_SpriteBatch.Draw(m_DownscaleTargets[1], m_LuminanceTargets[0].Bounds, Color.White);
            m_SpriteBatch.End();

            // Each step quarters the side, for example 256 to 64, then 16, then 4.
            for( int i = 1; i < m_LuminanceTargets.Length; i++ )
            {
                m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceTargets[i]);
                m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_DownscaleEffect);
                m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(m_LuminanceTargets[i - 1].Width, m_LuminanceTargets[i - 1].Height));
                m_SpriteBatch.Draw(m_LuminanceTargets[i - 1], m_LuminanceTargets[i].Bounds, Color.White);
                m_SpriteBatch.End();
            }
            
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceCurrentFrame);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_DownscaleEffect);
            m_DownscaleEffect.Parameters["gSourceDimensions"].SetValue(new Vector2(m_LuminanceTargets[m_LuminanceTargets.Length - 1].Width,
                                                                                   m_LuminanceTargets[m_LuminanceTargets.Length - 1].Height));
            // The last 4x4 target shrinks to the 1x1 current-frame luminance.
            m_SpriteBatch.Draw(m_LuminanceTargets[m_LuminanceTargets.Length - 1], m_LuminanceCurrentFrame.Bounds, Color.White);
            m_SpriteBatch.End();

            // Adapt luminance
            RenderTarget2D lastLumTarget;
            // On the first frame after Initialize, the current frame stands in for the last frame,
            // so adaptation starts from the measured value.
            if( m_IsFirstFrame )
            {
                lastLumTarget = m_LuminanceCurrentFrame;
                m_IsFirstFrame = false;
            }
            else
            {
                lastLumTarget = m_LuminanceLastFrame;
            }

            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_LuminanceCurrentAdapted);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_AdaptLuminanceEffect);
            m_AdaptLuminanceEffect.Parameters["gFrameElapsedSeconds"].SetValue(frameElapsedSeconds);
            m_AdaptLuminanceEffect.Parameters["gCurrentLumTex"].SetValue(m_LuminanceCurrentFrame);
            m_AdaptLuminanceEffect.Parameters["gLastLumTex"].SetValue(lastLumTarget);
            m_AdaptLuminanceEffect.Parameters["gLightAdjustmentRate"].SetValue(LightAdjustmentRate);
            m_SpriteBatch.Draw(m_LuminanceCurrentFrame, m_LuminanceCurrentAdapted.Bounds, Color.White);
            m_SpriteBatch.End();

            // Tone map into the bloom target
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_BloomBlurTarget);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_ToneMapEffect);
            // The technique must be chosen on each use, because the final pass below switches the
            // same effect to ToneMapWithBloom.
            m_ToneMapEffect.CurrentTechnique = m_ToneMapEffect.Techniques["ToneMap"];
            m_ToneMapEffect.Parameters["gCurrentLuminanceTex"].SetValue(m_LuminanceCurrentAdapted);
            m_ToneMapEffect.Parameters["gMiddleGrey"].SetValue(MiddleGrey);
            m_ToneMapEffect.Parameters["gMaxLuminance"].SetValue(MaxLuminance);
            // The 1/16 image is read here before the horizontal blur below overwrites
            // m_DownscaleTargets[1].
            m_SpriteBatch.Draw(m_DownscaleTargets[1], m_BloomBlurTarget.Bounds, Color.White);
            m_SpriteBatch.End();

            // Blur and threshold
            m_RenderManager.BlurPostProcess.SetBlurRadius(BloomBlurRadius);
            // The horizontal pass writes into m_DownscaleTargets[1] as scratch, and the vertical
            // pass writes back into m_BloomBlurTarget.
            m_RenderManager.BlurPostProcess.ApplyHorizontalPass(m_BloomBlurTarget, m_DownscaleTargets[1]);
            m_RenderManager.BlurPostProcess.ApplyVerticalPass(m_DownscaleTargets[1], m_BloomBlurTarget);

            m_RootObject.Game.GraphicsDevice.SetRenderTarget(m_BloomFinalTarget);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_BloomThresholdEffect);
            m_BloomThresholdEffect.Parameters["gBloomThreshold"].SetValue(BloomThreshold);
            // The threshold writes into a Color-format target, unlike the HDR targets used before
            // it.
            m_SpriteBatch.Draw(m_BloomBlurTarget, m_BloomFinalTarget.Bounds, Color.White);
            m_SpriteBatch.End();

            // Final tone map with bloom
            m_RootObject.Game.GraphicsDevice.SetRenderTarget(destination);
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, m_ToneMapEffect);
            // gMiddleGrey and gMaxLuminance are not set again here. The values set on this effect
            // in the bloom-target pass remain in effect.
            m_ToneMapEffect.CurrentTechnique = m_ToneMapEffect.Techniques["ToneMapWithBloom"];
            m_ToneMapEffect.Parameters["gCurrentLuminanceTex"].SetValue(m_LuminanceCurrentAdapted);
            m_ToneMapEffect.Parameters["gBloomTex"].SetValue(m_BloomFinalTarget);
            // The full-resolution source is drawn over the viewport bounds into destination.
            m_SpriteBatch.Draw(source, m_RootObject.Game.GraphicsDevice.Viewport.Bounds, Color.White);
            m_SpriteBatch.End();

            // Clean up
            RenderTarget2D temp = m_LuminanceLastFrame;
            m_LuminanceLastFrame = m_LuminanceCurrentAdapted;
            m_LuminanceCurrentAdapted = temp;
        }

        /// <summary>
        /// Relies on an earlier LoadSettingsFromFile call having stored the path.
        /// </summary>
        public void ReloadSettings()
        {
            LoadSettingsFromFile(m_SettingsPath);
        }

        /// <summary>
        /// Disposes any earlier targets and creates new ones sized from mainSceneTarget. It also
        /// resets adaptation, so the next Process call starts fresh.
        /// </summary>
        public void Initialize(RenderTarget2D mainSceneTarget)
        {
            m_IsFirstFrame = true;

            // Dispose of exising targets if needed
            if( m_DownscaleTargets != null )
            {
                // Already-disposed targets are skipped, so calling Initialize again after targets
                // were disposed elsewhere does not dispose them twice.
                foreach( RenderTarget2D target in m_DownscaleTargets )
                {
                    if( !target.IsDisposed )
                    {
                        target.Dispose();
                    }
                }
            }

            if( m_LuminanceTargets != null )
            {
                foreach( RenderTarget2D target in m_LuminanceTargets )
                {
                    if( !target.IsDisposed )
                    {
                        target.Dispose();
                    }
                }
            }
            
            if( m_BloomBlurTarget != null && !m_BloomBlurTarget.IsDisposed )
            {
                m_BloomBlurTarget.Dispose();
            }

            if( m_BloomFinalTarget != null && !m_BloomFinalTarget.IsDisposed )
            {
                m_BloomFinalTarget.Dispose();
            }

            if( m_LuminanceCurrentFrame != null && !m_LuminanceCurrentFrame.IsDisposed )
            {
                m_LuminanceCurrentFrame.Dispose();
            }

            if( m_LuminanceLastFrame != null && !m_LuminanceLastFrame.IsDisposed )
            {
                m_LuminanceLastFrame.Dispose();
            }

            if( m_LuminanceCurrentAdapted != null && !m_LuminanceCurrentAdapted.IsDisposed )
            {
                m_LuminanceCurrentAdapted.Dispose();
            }

            // Recreate all the render targets
            m_DownscaleTargets = new RenderTarget2D[2];
            // Integer division sets the sizes, for example 1280x720 gives 320x180, and /16 gives
            // 80x45.
            m_DownscaleTargets[0] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 4, mainSceneTarget.Height / 4, false,
                                                       SurfaceFormat.HdrBlendable, DepthFormat.None);
            m_DownscaleTargets[1] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 16, mainSceneTarget.Height / 16, false,
                                                       SurfaceFormat.HdrBlendable, DepthFormat.None);

            m_BloomBlurTarget = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 16, mainSceneTarget.Height / 16, false,
                                                   SurfaceFormat.HdrBlendable, DepthFormat.None);
            m_BloomFinalTarget = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, mainSceneTarget.Width / 16, mainSceneTarget.Height / 16, false,
                                                    SurfaceFormat.Color, DepthFormat.None);
            
            // Finds how many quarter steps, starting from 4, reach the larger side of the 1/16
            // target. For 80x45, maxDim is 80, and the loop goes 4, 16, 64, 256 with numSteps = 4.
            int maxDim = Math.Max(m_DownscaleTargets[1].Width, m_DownscaleTargets[1].Height);
            int numLuminanceDimensions = 4;
            int numSteps = 1;
            while( numLuminanceDimensions < maxDim )
            {
                numLuminanceDimensions *= 4;
                numSteps++;
            }

            m_LuminanceTargets = new RenderTarget2D[numSteps];

            numLuminanceDimensions = 4;
            // Fills from the last index with side 4, so index 0 gets the largest side. For four
            // steps this gives 256, 64, 16, 4.
            for( int i = numSteps - 1; i >= 0; i-- )
            {
                m_LuminanceTargets[i] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, numLuminanceDimensions, numLuminanceDimensions, false,
                                                           SurfaceFormat.Single, DepthFormat.None);
                numLuminanceDimensions *= 4;
            }

            // Three 1x1 single-channel float targets hold the current, last and adapted luminance.
            m_LuminanceCurrentFrame = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, 1, 1, false,
                                                           SurfaceFormat.Single, DepthFormat.None);
            m_LuminanceLastFrame = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, 1, 1, false,
                                                           SurfaceFormat.Single, DepthFormat.None);
            m_LuminanceCurrentAdapted = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, 1, 1, false,
                                                           SurfaceFormat.Single, DepthFormat.None);
        }
    }
}
