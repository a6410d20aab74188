using System;
using System.Collections.Generic;
using System.Linq;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Utilities for working with lists.
    /// </summary>
    public class ListUtilities
    {
        /// <summary>
        /// Shifts an list to the left.
        /// </summary>
        /// <typeparam name="T">Any object to put in a list.</typeparam>
        /// <param name="list">The list we need to shift.</param>
        public static void ShiftLeft<T>(IList<T> list)
        {
            // A list with fewer than two elements is unchanged.
            if (list.Count < 2)
                return;

            // This rotates the list rather than dropping anything. For example, [a, b, c] becomes
            // [b, c, a].
            T temp = list[0];
            for (int i = 1; i < list.Count; i++)
                list[i - 1] = list[i];

            list[list.Count - 1] = temp;
        }

        /// <summary>
        /// Shifts an list to the right.
        /// </summary>
        /// <typeparam name="T">Any object to put in a list.</typeparam>
        /// <param name="list">The list we need to shift.</param>
        public static void ShiftRight<T>(IList<T> list)
        {
            if (list.Count < 2)
                return;

            // For example, [a, b, c] becomes [c, a, b].
            T temp = list[list.Count - 1];
            // The loop walks from the end, so each element is read before it is overwritten.
            for (int i = list.Count - 1; i > 0; i--)
                list[i] = list[i - 1];

            list[0] = temp;
        }
    }
}
