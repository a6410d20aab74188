/*
 * Extension returning a Rectangle's width and height as a Vector2, e.g. 64 by 32 gives (64, 32).
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public static class RectangleExtensions
	{
		public static Vector2 GetSize(this Rectangle rectangle)
		{
			return new Vector2(rectangle.Width, rectangle.Height);
		}
	}
}
