using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// An interpretation of the I2dPositionable interface for components which automatically update
   /// an owner's position.
   /// </summary>
   public class PositionSubscription
   {
      /// <summary>
      /// A reference to the entity 2d component that will be keeping this subscription updated
      /// with positioning information.
      /// </summary>
      public Entity2dComponent Owner;

      /// <summary>
      /// The object to save positioning updates to.
      /// </summary>
      public I2dPositionable Subscriber;

      /// <summary>
      /// The offset from the owner entity that this point references - e.g. a +5,-5 value will
      /// be added to the owning entity's position before saving in the subscriber position.
      /// </summary>
      public Vector2 OffsetFromEntityCenter = Vector2.Zero;

      /// <summary>
      /// Create an empty instance of this class.
      /// </summary>
      public PositionSubscription()
      {
         // This constructor is here just to make things explicit
      }

      /// <summary>
      /// Sets the subscriber. Constructor allows for immediate initialization
      /// </summary>
      /// <param name="subscriber">The subscribing component</param>
      public PositionSubscription (I2dPositionable subscriber)
      {
         // Subscriber must be set before the centering call below, which reads it.
         Subscriber = subscriber;
         CenterOnParentEntity();
      }

      /// <summary>
      /// Centers the subscriber on the center of the parent entity. Note that this assumes that the
      /// subscriber is already in the center of the entity, so it will properly center things that were
      /// originally aligned to the center of the entity or to the center of the entity's sprite.
      /// </summary>
      public void CenterOnParentEntity ()
      {
         // The rectangle's top-left is ignored here; only the size sets the offset.
         Vector2 topLeft, size;
         Subscriber.GetWorldRectangle(out topLeft, out size);
         // The offset is minus half the size less one pixel, e.g. a 33x33 subscriber gets
         // (-16,-16).
         OffsetFromEntityCenter = -((size - new Vector2(1, 1)) / 2);
      }

      /// <summary>
      /// Sets the offset based on the subscriber's current alignment. Use this to make mirror an
      /// indirect positioning relationship. For example, if a weapon is currently mounted about
      /// 25 pixels from some mount point, this method will preserve that offset when updating
      /// positioning.
      /// </summary>
      public void SetOffsetToCurrentAlignment ()
      {
         // Without an owner there is no reference position, so the offset stays as it was.
         if (Owner == null)
            return;

         Vector2 topLeft, size;
         Subscriber.GetWorldRectangle(out topLeft, out size);

         // The offset is measured from the owner's Position to the subscriber's top-left.
         OffsetFromEntityCenter = topLeft - Owner.Position;
      }
   }
}
