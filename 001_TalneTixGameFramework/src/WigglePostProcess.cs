using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// <para>
    /// A standard, two-dimensional shader that operates like a <see cref="Material"/>.
    /// The process shifts the vertices of the screen according to a 2-4 nonrandom,
    /// scrolling sine or square waveforms.
    /// </para>
    /// <para>
    /// This post-processing effect uses another shader file, and uses
    /// pixel shader 2.0 -- despite running in 2D -- so that the code
    /// may be less complex to write.
    /// </para>
    /// </summary>
    public class WigglePostProcess
    {
        #region Properties

        /// <summary>
        /// The amount of wiggle applied to the image.
        /// </summary>
        public float Amplitude = 1f;

        /// <summary>
        /// The amount of times the u and v waveforms repeat on the screen. Larger
        /// numbers result in more waves.
        /// </summary>
        public Vector2 RepeatFactor = new Vector2(10, 10);

        /// <summary>
        /// How fast the u and v waveforms scroll.
        /// </summary>
        public Vector2 Speed = new Vector2(1, 1);

        #endregion
        #region Private Fields

        private GameObject m_RootObject;
        private GraphicsDevice m_Graphics;
        private RenderManager m_RenderManager;
        private Effect m_Shader;
        private SpriteBatch m_SpriteBatch;

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new post-process effect and loads its shader.
        /// </summary>
        /// <param name="renderManager">The owning <see cref="RenderManager"/>.</param>
        public WigglePostProcess(RenderManager renderManager)
        {
            this.m_RootObject = renderManager.RootObject;
            this.m_SpriteBatch = renderManager.SpriteBatch;
            this.m_Graphics = renderManager.RootObject.Game.GraphicsDevice;
            this.m_RenderManager = renderManager;
            // The shader is loaded once, when the instance is built, and reused by every Apply.
            this.m_Shader = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/Wiggle");
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Applies wiggle to the input and stores it in the output.
        /// </summary>
        public void Apply(Texture2D input, RenderTarget2D output)
        {
            // Null input returns before the render target is switched, so nothing is drawn or
            // cleared.
            if (input == null)
                return;

            // Using total game time keeps the waves scrolling continuously across frames.
            float time = (float)m_RenderManager.CurrentTime.TotalGameTime.TotalSeconds;

            // All parameters are set before Begin. The amplitude sent below is 0.1 × Amplitude
            // divided by RepeatFactor per axis. For example, Amplitude 1 with RepeatFactor 10
            // gives 0.01, so more repeats make smaller waves.
            m_Shader.Parameters["gTimer"].SetValue(time);
            m_Shader.Parameters["gRepeatFactor"].SetValue(RepeatFactor);
            m_Shader.Parameters["gSpeed"].SetValue(Speed);

            // Multiply amplitude by .1 -- default is .1 unscaled
            m_Shader.Parameters["gAmplitude"].SetValue(new Vector2(0.1f * Amplitude / RepeatFactor.X, 0.1f * Amplitude / RepeatFactor.Y));

            // Output stays bound after Apply returns. Callers set the next render target
            // themselves.
            m_Graphics.SetRenderTarget(output);
            
            // The effect passed to Begin applies to every draw in this batch. The null arguments
            // select SpriteBatch's default states.
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, m_Shader);
            {
                // The input is stretched to the output's full bounds. The white tint leaves its
                // colours unchanged.
                m_SpriteBatch.Draw(input, output.Bounds, Color.White);
            }
            m_SpriteBatch.End();          
        }

        #endregion
    }
}
