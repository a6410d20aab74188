using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Provides utilities for fetching random numbers and
    /// values of multiple types.
    /// </summary>
    public static class RandomUtilities
    {
        #region Public Static Methods

        /// <summary>
        /// Fetches a random integer between the given minimum and maximum.
        /// Inclusive on both ends.
        /// </summary>
        /// <param name="min">Minimum integer.</param>
        /// <param name="max">Maximum integer.</param>
        /// <returns>The random integer.</returns>
        public static int Between(int min, int max)
        {
            // Random.Next excludes its upper bound, hence the +1. For example, Between(1, 6)
            // yields 1 through 6.
            return Generator.Next(min, max + 1);
        }

        /// <summary>
        /// Fetches a random float between the given minimum and maximum.
        /// Inclusive.
        /// </summary>
        /// <param name="min">Minimum float</param>
        /// <param name="max">Maximum float</param>
        /// <returns>The random float</returns>
        public static float Between(float min, float max)
        {
            // NextDouble is in [0, 1), so the result is min plus a fraction of the span. For
            // example, Between(2f, 4f) with a draw of 0.25 gives 2.5. If min > max, Lerp simply
            // runs downward.
            return MathHelper.Lerp(min, max, (float)Generator.NextDouble());
        }

        /// <summary>
        /// Fetches a random <see cref="Vector2"/> between the given minimum
        /// and maximum. Inclusive.
        /// </summary>
        /// <param name="min">Minimum <see cref="Vector2"/>.</param>
        /// <param name="max">Maximum <see cref="Vector2"/>.</param>
        /// <returns>The random <see cref="Vector2"/>.</returns>
        public static Vector2 Between(Vector2 min, Vector2 max)
        {
            // Each axis takes its own draw, so points fill the whole box between min and max, not
            // the line joining them.
            return new Vector2() { 
                X = MathHelper.Lerp(min.X, max.X, (float)Generator.NextDouble()), 
                Y = MathHelper.Lerp(min.Y, max.Y, (float)Generator.NextDouble()) 
            };
        }

        /// <summary>
        /// Fetches a random <see cref="Vector3"/> between the given minimum
        /// and maximum. Inclusive.
        /// </summary>
        /// <param name="min">Minimum <see cref="Vector3"/>.</param>
        /// <param name="max">Maximum <see cref="Vector3"/></param>
        /// <returns>The random <see cref="Vector3"/>.</returns>
        public static Vector3 Between(Vector3 min, Vector3 max)
        {
            return new Vector3() { 
                X = MathHelper.Lerp(min.X, max.X, (float)Generator.NextDouble()), 
                Y = MathHelper.Lerp(min.Y, max.Y, (float)Generator.NextDouble()),
                Z = MathHelper.Lerp(min.Z, max.Z, (float)Generator.NextDouble()) 
            };
        }

        /// <summary>
        /// Fetches a random value from the provided <see cref="IList"/>.
        /// </summary>
        /// <typeparam name="T">The type of value returned.</typeparam>
        /// <param name="list">The <see cref="IList(TValue)"/> of one type.</param>
        /// <returns>The random value of the given type from the <see cref="IList"/>.</returns>
        public static T FromList<T>(this IList<T> list)
        {
            // An empty list returns default(T) instead of throwing.
            if (list.Count < 1)
                return default(T);

            int index = Between(0, list.Count - 1);

            return list[index];
        }

        /// <summary>
        /// Generates a random boolean.
        /// </summary>
        public static bool RandomBoolean()
        {
            // Returns true for draws above 0.5, roughly half the time.
            return Generator.NextDouble() > .5;
        }


        /// <summary>
        /// Randomly calculates a float between 0 and 1, returning true
        /// if the value is found to be between 0 and the passed in percentage.
        /// </summary>
        public static bool PercentChance(this double percentChance)
        {
            // Takes a 0–100 scale. For example, 25 becomes 0.25. Zero or less is never true. At
            // 100 or more it is always true, because NextDouble stays below 1.
            percentChance /= 100.0;
            return Generator.NextDouble() < percentChance;
        }

        /// <summary>
        /// Fetches a random object from a Dictionary's Keys based on
        /// each Key's distribution Value.
        /// </summary>
        /// <typeparam name="TResult">Type of the Key.</typeparam>
        /// <returns>One of the Dictionary's Keys, chosen randomly.</returns>
        /// <param name="distribution">A dictionary with keys to be returned paired
        /// with a distribution value to indicate the relative probability of each key.</param>
        public static TResult FromDistribution<TResult>(this Dictionary<TResult, int> distribution)
        {
            // Values are relative weights. With {a: 1, b: 3}, total is 4 and random is 0–3. A draw
            // of 0 returns a, and 1–3 return b, so b comes up 75% of the time. A key with weight 0
            // is never returned.
            int total = distribution.Values.Sum();
            int random = Between(0, total - 1);
            int accumulation = 0;
            foreach (var key in distribution.Keys)
            {
                accumulation += distribution[key];
                if (random < accumulation)
                    return key;
            }
            // we should always return something within the loop if the
            // data is good
            return distribution.ElementAt(0).Key;
        }

        #endregion
        #region Public Static Fields

        /// <summary>
        /// The random generator.
        /// </summary>
        public static Random Generator = new Random();

        #endregion
        #region Internal Static Methods

        /// <summary>
        /// Seeds the random number generator with the specified seed.
        /// </summary>
        /// <param name="seed">The seed.</param>
        public static void Seed(int seed)
        {
            // This replaces the shared generator. Every helper here draws from it, so the same
            // seed repeats the same sequence across all of them.
            Generator = new Random(seed);
        }

        /// <summary>
        /// Gets a random color.
        /// </summary>
        /// <returns>The random color.</returns>
        public static Color GetRandomColor()
        {
            // Alpha is fixed at 1, so the colour is always opaque.
            return new Color(RandomUtilities.Between(0f, 1f), RandomUtilities.Between(0f, 1f), RandomUtilities.Between(0f, 1f), 1f);
        }

        #endregion
    }
}
