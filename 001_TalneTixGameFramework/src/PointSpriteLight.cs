/*
 * Wraps one PointSpriteLightComponent in a game object and exposes it through C. The parent-only
 * constructor supplies a default name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class PointSpriteLight : GameObject
    {
        public PointSpriteLightComponent C;
        public PointSpriteLight(string name, GameObject parent)
            : base(name,parent)
        {
            C = new PointSpriteLightComponent();
            AddComponent(C);
        }

        public PointSpriteLight(GameObject parent)
            : this("PointSpriteLight", parent)
        {
        }
    }
}
