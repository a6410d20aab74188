namespace TalneTix.GameFramework
{
   /// <summary>
   /// A renderable component that is drawn in two dimensions.
   /// </summary>
   public class Renderable2dComponent : RenderableComponent
   {
      /// <summary>
      /// Initialize an empty instance of the component.
      /// </summary>
      public Renderable2dComponent ()
      {
      }
   }
}
