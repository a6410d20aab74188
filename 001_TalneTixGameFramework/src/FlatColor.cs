/*
 * Defines a material drawn with one shared shader and a single colour. Tint starts as violet and
 * can be replaced from the XML Options element. It is pushed to the shader as gTint before the
 * base material's own parameters.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    public class FlatColor : Material
    {
        public Vector4 Tint;

        /// <summary>
        /// Static, so all FlatColor instances share one Effect, which is loaded through m_Content
        /// on first access.
        /// </summary>
        private static Effect m_Shader;
        public override Effect Shader
        {
            get
            {
                if( m_Shader == null )
                {
                    m_Shader = m_Content.Load<Effect>("GameFrameworkContent/Effects/Materials/FlatColor");
                }
                return m_Shader;
            }
        }

        public FlatColor( MaterialSetComponent materialSet ) : base( materialSet )
        {
            Tint = Color.Violet.ToVector4();
        }

        public override void ApplyMaterialParameters()
        {
            SetShaderParameterIfExists("gTint", Tint);
            base.ApplyMaterialParameters();
        }

        public override Vector4 GetTint()
        {
            return Tint;
        }

        public override void LoadSettings( XElement materialNode )
        {
            base.LoadSettings(materialNode);

            XElement optionsNode = materialNode.Element("Options");
            // Without an Options element the violet tint set in the constructor is kept.
            if( optionsNode == null )
            {
                return;
            }

            ParsingUtilities.GetXmlVector4Value(optionsNode, "Tint", ref Tint);
        }
    }
}
