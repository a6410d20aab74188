/*
 * Wraps one DirectionalSpriteLightComponent in a game object and exposes it through C. The
 * parent-only constructor supplies a default name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class DirectionalSpriteLight : GameObject
    {
        public DirectionalSpriteLightComponent C;
        public DirectionalSpriteLight(string name, GameObject parent)
            : base(name,parent)
        {
            C = new DirectionalSpriteLightComponent();
            AddComponent(C);
        }

        public DirectionalSpriteLight(GameObject parent)
            : this("DirectionalSpriteLight", parent)
        {
        }
    }
}
