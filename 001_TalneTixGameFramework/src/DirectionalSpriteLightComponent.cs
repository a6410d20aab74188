/*
 * Plain data for a directional light used with sprites, tagged with a GroupId. It defaults to
 * white light, a white ambient with alpha 0.1, and the direction (-1,1,1) normalized to unit
 * length.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class DirectionalSpriteLightComponent : RenderableComponent
    {
        public Vector4 Ambient;
        public Vector4 Color;
        public Vector3 Direction;
        public int GroupId;

        public DirectionalSpriteLightComponent()
        {
            Ambient = new Vector4(1, 1, 1, 0.1f);
            Color = Microsoft.Xna.Framework.Color.White.ToVector4();
            Direction = new Vector3(-1, 1, 1);
            Direction.Normalize();
        }
    }
}
