using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A game object for displaying text. This object contains a text component and provides a
   /// reference to that component for modification. This object will auto-load the debug text
   /// font, providing that the immutable content manager is preloaded with that font (which is
   /// done by default).
   /// </summary>
   public class Text : GameObject
   {
      /// <summary>
      /// A backwards reference to the renderable component.
      /// </summary>
      public TextComponent C;

      /// <summary>
      /// Creates and inserts the child object.
      /// </summary>
      /// <param name="name">The name of the game object</param>
      /// <param name="parent">The parent of this game object</param>
      public Text (string name, GameObject parent) : base (name, parent)
      {
         // The debug font must exist in the content manager, or this constructor fails.
         C = new TextComponent();
         C.Font = GetContentManager().Load <SpriteFont>("GameFrameworkContent/Fonts/DebugFont");
         // C is kept as a direct reference to the component added here.
         AddComponent (C);
      }

      /// <summary>
      /// Creates and inserts a child object
      /// </summary>
      /// <param name="parent">The parent of this game object</param>
      public Text (GameObject parent) : this ("Text", parent)
      {
      }
   }
}
