using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// Interpolates between two points and calculate the point that lies between them.
   /// </summary>
   public class Vector2Interpolator : Interpolator <Vector2>
   {
      /// <summary>
      /// Creates an interpolator with a default start value of zero and a default end value of
      /// the unit X vector.
      /// </summary>
      public Vector2Interpolator ()
      {
         // The default runs from the origin to (1,0), so the amount maps directly onto X.
         StartValue = Vector2.Zero;
         EndValue = Vector2.UnitX;
      }

      /// <summary>
      /// Creates an interpolator with the given start and end values and interpolation type.
      /// </summary>
      /// <param name="startValue">The value that represents a weight of 0.0</param>
      /// <param name="endValue">The value that represents a weight of 1.0</param>
      /// <param name="interpolationType">The interpolation algorithm to employ when calculating weights.</param>
      public Vector2Interpolator (Vector2 startValue, Vector2 endValue, InterpolationType interpolationType)
      {
         StartValue = startValue;
         EndValue = endValue;
         // The weights for each amount are set by the interpolation type.
         InterpolationType = interpolationType;
      }

      /// <summary>
      /// Calculate the value that should be at the given weight.
      /// </summary>
      /// <param name="amount">The weight between the start and end values.</param>
      /// <returns>The value at the given weight.</returns>
      public override Vector2 GetValueAt (float amount)
      {
         // Note the declaration order: the first weight goes with StartValue and the second with
         // EndValue.
         float second, first;
         GetInterpolation (amount, out first, out second);
         // For linear interpolation at 0.25 the weights would be 0.75 and 0.25, e.g. (0,0) to
         // (4,0) gives (1,0).
         return first * StartValue + second * EndValue;
      }
   }
}
