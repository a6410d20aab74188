using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// The base class for 2D collision shapes, which may be owned
    /// by an <see cref="Entity2dComponent"/>.
    /// </summary>
    public abstract class Shape2d
    {
        #region Public Fields

        /// <summary>
        /// The entity which owns this shape.
        /// </summary>
        public Entity2dComponent OwningEntity;

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public abstract Vector2 Position { get; set; }

        #endregion
        #region Public Methods

        /// <summary>
        /// Determines whether this shape is intersecting another shape.
        /// </summary>
        /// <param name="other">The shape to check.</param>
        /// <returns>True if overlapping, otherwise false.</returns>
        public abstract bool IsColliding(Shape2d other);

        /// <summary>
        /// Returns a vector representing how much this shape overlaps
        /// the other shape.
        /// </summary>
        /// <param name="other">The other shape.</param>
        /// <returns>The overlap resolution.</returns>
        public abstract Vector2 GetOverlapResolution(Shape2d other);

        /// <summary>
        /// Returns the owning entity's description if there is one.
        /// </summary>
        public override string ToString()
        {
            // A shape with an owner prints as its entity, so output names the entity.
            if (OwningEntity != null)
                return OwningEntity.ToString();

            // Without an owner, object.ToString gives the type's full name.
            return base.ToString();
        }

        #endregion
    }
}
