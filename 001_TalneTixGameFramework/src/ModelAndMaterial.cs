using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A handy class for sorting materials, especially transparent ones.
    /// </summary>
    public struct ModelAndMaterial : IEquatable<ModelAndMaterial>
    {
        #region Public Fields

        /// <summary>
        /// The zero-based index of this message's material
        /// within its owning model.
        /// </summary>
        public int MaterialIndex;

        /// <summary>
        /// The zero-based index of the owning model within the scene manager or
        /// a similar container.
        /// </summary>
        public int ModelIndex;
        
        #endregion
        #region Constructors

        /// <summary>
        /// Creates a new model and material.
        /// </summary>
        /// <param name="modelIndex">Model's index in a manager.</param>
        /// <param name="materialIndex">Material's index in the model.</param>
        public ModelAndMaterial(int modelIndex, int materialIndex)
        {
            this.ModelIndex = modelIndex;
            this.MaterialIndex = materialIndex;
        }

        #endregion
        #region IEquatable<ModelAndMaterial> Members

        /// <summary>
        /// Two values are equal when both indices match.
        /// </summary>
        public bool Equals(ModelAndMaterial other)
        {
            return other.ModelIndex == this.ModelIndex && other.MaterialIndex == this.MaterialIndex;
        }

        #endregion

        /// <summary>
        /// Compares two models and materials.
        /// </summary>
        /// <param name="x">Model and material number 1.</param>
        /// <param name="y">Model and material number 2.</param>
        public static int Compare(ModelAndMaterial x, ModelAndMaterial y)
        {
            // For example, model 2 with material 3 gives 131075. Sorting is by model first, then
            // material, while MaterialIndex stays within 0–65535.
            int xSortKey = x.ModelIndex * 65536 + x.MaterialIndex;
            int ySortKey = y.ModelIndex * 65536 + y.MaterialIndex;
            // Negative, zero or positive, as a Comparison<ModelAndMaterial> expects.
            return xSortKey - ySortKey;
        }
    }
}
