/*
 * Command carrying the step index to jump to; Command.Goto sets Step.
 */
namespace TalneTix.GameFramework
{
	public class GotoCommand : Command
	{
		public int Step;
	}
}
