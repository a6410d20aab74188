using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A 2D collision shape that is an axis-aligned bounding box (AABB).
    /// Supports scaling and offsets from position.
    /// </summary>
    public class BoxShape2d : Shape2d
    {
        #region Public Fields

        /// <summary>
        /// The top-left coordinates of the rectangle.
        /// </summary>
        public Vector2 TopLeft = new Vector2(-.5f, -.5f);

        /// <summary>
        /// The bottom-right coordinates of the rectangle.
        /// </summary>
        public Vector2 BottomRight = new Vector2(63.5f, 63.5f);

        /// <summary>
        /// An offset from the entity's position to draw the rectangle.
        /// </summary>
        public Vector2 PositionOffset = new Vector2(32f, 32f);

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the size of the rectangle.
        /// </summary>
        public Vector2 Size
        {
            // With the default fields, this is (64, 64).
            get { return BottomRight - TopLeft; }
            set
            {
                // Position must be read before PositionOffset changes below, since the getter
                // depends on the offset. For example, a default box at (31.5, 31.5) resized to
                // (10, 10) gets TopLeft (26.5, 26.5), BottomRight (36.5, 36.5) and offset (5, 5),
                // and keeps its position.
                Vector2 position = Position;

                TopLeft = position - value / 2;
                BottomRight = position + value / 2;
                PositionOffset = value / 2;
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                // Position equals the centre only while the offset is half the size, as the Size
                // setter and SetShapeFromPixelRectangle leave it.
                return TopLeft + PositionOffset;
            }
            set
            {
                // The size is taken before TopLeft moves, so moving never resizes the box.
                Vector2 originalSize = BottomRight - TopLeft;

                TopLeft = value - PositionOffset;
                BottomRight = TopLeft + originalSize;
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Just a plain vanilla constructor.
        /// </summary>
        public BoxShape2d()
        {
        }

        /// <summary>
        /// Constructs a shape from the top left pixel and a rectangle size.
        /// </summary>
        public BoxShape2d(Vector2 topLeft, Vector2 size)
        {
            SetShapeFromPixelRectangle(topLeft, size);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Sets the shape from a completely unscaled rectangle. This will convert
        /// the coordinate system to the actual top left corner, and set the
        /// position offset to the center.
        /// </summary>
        /// <param name="topLeft">The top left pixel of the rectangle source.</param>
        /// <param name="size">The size of the rectangle source.</param>
        public void SetShapeFromPixelRectangle(Vector2 topLeft, Vector2 size)
        {
            // Corners sit half a pixel before the pixel grid. For example, topLeft (0, 0) with
            // size (64, 64) gives TopLeft (-0.5, -0.5), BottomRight (63.5, 63.5) and offset (32,
            // 32), which are the field defaults.
            this.TopLeft = topLeft - new Vector2(.5f, .5f);
            this.BottomRight = this.TopLeft + size;
            this.PositionOffset = size / 2;
        }

        #endregion
        #region Public Overrides/Implemented Methods

        /// <summary>
        /// Determines whether the entity is intersecting another entity.
        /// </summary>
        /// <param name="other">The entity to check.</param>
        /// <returns>True if overlapping, otherwise false.</returns>
        public override bool IsColliding(Shape2d other)
        {
            bool result = false;

            BoxShape2d otherAs = other as BoxShape2d;
            if (otherAs != null)
            {
                // Only box-to-box tests are made. Any other shape type is never colliding. Edges
                // that merely touch, with equal coordinates, do not count as overlap.
                result = true;

                // "Exclusive"
                if (otherAs.TopLeft.X >= BottomRight.X || 
                    otherAs.BottomRight.X <= TopLeft.X || 
                    otherAs.TopLeft.Y >= BottomRight.Y || 
                    otherAs.BottomRight.Y <= TopLeft.Y)
                    result = false;
            }

            return result;
        }

        public Vector2 GetPointOfContact(BoxShape2d other)
        {
            // Edges within one unit of each other count as touching. X sides are tested before Y
            // sides. If no edge is near, the result is (0, 0).
            float threshold = 1.0f;

            float leftToRight = Math.Abs(TopLeft.X - other.BottomRight.X);
            float rightToLeft = Math.Abs(BottomRight.X - other.TopLeft.X);
            float topToBottom = Math.Abs(TopLeft.Y - other.BottomRight.Y);
            float bottomToTop = Math.Abs(BottomRight.Y - other.TopLeft.Y);

            Vector2 contact = Vector2.Zero;
            if (leftToRight < threshold || rightToLeft < threshold)
            {
                // Contact Y is the midpoint of the vertical span the two boxes share.
                contact.Y = (Math.Max(TopLeft.Y, other.TopLeft.Y) + Math.Min(BottomRight.Y, other.BottomRight.Y)) / 2.0f;
                if (leftToRight < rightToLeft)
                    contact.X = TopLeft.X;
                else
                    contact.X = BottomRight.X;
            }
            else if (topToBottom < threshold || bottomToTop < threshold)
            {
                contact.X = (Math.Max(TopLeft.X, other.TopLeft.X) + Math.Min(BottomRight.X, other.BottomRight.X)) / 2.0f;
                if (topToBottom < bottomToTop)
                    contact.Y = TopLeft.Y;
                else
                    contact.Y = BottomRight.Y;
            }

            return contact;
        }

        /// <summary>
        /// Returns a vector representing how much this shape overlaps
        /// the other shape, times an inverse normal. E.g., if this AABB
        /// is +halfsize overlapping another to the left, the result will be
        /// -halfsize, telling us how far up this shape is overlapping the point
        /// of contact on this side, times -1 (an opposing normal).
        /// </summary>
        /// <param name="other">The other shape.</param>
        /// <returns>The normal.</returns>
        public override Vector2 GetOverlapResolution(Shape2d other)
        {
            // Both shapes need an OwningEntity, and the motion used is this entity's velocity
            // relative to the other's.
            Vector2 velocity = this.OwningEntity.Velocity - other.OwningEntity.Velocity;
            
            // Get all 4 capping normal values
            Vector2 normalX = Vector2.Zero, normalY = Vector2.Zero;

            BoxShape2d otherAs = other as BoxShape2d;
            if (otherAs != null)
            {
                // FYI -- we need these weird +/-s because of the pixel offset of the 
                // whole form of our normal data (defaulting to -0.5 to 63.5)
                if (velocity.X < 0)
                {
                    // When moving left, this pushes right by the overlap. For example, with
                    // TopLeft.X = 10 and otherAs.BottomRight.X = 12, the result is (2, 0).
                    normalX = new Vector2(otherAs.BottomRight.X - TopLeft.X, 0);
                }
                else
                {
                    normalX = new Vector2(otherAs.TopLeft.X - BottomRight.X, 0);
                }
                if (velocity.Y < 0)
                {
                    normalY = new Vector2(0, otherAs.BottomRight.Y - TopLeft.Y);
                }
                else
                {
                    normalY = new Vector2(0, otherAs.TopLeft.Y - BottomRight.Y);
                }
            }
            // With no relative X motion, only Y is resolved, even if the boxes overlap on X.
            if (velocity.X == 0) return normalY;
            if (velocity.Y == 0) return normalX;
            // The axis with the smaller correction is chosen. A non-box other gives two zero
            // vectors, so the result is zero.
            if (Math.Abs(normalX.X) < Math.Abs(normalY.Y))
            {
                return normalX;
            }
            else
            {
                // Else we've either cleanly hit a Y or don't need to cap either,
                // but technically won't hit true 0s since our values are moved
                // by half a pixel
                return normalY;
            }
        }

        #endregion
    }
}
