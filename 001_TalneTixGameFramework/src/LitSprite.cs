using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A simple object that draws a lit <see cref="LitSpriteComponent"/>.
    /// </summary>
    public class LitSprite : GameObject
    {
        #region Public Fields

        /// <summary>
        /// The lit sprite component.
        /// </summary>
        public LitSpriteComponent C;

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a lit sprite.
        /// </summary>
        public LitSprite(string name, GameObject parent) : base(name, parent)
        {
            // All three textures are set before the component joins the object.
            C = new LitSpriteComponent();

            // Default to an empty color + normal texture, and a black specular texture.
            // This allows any rectangle source and tint to be applied to the sprite if desired.
            C.ColorTexture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelTransparent");
            C.NormalTexture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelTransparent");
            // The specular texture is black, which adds no specular highlight unless it is
            // replaced.
            C.SpecularTexture = GetContentManager().Load<Texture2D>("GameFrameworkContent/Textures/1PixelBlack");

            // Added only after the textures are assigned, so the object never holds this component
            // with null textures.
            AddComponent(C);
        }

        /// <summary>
        /// Creates a lit sprite.
        /// </summary>
        public LitSprite(GameObject parent)
            : this("Sprite", parent)
        {
        }

        #endregion
    }
}
