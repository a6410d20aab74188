/*
 * Rational B-spline curve whose control points carry their weight in W. Basis functions are
 * evaluated with the recursive Cox-de Boor formula over a knot vector of Order plus
 * control-point-count entries. Callers fill ControlPoints and set Order, then build knots with a
 * Create method before sampling. Sample sums each point times its rational weight R, and the Plot
 * methods chain LineSegment objects under a parent.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	public class NurbsCurve {
		public List<Vector4> ControlPoints;
		public List<float> Knots;
		public int Order;

		public NurbsCurve() {
			ControlPoints = new List<Vector4>();
			Knots = new List<float>();
			Order = 3;
		}

		public NurbsCurve(int order)
			: this() {
			Order = order;
		}

		public void CreateEndpointUniformKnots() {
			Knots.Clear();
			int numKnots = Order + ControlPoints.Count;
			int v = 0;
			for (int i = 0; i < numKnots; ++i) {
				// Example: Order 3 with 4 points gives 7 knots 0,0,0,1,2,2,2, so only the interior
				// knots step upward.
				if (i > Order - 1 && i < numKnots - Order + 1) {
					++v;
				}
				Knots.Add(v);
			}
		}

		public void CreateUniformKnots() {
			Knots.Clear();
			int numKnots = Order + ControlPoints.Count;
			int v = 0;
			for (int i = 0; i < numKnots; ++i) {
				Knots.Add(v);
				++v;
			}
		}

		public float GetEndT() {
			// Together with GetStartT, this bounds the valid parameter range; for the
			// 0,0,0,1,2,2,2 example, the range runs from Knots[2]=0 to Knots[4]=2.
			return Knots[Knots.Count - Order];
		}

		public float GetStartT() {
			return Knots[Order - 1];
		}

		public float N(int i, float t) {
			return N(i, Order, t);
		}

		public float N(int i, int order, float t) {
			if (order == 1) {
				// Order 1 is a step over the half-open span; the second test counts t sitting on a
				// zero-length span as inside it.
				if (t >= Knots[i] && t < Knots[i + 1] || t == Knots[i] && t == Knots[i + 1]) {
					return 1f;
				}
				return 0f;
			}

			float x = t - Knots[i];
			float y = Knots[i + order - 1] - Knots[i];
			float leftWeight = 0;
			// A zero numerator or a zero-length span (from repeated knots) yields weight 0, which
			// avoids a 0/0 division.
			if (x != 0 && y != 0) {
				leftWeight = x / y;
			}
			float term1 = leftWeight * N(i, order - 1, t);

			x = Knots[i + order] - t;
			y = Knots[i + order] - Knots[i + 1];
			float rightWeight = 0;
			if (x != 0 && y != 0) {
				rightWeight = x / y;
			}
			float term2 = rightWeight * N(i + 1, order - 1, t);

			return term1 + term2;
		}

		public void Plot(GameObject parent, Vector4 color, float stepSize) {
			float startT = GetStartT();
			float endT = GetEndT();
			Vector3 ptA = Sample(startT);
			// Each segment joins the previous sample to the next, so the segments chain end to end
			// from startT.
			for (float t = startT + stepSize; t <= endT; t += stepSize) {
				LineSegment line = new LineSegment(parent);
				line.Color = color;
				line.PointA = ptA;
				ptA = Sample(t);
				line.PointB = ptA;
			}
		}

		public void PlotAllBasis(GameObject parent, Vector4 color, float stepSize) {
			for (int i = 0; i < ControlPoints.Count; ++i) {
				PlotBasis(i, parent, color, stepSize);
			}
		}

		public void PlotBasis(int i, GameObject parent, Vector4 color, float stepSize) {
			// Spans the whole knot vector rather than the valid range and puts t minus startT on
			// X, with the basis value on Y.
			float startT = Knots[0];
			float endT = Knots[Knots.Count - 1];
			Vector3 ptA = Vector3.Zero;
			ptA.Y = R(i, startT);
			for (float t = startT + stepSize; t <= endT; t += stepSize) {
				LineSegment line = new LineSegment(parent);
				line.Color = color;
				line.PointA = ptA;
				ptA.X += stepSize;
				ptA.Y = R(i, t);
				line.PointB = ptA;
			}
		}

		public float R(int i, float t) {
			int start = 0;
			int last = ControlPoints.Count - 1;
			float sum = 0;
			float ni = 0;
			for (int k = start; k <= last; ++k) {
				float basis = N(k, Order, t);
				if (k == i) {
					ni = basis;
				}
				sum += ControlPoints[k].W * basis;
			}
			// If all bases are zero, sum is 0 and the ratio is infinite or NaN, so 1 is returned
			// instead.
			float weightRatio = ControlPoints[i].W / sum;
			if (float.IsInfinity(weightRatio) || float.IsNaN(weightRatio)) {
				return 1f;
			}
			return weightRatio * ni;
		}

		public Vector3 Sample(float t) {
			Vector3 samplePoint = Vector3.Zero;
			for (int i = 0; i < ControlPoints.Count; ++i) {
				float r = R(i, t);
				Vector4 pt = ControlPoints[i];
				samplePoint.X += pt.X * r;
				samplePoint.Y += pt.Y * r;
				samplePoint.Z += pt.Z * r;
			}
			return samplePoint;
		}
	}
}
