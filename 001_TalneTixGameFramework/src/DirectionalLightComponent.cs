/*
 * Plain data for a directional light. It defaults to opaque white with shadows on, and its
 * direction (-1,1,1) is normalized to about (-0.577, 0.577, 0.577).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class DirectionalLightComponent : RenderableComponent
    {
        public Vector4 Color;
		public Vector3 Direction;
        public bool ShadowsEnabled;

        public DirectionalLightComponent()
		{
            Direction = new Vector3(-1, 1, 1);
            Direction.Normalize();
            Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            ShadowsEnabled = true;
        }
    }
}
