/*
 * Pairs a world transform with a color tint, describing one model instance.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public struct InstanceParameters
	{
		public Matrix Transform;
		public Vector4 Tint;

		public InstanceParameters(Matrix transform, Vector4 tint)
		{
			Transform = transform;
			Tint = tint;
		}
	}
}
