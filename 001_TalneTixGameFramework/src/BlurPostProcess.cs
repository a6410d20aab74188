using System; 
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Graphics; 

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Applies a blur in two passes (one horizontal, one vertical). 
	/// </summary>
	public class BlurPostProcess
	{
		/// <summary>
		/// Must match the sample array length the GaussianBlur shader expects for gSampleOffsets
		/// and gSampleWeights.
		/// </summary>
		private static readonly int MAX_SAMPLES = 6; 
		private GameObject m_RootObject;
		private GraphicsDevice m_Graphics; 
		private Vector2[] m_SampleOffsets; 
		private Effect m_Shader; 
		private SpriteBatch m_SpriteBatch;
		private float[] m_SampleWeights;
		private float m_LastRadius;
		 
		public BlurPostProcess(GameObject rootObject, SpriteBatch spriteBatch)
		{
			m_RootObject = rootObject;
			m_SpriteBatch = spriteBatch;
			m_Graphics = rootObject.Game.GraphicsDevice;
			m_Shader = m_RootObject.GetContentManager().Load<Effect>("GameFrameworkContent/Effects/Post/GaussianBlur"); 
			m_SampleOffsets = new Vector2[MAX_SAMPLES]; 
		}

		#region Passes

		/// <summary>
		/// Applies a horizontal pass using the given texture as the input; writes, to output, a 
		/// modified version of the texture attached. 
		/// </summary> 
		public void ApplyHorizontalPass(Texture2D input, RenderTarget2D output)
		{ 
			m_Graphics.SetRenderTarget(output); 

			// One texel in texture coordinates; offsets are i texels, so with 6 samples on a
			// 640-wide input they run from 0 to 5/640.
			float sampleDist = 1.0f / input.Width; 

			for (int i = 0; i < m_SampleOffsets.Length; ++i)
			{ 
				m_SampleOffsets[i] = new Vector2(i * sampleDist, 0); 
			} 
			m_Shader.Parameters["gSampleOffsets"].SetValue(m_SampleOffsets); 

			Apply(input);
		}


		/// <summary> 
		/// Applies a vertical pass using the given texture as the input; writes to output, a 
		/// modified version of the texture attached. 
		/// </summary> 
		public void ApplyVerticalPass(Texture2D input, RenderTarget2D output)
		{ 
			m_Graphics.SetRenderTarget(output); 

			float sampleDist = 1.0f / input.Height; 

			for (int i = 0; i < m_SampleOffsets.Length; ++i) 
			{ 
				m_SampleOffsets[i] = new Vector2(0, i * sampleDist); 
			} 
			m_Shader.Parameters["gSampleOffsets"].SetValue(m_SampleOffsets); 

			Apply(input);
		}

		/// <summary> 
		/// Sets the blur radius. 
		/// </summary> 
		public void SetBlurRadius(float blurRadiusPx) 
		{ 
			// Weights are recomputed only when the radius changes. The field starts at 0, so a
			// first request of 0 is skipped and no weights are set.
			if (m_LastRadius == blurRadiusPx) 
			{
				// avoids repeated sets 
				return; 
			} 
			m_LastRadius = blurRadiusPx; 
			if (m_SampleWeights == null) 
			{ 
				m_SampleWeights = new float[MAX_SAMPLES]; 
			} 
			// Variance of blur. 
			float u2 = blurRadiusPx * blurRadiusPx; 
			for (int i = 0; i < m_SampleWeights.Length; ++i)
			{
				// 1D normal distribution; the horizontal and vertical passes 
				// together make up the full 2D blur. 
				double normalization = 1d / System.Math.Sqrt(2 * MathHelper.Pi * u2); 
				double falloff = System.Math.Exp(-(i * i / (2 * (u2)))); 
				m_SampleWeights[i] = (float)(normalization * falloff); 
			} 
			m_Shader.Parameters["gSampleWeights"].SetValue(m_SampleWeights); 
		}

		#endregion

		#region Function Body

		/// <summary> 
		/// Draws the input texture through the blur shader to the current render target. 
		/// </summary> 
		private void Apply(Texture2D inputTexture) 
		{ 
			// Opaque blending replaces the target contents rather than mixing the blurred result
			// with what was there.
			m_SpriteBatch.Begin(
				SpriteSortMode.Deferred,
				BlendState.Opaque,
				null,
				null,
				null,
				m_Shader); 
			m_SpriteBatch.Draw(
				inputTexture,
				m_RootObject.Game.GraphicsDevice.Viewport.Bounds,
				Color.White); 
			m_SpriteBatch.End();
		}

		#endregion
	}
}
