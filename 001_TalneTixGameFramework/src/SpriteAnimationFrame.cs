/*
 * Pairs a sheet frame index with a time offset.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public struct SpriteAnimationFrame
	{
		public int SheetFrameIndex;
		public float TimeOffset;
		
		public override string ToString()
		{
			// Gives e.g. "3:0.25"; the float is formatted with the current culture, so it may
			// print "3:0,25".
			return SheetFrameIndex.ToString() + ":" + TimeOffset.ToString();
		}
	}
}
