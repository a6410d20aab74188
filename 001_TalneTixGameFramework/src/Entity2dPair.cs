using System;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Used for collision detection, and stores data on either a previously colliding or colliding pair of Entity2d components
    /// </summary>
    public class Entity2dPair:IEquatable<Entity2dPair>
    {
        /// <summary>
        /// The first entity
        /// </summary>
        public Entity2dComponent Entity1;
        /// <summary>
        /// The second entity
        /// </summary>
        public Entity2dComponent Entity2;
        /// <summary>
        /// Marks the pair as current.
        /// </summary>
        public bool IsCurrent;
        /// <summary>
        /// Used for larger objects that have multiple shapes.  Set if there's currently an overlap detected between one of the parts of object1 with one of the parts of object2.
        /// </summary>
        public bool OverlapBegan;
        /// <summary>
        /// Helper variable to detect when we're no longer overlapping
        /// </summary>
        public bool AfterCollisionTriggered;
        
        /// <summary>
        /// Both entities start null; the caller fills them in before the pair is compared or
        /// printed.
        /// </summary>
        public Entity2dPair()
	    {
	    }

        /// <summary>
        /// Order-insensitive: (A, B) equals (B, A), so a pair is found again whichever entity was
        /// listed first. Passing null throws, because other is dereferenced.
        /// </summary>
        public bool Equals(Entity2dPair other)
        {
            return (other.Entity1 == Entity1 && other.Entity2 == Entity2) || (other.Entity1 == Entity2 && other.Entity2 == Entity1);
        }

        public override string ToString()
        {
            // Falls back to the default text unless both entities and both owners are set, so
            // printing a half-filled pair never throws.
            if (Entity1 != null && Entity2 != null && Entity1.Owner != null && Entity2.Owner != null)
                return Entity1.Owner.Name + " " + Entity2.Owner.Name;
            else
                return base.ToString();
        }
    }
}
