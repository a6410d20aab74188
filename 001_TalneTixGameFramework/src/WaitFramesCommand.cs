/*
 * A command carrying a count of frames to wait.
 */
namespace TalneTix.GameFramework
{
	public class WaitFramesCommand : Command
	{
		public int Frames;
	}
}
