/*
 * Command that holds a duration in its public Seconds field.
 */
namespace TalneTix.GameFramework {
	public class WaitSecondsCommand : Command {
		public float Seconds;
		public WaitSecondsCommand() {
		}

	}
}
