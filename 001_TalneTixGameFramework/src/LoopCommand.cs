namespace TalneTix.GameFramework
{
   /// <summary>
   /// This command allows the particle system to start over at the first position. It can
   /// be used as a kind of periodic command within a particle system using the use of
   /// jump labels. This is intended to be used as a kind of infinite loop.
   /// </summary>
   public class LoopCommand : Command
   {
      /// <summary>
      /// Empty constructor.
      /// </summary>
      public LoopCommand () : base () { }
   }
}
