/*
 * Ties a 2D shape to a GameObject. The entity reads and writes its world position through the
 * attached Shape2d, and it exposes a rectangle when that shape is a BoxShape2d. It also moves
 * subscribed positionables along with it: SetSubscribersToCurrentAlignment fixes each
 * subscription's offset, and UpdatePositionSubscribers then keeps every subscriber at that offset
 * from the shape's position. Velocity, damping, contact flags, collision and overlap callbacks and
 * the ParentSpace reference are stored here beside the shape.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class Entity2dComponent : FrameworkComponent, I2dPositionable
    {
        public Entity2dComponent()
        {

        }

        public override string ToString()
        {
            // Uses the owning GameObject's name when the entity is attached, and the default type
            // name otherwise.
            if (Owner != null)
            {
                return Owner.Name;
            }

            return base.ToString();
        }

        public void SetSubscribersToCurrentAlignment()
        {
            for (int i = 0; i < PositionSubscribers.Count; i++)
            {
                // Unset owners are pointed at this entity first, so each subscription has an owner
                // before its offset is taken.
                if (PositionSubscribers[i].Owner == null)
                {
                    PositionSubscribers[i].Owner = this;
                }
                PositionSubscribers[i].SetOffsetToCurrentAlignment();
            }
        }

        public void PrintContactsToDebug()
        {
            // Collects the names of the touching sides in top, bottom, left, right order, each
            // followed by a space, for example "bottom left ".
            var msg = "";
            if (Contacting.Top)
            {
                msg += "top ";
            }
            if (Contacting.Bottom)
            {
                msg += "bottom ";
            }
            if (Contacting.Left)
            {
                msg += "left ";
            }
            if (Contacting.Right)
            {
                msg += "right ";
            }
        }

        public void UpdatePositionSubscribers()
        {
            for (int i = 0; i < PositionSubscribers.Count; i++)
            {
                // Each subscriber is placed at the shape's position plus its stored offset;
                // passing null for the size moves it without resizing it. A non-null Shape is
                // required.
                PositionSubscribers[i].Owner = this;
                I2dPositionable subscriber = PositionSubscribers[i].Subscriber;
                subscriber.SetWorldRectangle(Shape.Position + PositionSubscribers[i].OffsetFromEntityCenter, null);
            }
        }

        public void GetWorldRectangle(out Vector2 topLeft, out Vector2 size)
        {
            // Box is null when the shape is not a BoxShape2d, so both rectangle methods need a box
            // shape.
            topLeft = Box.TopLeft;
            size = Box.Size;
        }

        public void SetWorldRectangle(Vector2? topLeft, Vector2? size)
        {
            // With both values given, topLeft (10,20) and size (4,6) give BottomRight (14,26) and
            // PositionOffset (2,3).
            if (topLeft != null && size != null)
            {
                Box.TopLeft = topLeft.Value;
                Box.BottomRight = Box.TopLeft + size.Value;
                Box.PositionOffset = size.Value / 2;
            }
            else if (topLeft != null) //only the position is valid
            {
                // The size is read before TopLeft moves, so the box keeps its extent.
                Vector2 cachedSize = Box.Size;
                Box.TopLeft = topLeft.Value;
                Box.BottomRight = Box.TopLeft + cachedSize;
            }
            else if (size != null) //only resize the object
            {
                // A size alone keeps TopLeft fixed and grows or shrinks the box toward the bottom
                // right. With both arguments null, nothing changes.
                Box.BottomRight = Box.TopLeft + size.Value;
                Box.PositionOffset = size.Value / 2;
            }
        }

        public bool UseCameraPositioning
        {
            get
            {
                return true;
            }
        }

        public Shape2d Shape
        {
            get
            {
                return m_Shape;
            }
            set
            {
                m_Shape = value;
                // The shape gets a back reference to this entity, so the value must not be null.
                m_Shape.OwningEntity = this;
            }
        }

        public Vector2 Position
        {
            get
            {
                // Without a shape, the position reads as zero and writes are dropped.
                if (m_Shape != null)
                {
                    return m_Shape.Position;
                }
                return Vector2.Zero;
            }
            set
            {
                if (m_Shape != null)
                {
                    m_Shape.Position = value;
                }
            }
        }

        public BoxShape2d Box
        {
            get
            {
                return Shape as BoxShape2d;
            }
        }

        protected Shape2d m_Shape;

        public Vector2 Velocity = Vector2.Zero;
        public bool IsEnabled = true;
        public bool IsStatic = true;
        public Vector2 Bounciness = Vector2.Zero;
        public Vector2 Damping = new Vector2(1, 1);

        public bool OnlyInteractWithStatic;
        public bool UseGravity;

        public List<PositionSubscription> PositionSubscribers = new List<PositionSubscription>();

        public ContactState Contacting = new ContactState();

        public PhysicsSpace2d ParentSpace;

        public Collision2dResponse DefaultResponse;
        public Action<BeforeCollision2dEventArgs> OnBeforeCollision;
        public Action<AfterCollision2dEventArgs> OnAfterCollision;
        public Action<Entity2dComponent, Entity2dComponent> OnOverlapBegin;
        public Action<Entity2dComponent, Entity2dComponent> OnOverlapping;
        public Action<Entity2dComponent, Entity2dComponent> OnOverlapEnd;

        internal List<Collision2dSolution> SolutionCandidates = new List<Collision2dSolution>(5);

        public class ContactState
        {
            public void Reset()
            {
                Bottom = false;
                Top = false;
                Left = false;
                Right = false;
            }

            /// <summary>
            /// True when at least one side is touching.
            /// </summary>
            public bool Any
            {
                get
                {
                    return Top || Bottom || Left || Right;
                }
            }

            public bool Top;
            public bool Bottom;
            public bool Left;
            public bool Right;
        }
    }
}
