/*
 * Ranks 2D collision solutions: more resolved overlaps sort first, then smaller total position
 * adjustment.
 */
using System;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
	class Collision2dSolutionComparer :
		IComparer<Collision2dSolution>
	{
		public Collision2dSolutionComparer()
		{
		}

		public int Compare(
			Collision2dSolution x,
			Collision2dSolution y)
		{
			int xWeight = GetWeight(x);
			int yWeight = GetWeight(y);
			return xWeight - yWeight;
		}

		public int GetWeight(Collision2dSolution solution)
		{
			// Each resolved overlap subtracts 10000, so 2 overlaps with adjustment (3,-4) weigh
			// -20000+7 = -19993 and sort before 1 overlap with no adjustment (-10000); the float
			// sum is truncated, so 2.3 counts as 2.
			int weight = solution.ResolvedOverlapCount * -10000;
			weight += (int)(Math.Abs(solution.PositionAdjustment.X) + Math.Abs(solution.PositionAdjustment.Y));

			return weight;
		}
	}
}
