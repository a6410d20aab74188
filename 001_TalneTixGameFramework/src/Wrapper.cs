namespace TalneTix.GameFramework
{
   /// <summary>
   /// A game object that wraps an instance of a legacy component. This is useful for having
   /// a class into which old components can be loaded using the component loaders system but
   /// which new technology is added to.
   /// </summary>
   /// <typeparam name="T">The type of component to wrap. Must include a constructor with no
   /// parameters that operates without throwing an exception.</typeparam>
   public class Wrapper <T> : GameObject where T : FrameworkComponent, new ()
   {
      /// <summary>
      /// A reference to the component being wrapped. Game objects store their components in
      /// a list so that they frequently change and so that they can be ordered to ensure that
      /// updates and renderings occur in a meaningful order, and so this component is
      /// essentially just stored as a second reference to component hosted by this game
      /// object.
      /// </summary>
      public T C;

      /// <summary>
      /// Creates and adds the wrapped component.
      /// </summary>
      /// <param name="title">The name of the game object</param>
      /// <param name="parent">The parent object of this game object</param>
      public Wrapper (string title, GameObject parent) : base (title, parent)
      {
         // The new T() constraint guarantees this call compiles; a constructor that throws here
         // leaves the wrapper without its component.
         C = new T ();
         // C is a second reference to the component held in the game object's component list, so
         // removing it from that list does not clear C.
         AddComponent (C);
      }

      /// <summary>
      /// Creates and adds the wrapped component.
      /// </summary>
      /// <param name="parent">The parent of this game object</param>
      public Wrapper (GameObject parent) : 
         base ("ComponentWrapper<" + typeof(T).Name + ">", parent)
      {
         // Same creation as the titled constructor, but the title is derived from the type name,
         // e.g. "ComponentWrapper<SoundBankComponent>".
         C = new T ();
         AddComponent (C);
      }

      /// <summary>
      /// Creates and adds the wrapped component.
      /// </summary>
      public Wrapper () : base ("ComponentWrapper<" + typeof (T).Name + ">")
      {
         // This wrapper has no parent, so it stays outside any hierarchy until added somewhere.
         C = new T ();
         AddComponent (C);
      }

      /// <summary>
      /// Wraps a preallocated component 
      /// </summary>
      /// <param name="parent">A parent for the wrapper object</param>
      /// <param name="wrappedComponent">The component to wrap. The wrapper is assumed to have
      /// sole ownership of the component. It will also change the owner of the component.</param>
      public Wrapper (GameObject parent, T wrappedComponent) : 
         base ("ComponentWrapper<" + typeof (T).Name + ">", parent)
      {
         // The supplied component is not created here; adding it to this object takes it over, so
         // it should not stay hosted elsewhere.
         this.C = wrappedComponent;
         AddComponent (this.C);
      }
   }
}
