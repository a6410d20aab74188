/*
 * Holds a world matrix, identity unless one is passed to the constructor.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public class PostTransformComponent : FrameworkComponent
	{
		public Matrix World;

		public PostTransformComponent()
		{
			World = Matrix.Identity;
		}

		public PostTransformComponent(Matrix world)
			: this()
		{
			World = world;
		}
	}
}
