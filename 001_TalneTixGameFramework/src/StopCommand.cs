namespace TalneTix.GameFramework
{
   /// <summary>
   /// Represents a kind of command. For use in particle systems.
   /// The kind of command holds all of the required attributes in one.
   /// </summary>
   public class StopCommand : Command
   {
      /// <summary>
      /// No members.
      /// </summary>
      public StopCommand () { }
   }
}
