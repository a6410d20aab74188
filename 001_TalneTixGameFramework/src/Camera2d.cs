/*
 * Wraps a Camera2dComponent in a GameObject so a 2D camera can sit in the scene tree; the
 * parent-only constructor names it Camera2d.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class Camera2d : GameObject
    {
        public Camera2dComponent C;

        public Camera2d(string name, GameObject parent) : base(name, parent)
        {
            C = new Camera2dComponent();
            AddComponent(C);
        }

        public Camera2d(GameObject parent) : this("Camera2d", parent)
        {
        }
    }
}
