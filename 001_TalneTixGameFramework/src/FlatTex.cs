using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A simple material that renders a texture, modulated by some color.
   /// </summary>
   public class FlatTex : Material
   {
      /// <summary>
      /// The texture to render.
      /// </summary>
      public Texture2D ColorTexture;

      /// <summary>
      /// A color to modulate the texture's base color value.
      /// </summary>
      public Vector4 Tint;

      /// <summary>
      /// The shader associated with this material. Storing the effect in a static field of the
      /// things that use it provides a simple singleton-like mechanism for managing the memory
      /// used by the effect.
      /// </summary>
      private static Effect m_Shader;
      /// <summary>
      /// The effect is static, so every FlatTex instance shares one loaded shader.
      /// </summary>
      public override Effect Shader
      {
         get
         {
            // Loaded lazily on first access, which requires m_Content to be available by then.
            if (m_Shader == null)
               m_Shader = m_Content.Load <Effect> ("GameFrameworkContent/Effects/Materials/FlatTex");
            return m_Shader;
         }
      }
      
      /// <summary>
      /// Creates a new instance of the Material component for the given material set.
      /// </summary>
      /// <param name="materialSet">The material set containing this material.</param>
      public FlatTex (MaterialSetComponent materialSet) : base (materialSet)
      {
         // Stays null until LoadSettings runs; only then is a blank texture assigned.
         ColorTexture = null;
         // White tint leaves the texture colors unchanged.
         Tint = Color.White.ToVector4();
      }

      /// <summary>
      /// Applies the material's settings to the shader.
      /// </summary>
      public override void ApplyMaterialParameters()
      {
         // Parameters absent from the shader are skipped rather than causing an error.
         SetShaderParameterIfExists ("gColorTex", ColorTexture);
         SetShaderParameterIfExists ("gTint", Tint);
         // The base parameters are applied after this material's own ones.
         base.ApplyMaterialParameters();
      }

      /// <summary>
      /// Get the material's Color Texture.
      /// </summary>
      public override Texture2D GetColorTexture()
      {
         return ColorTexture;
      }

      /// <summary>
      /// Gets the material's Tint color.
      /// </summary>
      public override Vector4 GetTint()
      {
         return Tint;
      }

      /// <summary>
      /// Loads the XML settings for this material.
      /// </summary>
      /// <param name="materialNode">An XElement, which is the root XML element containing all of
      /// the settings that we are interested in.</param>
      public override void LoadSettings(XElement materialNode)
      {
         // Read the common settings
         base.LoadSettings (materialNode);

         // Load the color texture to default to a blank texture. This doesn't necessarily mean that
         // we're going to get a light-blue color - the blank texture is drawn all white and tinted
         // by the tint setting.
         ColorTexture = m_Content.Load <Texture2D>("GameFrameworkContent/Textures/Blank");

         // Load the settings that are specific to the flat material.
         XElement optionsNode = materialNode.Element ("Options");
         // Without an Options element the blank texture and the existing tint stay in place.
         if (optionsNode == null)
            return;
         // ColorTexture is passed by ref so it keeps the blank texture when the path is absent.
         ParsingUtilities.GetXmlAssetPathAndLoadAsset <Texture2D> (optionsNode, "ColorTexturePath", m_Content, ref ColorTexture);
         // Tint likewise keeps its current value when the element is missing.
         ParsingUtilities.GetXmlVector4Value (optionsNode, "Tint", ref Tint);
      }
   }
}
