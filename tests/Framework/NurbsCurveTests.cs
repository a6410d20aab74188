/*
 * Checks knot creation and sampling on a three-point rational curve.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Framework
{
    public class NurbsCurveTests
    {
        [Fact]
        public void AClampedCurveStartsOnItsFirstPointAndLeansTowardsHeavierPoints()
        {
            var curve = new NurbsCurve(3);
            curve.ControlPoints.Add(new Vector4(0, 0, 0, 1));
            curve.ControlPoints.Add(new Vector4(1, 2, 0, 1));
            curve.ControlPoints.Add(new Vector4(2, 0, 0, 1));
            curve.CreateEndpointUniformKnots();
            // Three points with clamped knots of 0,0,0,1,1,1 make the curve a quadratic Bezier.
            Assert.Equal(new[] { 0f, 0, 0, 1, 1, 1 }, curve.Knots);

            Vector3 start = curve.Sample(curve.GetStartT());
            Assert.Equal(0f, start.X, 4);
            Assert.Equal(0f, start.Y, 4);
            Vector3 middle = curve.Sample(0.5f);
            // At t 0.5 the weights are 0.25, 0.5 and 0.25, so x = 0.5 * 1 + 0.25 * 2 = 1 and y =
            // 0.5 * 2 = 1.
            Assert.Equal(1f, middle.X, 4);
            Assert.Equal(1f, middle.Y, 4);

            curve.ControlPoints[1] = new Vector4(1, 2, 0, 3);
            // With the middle weight at 3, y = (0.5 * 3 * 2) / (0.25 + 1.5 + 0.25) = 1.5.
            Assert.True(curve.Sample(0.5f).Y > 1f);
        }
    }
}
