/*
 * A material that feeds a color texture, a normal map, a tint, reflectivity, reflection mip bias
 * and specular settings to a shader picked by graphics profile. Values start at the constructor
 * defaults. LoadSettings resets both textures to blank ones, then takes values from the XML
 * Options element. ApplyMaterialParameters pushes each value to the shader before the base class
 * applies its own.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class TexNormShadReflect : Material
	{
		public Texture2D ColorTexture;
		public Texture2D NormalTexture;
		public float Reflectivity;
		public float ReflectionMipBias;
		public float SpecularPower;
		public float SpecularAmount;
		public Vector4 Tint;
		/// <summary>
		/// Static, so all instances share one shader, loaded on the first Shader access using the
		/// graphics profile seen at that moment.
		/// </summary>
		private static Effect m_Shader;

		public override Effect Shader
		{
			get
			{
				if (m_Shader == null)
				{
					// HiDef loads the TexNormShadReflect effect; any other profile gets
					// TexNormReflect instead.
					if (m_Graphics.GraphicsProfile == GraphicsProfile.HiDef)
						m_Shader = m_Content.Load<Effect>("HiDefFrameworkContent/Effects/Materials/TexNormShadReflect");
					else
						m_Shader = m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/TexNormReflect");
				}
				return m_Shader;
			}
		}

		public TexNormShadReflect(MaterialSetComponent materialSet)
			: base(materialSet)
		{
			ColorTexture = null;
			NormalTexture = null;
			Reflectivity = 0;
			ReflectionMipBias = 0;
			SpecularPower = 10;
			SpecularAmount = 0.5f;
			Tint = Color.White.ToVector4();
		}

		public override void ApplyMaterialParameters()
		{
			// Only parameters the loaded effect declares get set, so both shader variants accept
			// the same calls.
			SetShaderParameterIfExists("gColorTex", ColorTexture);
			SetShaderParameterIfExists("gNormalTex", NormalTexture);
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
			// Base settings load first; the two textures are then reset to blank placeholders, so
			// earlier texture values never survive a reload.
			base.LoadSettings(materialNode);

			// Load shader dependent defaults (such as Color Tint and Blank)
			// When overridden by the settings file below, we make sure we only override the given properties.
			ColorTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank");
			NormalTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank_NRM");

			XElement optionNode = materialNode.Element("Options");
			// Without an Options element the non-texture values keep whatever they held before
			// this call.
			if (optionNode == null)
				return;

			ParsingUtilities.GetXmlAssetPathAndLoadAsset(optionNode, "ColorTexturePath", m_Content, ref ColorTexture);
			ParsingUtilities.GetXmlAssetPathAndLoadAsset(optionNode, "NormalTexturePath", m_Content, ref NormalTexture);
			ParsingUtilities.GetXmlFloatValue(optionNode, "Reflectivity", ref Reflectivity);
			ParsingUtilities.GetXmlFloatValue(optionNode, "ReflectionMipBias", ref ReflectionMipBias);
			ParsingUtilities.GetXmlFloatValue(optionNode, "SpecularPower", ref SpecularPower);
			ParsingUtilities.GetXmlFloatValue(optionNode, "SpecularAmount", ref SpecularAmount);
			ParsingUtilities.GetXmlVector4Value(optionNode, "Tint", ref Tint);
		}
	}
}
