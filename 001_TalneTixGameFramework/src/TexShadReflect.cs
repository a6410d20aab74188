/*
 * A material like its normal-mapped sibling but without a normal map: it feeds a color texture, a
 * tint, reflectivity, reflection mip bias and specular settings to a shader picked by graphics
 * profile. LoadSettings resets the color texture to a blank one, then reads the XML Options
 * element.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class TexShadReflect : Material
	{
		public Texture2D ColorTexture;
		public float Reflectivity;
		public float ReflectionMipBias;
		public float SpecularPower;
		public float SpecularAmount;
		public Vector4 Tint;
		/// <summary>
		/// Shared by every instance and loaded once, on the first Shader access, using the profile
		/// seen at that moment.
		/// </summary>
		private static Effect m_Shader;

		public override Effect Shader
		{
			get
			{
				if (m_Shader == null)
				{
					// HiDef loads the TexShadReflect effect; any other profile gets TexReflect.
					if (m_Graphics.GraphicsProfile == GraphicsProfile.HiDef)
						m_Shader = m_Content.Load<Effect>("HiDefFrameworkContent/Effects/Materials/TexShadReflect");
					else
						m_Shader = m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/TexReflect");
				}
				return m_Shader;
			}
		}

		public TexShadReflect(MaterialSetComponent materialSet)
			: base(materialSet)
		{
			ColorTexture = null;
			Reflectivity = 0;
			ReflectionMipBias = 0;
			SpecularPower = 10;
			SpecularAmount = 0.5f;
			Tint = Color.White.ToVector4();
		}

		public override void ApplyMaterialParameters()
		{
			// Only parameters the loaded effect declares get set, so either variant accepts these
			// calls.
			SetShaderParameterIfExists("gColorTex", ColorTexture);
			SetShaderParameterIfExists("gTint", Tint);
			SetShaderParameterIfExists("gReflectivity", Reflectivity);
			SetShaderParameterIfExists("gReflectionMipBias", ReflectionMipBias);
			SetShaderParameterIfExists("gSpecularAmount", SpecularAmount);
			SetShaderParameterIfExists("gSpecularPower", SpecularPower);
			base.ApplyMaterialParameters();
		}

		public override Texture2D GetColorTexture()
		{
			return ColorTexture;
		}

		public override Vector4 GetTint()
		{
			return Tint;
		}

		public override void LoadSettings(XElement materialNode)
		{
			// Base settings load first; the color texture is then reset to a blank placeholder, so
			// an earlier texture never survives a reload.
			base.LoadSettings(materialNode);

			// Load shader dependent defaults (such as Color Tint and Blank)
			// When overridden by the settings file below, we make sure we only override the given properties.
			ColorTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank");

			XElement optionNode = materialNode.Element("Options");
			// Without an Options element the non-texture values keep whatever they held before
			// this call.
			if (optionNode == null)
				return;

			ParsingUtilities.GetXmlAssetPathAndLoadAsset(optionNode, "ColorTexturePath", m_Content, ref ColorTexture);
			ParsingUtilities.GetXmlFloatValue(optionNode, "Reflectivity", ref Reflectivity);
			ParsingUtilities.GetXmlFloatValue(optionNode, "ReflectionMipBias", ref ReflectionMipBias);
			ParsingUtilities.GetXmlFloatValue(optionNode, "SpecularPower", ref SpecularPower);
			ParsingUtilities.GetXmlFloatValue(optionNode, "SpecularAmount", ref SpecularAmount);
			ParsingUtilities.GetXmlVector4Value(optionNode, "Tint", ref Tint);
		}
	}
}
