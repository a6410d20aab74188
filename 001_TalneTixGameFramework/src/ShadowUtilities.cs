namespace TalneTix.GameFramework
{
   /// <summary>
   /// Only the light direction is used; the camera argument does not affect the result.
   /// </summary>
   public class ShadowUtilities
   {
      /// <summary>
      /// Take an Xna camera and calculate a shadow cast that has a uniform origin, but is still oriented
      /// so that the farthest corner of the frustum is the end of the view. This means that the view
      /// that's returned will respect the field of view settings but not the look at center. The projection
      /// can be calculated by calling the CalculateFrustumExtents method using the returned view values.
      /// </summary>
      /// <param name="camera">The camera to generate a view matrix for</param>
      /// <param name="lightDirection">The direction that the light is traveling, in world coordinates.</param>
      /// <returns>Returns the shadow's view matrix</returns>
      public static Microsoft.Xna.Framework.Matrix GetUniformView (CameraComponent camera, Microsoft.Xna.Framework.Vector3 lightDirection)
      {
         // The eye sits at the origin looking along the light travel direction, with world up as
         // the up vector. Light running parallel to Vector3.Up gives a degenerate matrix.
         Microsoft.Xna.Framework.Matrix view =
            Microsoft.Xna.Framework.Matrix.CreateLookAt
               (Microsoft.Xna.Framework.Vector3.Zero, lightDirection,
                  Microsoft.Xna.Framework.Vector3.Up);

         // No translation is applied for the camera frustum.
         return view;
      }
   }
}
