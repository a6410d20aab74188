using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    public class ColorNormShad : Material
    {
        #region Public Fields

        /// <summary>
        /// The normal texture.
        /// </summary>
        public Texture2D NormalTexture;

        /// <summary>
        /// The sharpness of specular highlights.
        /// Higher values are sharper.
        /// </summary>
        public float SpecularPower;

        /// <summary>
        /// The intensity of specular highlights.
        /// Higher values are brighter.
        /// </summary>
        public float SpecularAmount;

        /// <summary>
        /// The color (with alpha) of this material times the
        /// color (with alpha) at the given texture coordinate.
        /// </summary>
        public Vector4 Tint;

        #endregion
        #region Private Static Fields

        /// <summary>
        /// The shader file.
        /// </summary>
        private static Effect m_Shader;

        #endregion
        #region Properties

        /// <summary>
        /// The shader file for this material.
        /// </summary>
        public override Effect Shader
        {
            get
            {
                // The effect is static, so every ColorNormShad shares one. The graphics profile of
                // whichever instance first reads Shader decides which effect all of them use.
                if (m_Shader == null)
                {
                    if (m_Graphics.GraphicsProfile == GraphicsProfile.HiDef)
                    {
                        // The HiDef profile gets the effect with specular terms.
                        m_Shader = m_Content.Load<Effect>("HiDefFrameworkContent/Effects/Materials/ColorNormShad");
                    }
                    else
                    {
                        // Any other profile gets the plainer ColorNorm effect.
                        m_Shader = m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/ColorNorm");
                    }
                }
                return m_Shader;
            }
        }
        
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new <see cref="Material">Material</see> based on the ColorNormal
        /// file.
        /// </summary>
        /// <param name="materialSet">The owning <see cref="MaterialSetComponent"/>.</param>
        public ColorNormShad(MaterialSetComponent materialSet) : base(materialSet)
        {
            NormalTexture = null;
            // These defaults hold until LoadSettings runs or the caller sets the fields.
            SpecularPower = 10;
            SpecularAmount = 0.5f;
            // White is (1, 1, 1, 1), so multiplying by it leaves the texture colour and alpha
            // unchanged.
            Tint = Color.White.ToVector4();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Applies material parameters.
        /// </summary>
        public override void ApplyMaterialParameters()
        {
            SetShaderParameterIfExists("gNormalTex", NormalTexture);
            SetShaderParameterIfExists("gTint", Tint);
            SetShaderParameterIfExists("gSpecularAmount", SpecularAmount);
            SetShaderParameterIfExists("gSpecularPower", SpecularPower);

            base.ApplyMaterialParameters();
        }

        /// <summary>
        /// Gets the tint of this material.
        /// </summary>
        /// <returns>The tint.</returns>
        public override Vector4 GetTint()
        {
            return Tint;
        }

        /// <summary>
        /// Loads ColorNormal settings from XML.
        /// </summary>
        /// <param name="materialNode">The user data node for the material.</param>
        public override void LoadSettings(XElement materialNode)
        {
            // The base settings load first. The blank normal map then replaces the null set in the
            // constructor, so any material that has loaded settings has a normal texture even when
            // no Options node exists.
            base.LoadSettings(materialNode);

            // Set defaults
            NormalTexture = m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank_NRM");

            // Find options node
            XElement optionsNode = materialNode.Element("Options");
            // Without Options, specular power, specular amount and tint keep their constructor
            // values of 10, 0.5 and white.
            if (optionsNode == null)
                return;

            // Load XML settings if present
            ParsingUtilities.GetXmlAssetPathAndLoadAsset<Texture2D>(optionsNode, "NormalTexturePath", m_Content, ref NormalTexture);

            // Passed by ref, so the helper writes straight into the field.
            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularPower", ref SpecularPower);

            ParsingUtilities.GetXmlFloatValue(optionsNode, "SpecularAmount", ref SpecularAmount);

            ParsingUtilities.GetXmlVector4Value(optionsNode, "Tint", ref Tint);
        }

        #endregion
    }
}
