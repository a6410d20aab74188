using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Provides information about the collision between two objects.  This is used by entity responses to defer the positional adjustment of objects until after all collision detection and response has been executed
    /// </summary>
    public class AfterCollision2dEventArgs
    {
        public Entity2dComponent ThisEntity;
        public Entity2dComponent OtherEntity;

        /// <summary>
        /// ThisEntity and OtherEntity must be set before GetPointOfContact is called, because they
        /// are dereferenced there.
        /// </summary>
        public AfterCollision2dEventArgs()
	    {
	    }

        /// <summary>
        /// Just asks for the point of contact from the two boxes
        /// </summary>
        /// <returns></returns>
        public Vector2 GetPointOfContact()
        {
            // Without a box on either side there is no contact point, and zero is returned instead
            // of throwing.
            if (ThisEntity.Box == null || OtherEntity.Box == null)
                return Vector2.Zero;
            return ThisEntity.Box.GetPointOfContact(OtherEntity.Box);
        }

    }
}
