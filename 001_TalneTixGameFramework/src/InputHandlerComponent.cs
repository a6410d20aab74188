using System;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A component that processes input events, typically keyboard and mouse events but potentially
   /// also touch events or others. This component should contain a single delegate property of a
   /// method which takes an InputContext. Since the input handler component
   /// is typically stored at the end of a game object component list, it is primarily in front
   /// in rendering order and behind in input event order.
   /// </summary>
   public class InputHandlerComponent : FrameworkComponent
   {
      /// <summary>
      /// New handlers start active.
      /// </summary>
      public InputHandlerComponent ()
      {
         IsActive = true;
      }

      /// <summary>
      /// Create an input handler component with the given input handling delegate.
      /// </summary>
      /// <param name="handleInputDelegate">Delegate to call when handling input.</param>
      public InputHandlerComponent (Action<InputContext> handleInputDelegate)
         : this()
      {
         // HandleInput may be null, and this constructor does not check it.
         HandleInput = handleInputDelegate;
      }

      /// <summary>
      /// Checks if an object is a handler and is active.
      /// </summary>
      /// <param name="component">Component to check</param>
      /// <returns>Returns true if the passed in framework component is of type handler and has a flag
      /// indicating that it is active.</returns>
      public static bool HandlerIsActive (FrameworkComponent component)
      {
         // This is an exact type match, so subclasses of InputHandlerComponent never count as
         // active here.
         return component.GetType() == typeof (InputHandlerComponent) &&
            ((InputHandlerComponent) component).IsActive;
      }

      /// <summary>
      /// The actions handler - the input handler entry point. It should accept an InputContext object.
      /// </summary>
      public Action<InputContext> HandleInput;

      /// <summary>
      /// Indicates whether this component should be passed InputContext instances.
      /// </summary>
      public bool IsActive;
   }
}
