using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// Used to animate a property of an object over time using an interpolator.
   /// </summary>
   /// <typeparam name="ObjectType">The type of object that will be animated.</typeparam>
   /// <typeparam name="PropertyType">The type of the property that will be animated.</typeparam>
   public class PropertyAnimation <ObjectType, PropertyType> : PropertyAnimation
   {
      public Interpolator <PropertyType> Interpolator;
      public PropertySetter <ObjectType, PropertyType> Setter;

      /// <summary>
      /// Creates the animation and registers itself with the game loop.
      /// </summary>
      /// <param name="parent">The parent of the animation</param>
      public PropertyAnimation (GameObject parent) : base ("PropertyAnimation", parent)
      {
         // The animation only advances while this updateable component is reached by the update
         // loop.
         AddComponent(new UpdateableComponent (OnUpdate));
         // Reset runs before the setter and interpolator exist, so it must not touch them.
         Reset();
      }

      /// <summary>
      /// A complete constructor that allows all three members to be set as a time saving
      /// way of constructing an object.
      /// </summary>
      /// <param name="parent">The game object that contains this animation.</param>
      /// <param name="setter">The setter to use in this animation.</param>
      /// <param name="interpolator">The interpolator to use in this animation.</param>
      /// <param name="duration">The duration of the animation.</param>
      public PropertyAnimation (GameObject parent, PropertySetter <ObjectType, PropertyType> setter, 
         Interpolator<PropertyType> interpolator, float duration) : this (parent)
      {
         Setter = setter;
         Interpolator = interpolator;
         Duration = duration;
      }

      /// <summary>
      /// Update the animation.
      /// </summary>
      /// <param name="gameTime">Standard game time parameter</param>
      private void OnUpdate (GameTime gameTime)
      {
         // A negative accumulated time means the animation is idle and the setter is not called.
         if (m_AccumulatedTime < 0)
            return;

         // Calculate the amount of interpolation and clamp it to be between zero and one
         float amount = m_AccumulatedTime / Duration;
         // Clamping makes an overshoot land exactly on the end value, e.g. 1.2 s into a 1 s
         // animation gives amount 1. A zero duration yields infinity or NaN before clamping.
         amount = MathHelper.Clamp (amount, 0, 1);

         // Update the value
         Setter.SetValue (Interpolator.GetValueAt (amount));

         // Increment the time accumulated and reset the animation if it is complete
         m_AccumulatedTime += (float) gameTime.ElapsedGameTime.TotalSeconds;
         // The end value is applied once at amount 1 before the reset, so the final frame is never
         // skipped.
         if (amount == 1)
            Reset ();
      }
   }
}
