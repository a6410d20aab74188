/*
 * A point light as render data: position, RGBA color and radius, defaulting to opaque white at (1,
 * 1, 1) with radius 10.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class PointLightComponent: RenderableComponent
    {
        public Vector4 Color;
        public Vector3 Position;
        public float Radius;

        public PointLightComponent()
        {
            Position = new Vector3(1f, 1f, 1f);
            Color = new Vector4(1f, 1f, 1f, 1f);
            Radius = 10f;
        }
    }
}
