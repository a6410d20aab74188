/*
 * Checks three framework helpers: ray-against-box intersection, the direction of the uniform
 * shadow view, and StringBuilder float formatting with rounding.
 */
using System.Text;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Framework
{
    public class GeometryAndTextTests
    {
        [Fact]
        public void ARayHitsABoxOnlyOnItsFaces()
        {
            var box = new BoundingBox(Vector3.Zero, Vector3.One);
            Vector3? hit = GeometryUtilities.FindIntersection(new Ray(new Vector3(0.5f, 0.5f, 5), -Vector3.UnitZ), box);
            // A ray starting at z 5 and heading down Z meets the box's top face at z 1.
            Assert.Equal(1f, hit.Value.Z, 4);
            // Beside the box, the ray still crosses the planes of its faces.
            Assert.Null(GeometryUtilities.FindIntersection(new Ray(new Vector3(3, 0.5f, 5), -Vector3.UnitZ), box));
        }

        [Fact]
        public void AUniformShadowViewLooksAlongTheLight()
        {
            // No camera is passed, so only the light direction shapes the view.
            Matrix view = ShadowUtilities.GetUniformView(null, Vector3.Down);
            // In view space the eye looks down -Z.
            Assert.True(Vector3.Transform(Vector3.Down, view).Z < 0);
        }

        [Fact]
        public void AFractionThatRoundsUpCarriesIntoTheWholeNumber()
        {
            // Rounding 1.996 to two places carries into the whole part, giving 2.00.
            Assert.Equal("2.00", new StringBuilder().Concat(1.996f, 2).ToString());
        }
    }
}
