/*
 * Holds a sky cube texture, orientation (identity by default) and tint (opaque white by default);
 * the parent overload attaches itself to that object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class SkyCubeComponent : RenderableComponent
	{
		public TextureCube CubeTexture;
		public Matrix Orientation;
		public Vector4 Tint;

		public SkyCubeComponent()
		{
			Orientation = Matrix.Identity;
			Tint = new Vector4(1, 1, 1, 1);
		}

		public SkyCubeComponent(GameObject parent)
			: this()
		{
			parent.AddComponent(this);
		}
	}
}
