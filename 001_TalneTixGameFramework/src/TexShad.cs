/*
 * A textured material with tint and specular settings. It passes those values to its shader and
 * loads them from a material's XML Options element. The shader is loaded once into a static field
 * shared by all instances: the HiDef TexShad effect when the device runs the HiDef profile, and
 * the plain Tex effect otherwise.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class TexShad : Material
	{
		//Note that this class does not reload the texture because we have
		//no way of knowing what the intended new texture path is.

		public override Effect Shader
		{
		    get
            {
                // Whichever instance asks first loads the effect through its own content manager.
                // Later instances get the cached effect, and the profile is not checked again.
                if (m_Shader == null)
                {
                    if (m_Graphics.GraphicsProfile == GraphicsProfile.HiDef)
                    {
						m_Shader = m_Content.Load<Effect>("HiDefFrameworkContent/Effects/Materials/TexShad");
                    }
                    else
                    {
                        m_Shader = m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/Tex");
                    }
                }
                return m_Shader;
		    }
		}

		private static Effect m_Shader;

        public Texture2D ColorTexture;
		public float SpecularPower;
		public float SpecularAmount;
        public Vector4 Tint;

		public TexShad(MaterialSetComponent materialSet) : base(materialSet)
		{
			ColorTexture = null;
            SpecularPower = 10.0f;
            SpecularAmount = 0.5f;
            Tint = Color.White.ToVector4();
		}

		public override void ApplyMaterialParameters()
		{
		    // This material's four values are set before the base class applies its own
		    // parameters.
		    SetShaderParameterIfExists("gColorTex", ColorTexture);
            SetShaderParameterIfExists("gTint", Tint);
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
            base.LoadSettings(materialNode);
            
            // The blank texture is assigned before the options are read, so a material with no
            // Options element or no ColorTexturePath still has a texture.
            ColorTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank");

            var optionsNode = materialNode.Element("Options");
            if (optionsNode == null)
            {
                // Without an Options element, the specular values and tint keep their constructor
                // defaults of 10, 0.5 and white.
                return;
            }

            ParsingUtilities.GetXmlAssetPathAndLoadAsset(optionsNode, "ColorTexturePath", m_Content, ref ColorTexture);
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularPower", ref SpecularPower);
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularAmount", ref SpecularAmount);
            ParsingUtilities.GetXmlVector4Value(optionsNode, "Tint", ref Tint);
        }
	}
}
