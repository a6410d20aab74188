/*
 * Material with a colour texture, normal map, specular settings and a tint. Its effect is loaded
 * once into a static field shared by every instance. The HiDef shadowed effect or the plain
 * TexNorm effect is chosen from the graphics profile of the first instance that asks.
 * ApplyMaterialParameters writes this class's values and then the base alpha threshold.
 * LoadSettings reads the common fields, resets both textures to blank defaults, and lets an
 * optional Options element override them and the other values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    public class TexNormShad : Material
    {
        private static Effect m_Shader = null;

        public Texture2D ColorTexture;

        public Texture2D NormalTexture;

        public float SpecularPower;

        public float SpecularAmount;

        public Vector4 Tint;


        public override Effect Shader
        {
            get
            {
                if (TexNormShad.m_Shader == null)
                {
                    if (this.m_Graphics.GraphicsProfile == GraphicsProfile.HiDef)
                    {
                        TexNormShad.m_Shader = this.m_Content.Load<Effect>("HiDefFrameworkContent/Effects/Materials/TexNormShad");
                    }
                    else
                    {
                        TexNormShad.m_Shader = this.m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/TexNorm");
                    }
                }
                return TexNormShad.m_Shader;
            }
        }

        /// <summary>
        /// Both textures stay null until LoadSettings runs or a caller assigns them, so
        /// GetColorTexture returns null before then.
        /// </summary>
        public TexNormShad(MaterialSetComponent materialSet) : base(materialSet)
        {
            this.ColorTexture = null;
            this.NormalTexture = null;
            this.SpecularPower = 10f;
            this.SpecularAmount = 0.5f;
            this.Tint = Color.White.ToVector4();
        }

        public override void ApplyMaterialParameters()
        {
            this.SetShaderParameterIfExists("gColorTex", this.ColorTexture);
            this.SetShaderParameterIfExists("gNormalTex", this.NormalTexture);
            this.SetShaderParameterIfExists("gTint", this.Tint);
            this.SetShaderParameterIfExists("gSpecularAmount", this.SpecularAmount);
            this.SetShaderParameterIfExists("gSpecularPower", this.SpecularPower);
            base.ApplyMaterialParameters();
        }

        public override Texture2D GetColorTexture()
        {
            return this.ColorTexture;
        }

        public override Vector4 GetTint()
        {
            return this.Tint;
        }

        /// <summary>
        /// Blank textures are loaded before Options is checked, so a material without an Options
        /// element still has both textures. It also keeps the constructor's specular values and
        /// tint.
        /// </summary>
        public override void LoadSettings(XElement materialNode)
        {
            base.LoadSettings(materialNode);
            this.ColorTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank");
            this.NormalTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank_NRM");
            XElement optionsNode = materialNode.Element("Options");
            if (optionsNode == null)
            {
                return;
            }
            ParsingUtilities.GetXmlAssetPathAndLoadAsset<Texture2D>(optionsNode, "ColorTexturePath", this.m_Content, ref this.ColorTexture);
            ParsingUtilities.GetXmlAssetPathAndLoadAsset<Texture2D>(optionsNode, "NormalTexturePath", this.m_Content, ref this.NormalTexture);
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularPower", ref this.SpecularPower);
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularAmount", ref this.SpecularAmount);
            ParsingUtilities.GetXmlVector4Value(optionsNode, "Tint", ref this.Tint);
        }
    }

}
