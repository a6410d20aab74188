/*
 * Carries the two 2D entities about to collide and their collision response.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public class BeforeCollision2dEventArgs
	{
		public Entity2dComponent ThisEntity;
		public Entity2dComponent OtherEntity;
		public Collision2dResponse Response;
	}
}
