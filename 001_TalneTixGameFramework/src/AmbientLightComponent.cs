/*
 * Holds one ambient light color for rendering, defaulting to a dim gray at full alpha.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Manager-wide ambient light.
	/// </summary>
	public class AmbientLightComponent : RenderableComponent
	{
		public Vector4 Color;

		public AmbientLightComponent()
		{
			Color = new Vector4(0.2f, 0.2f, 0.2f, 1f);
		}
	}
}
