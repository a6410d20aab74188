using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Applies a specified transformation to all transforms of objects parented to this object's parent,
    /// and their children. The transformation can be considered the "zero state" transformation
    /// if objects that would have been stored in this component's container previously are now in
    /// its grandparent's container.
    /// </summary>
    public class PreTransformComponent : FrameworkComponent
    {
        /// <summary>
        /// Identity leaves child transforms unchanged until a World matrix is assigned.
        /// </summary>
        public PreTransformComponent()
        {
            World = Matrix.Identity;
        }

        public PreTransformComponent(Matrix world) : this()
        {
            World = world;
        }

        public Matrix World;
    }
}
