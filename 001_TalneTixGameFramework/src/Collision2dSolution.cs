/*
 * Plain data record for a pair of 2D entities: which one blocks the other, a position adjustment
 * starting at zero, and resolution flags.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    internal class Collision2dSolution
    {
        public Entity2dPair Pair;
        public Entity2dComponent BlockedEntity;
        public Entity2dComponent BlockingEntity;
        public int ResolvedOverlapCount;
        public Vector2 PositionAdjustment = Vector2.Zero;
        public bool IsResolved;
    }
}
