using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
   /// <summary> 
   /// Instancing comparison methods are meant to be simple extensions of base classes which
   /// perform comparisons on these classes using various methods and strategies. Comparer
   /// classes should override the default comparer
   /// </summary>
   public class ModelAndMaterialComparer : IComparer<ModelAndMaterial>
   {
      public ModelAndMaterialComparer()
      {
         // Could be left out, but it is meant to make things more explicit
      }

      /// <summary>
      /// Performs a default comparison on the two objects to instance.
      /// </summary>
      public int Compare (ModelAndMaterial x, ModelAndMaterial y)
      {
         // All ordering logic sits in ModelAndMaterial.Compare.
         return ModelAndMaterial.Compare (x, y);
      }
   }

   /// <summary>
   /// Compares two instance parameters with respect to their view distance.
   /// </summary>
   public class ViewDistanceComparer : IComparer<InstanceParameters>
   {
      /// <summary>
      /// Distances are measured from this point; it must be set before sorting.
      /// </summary>
      public Vector3 ViewPosition;

      public ViewDistanceComparer()
      {
         ViewPosition = Vector3.Zero;
      }

      /// <summary>
      /// Nearer instances sort first. The translation is compared by squared length, which keeps
      /// the order while skipping the square root.
      /// </summary>
      public int Compare (InstanceParameters x, InstanceParameters y)
      {
         // Check the transforms for equality
         if (x.Transform == y.Transform)
            return 0;

         // Get the distances from the view position squared
         float xDistSquared, yDistSquared;
         // Instances with equal transforms are treated as equal even before the distances are
         // checked.
         Vector3 diff = x.Transform.Translation - ViewPosition;
         xDistSquared = diff.LengthSquared();
         yDistSquared = (y.Transform.Translation - ViewPosition).LengthSquared();

         // Return the comparison value
         if (xDistSquared < yDistSquared)
            return -1;
         // Equal distances return zero, so the order among ties depends on the sort used.
         if (xDistSquared > yDistSquared)
            return 1;

         // They are equal
         return 0;
      }
   }
}
