/*
 * Each test gets a fresh root object and a gravity-free PhysicsSpace2d whose entities hang as
 * child objects under that root. Step drives the space's own update component directly, with a
 * chosen elapsed time that defaults to one 60th of a second. The tests then inspect positions,
 * velocities, contact flags and collision callbacks.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Framework
{
    public class PhysicsSpace2dTests
    {
        private readonly GameObject m_Root = new GameObject("Root");
        private readonly PhysicsSpace2d m_Space;

        public PhysicsSpace2dTests()
        {
            m_Space = new PhysicsSpace2d(m_Root);
            m_Space.EntitiesRoot = m_Root;
            m_Space.Gravity = Vector2.Zero;
        }

        private Entity2dComponent AddEntity(Vector2 topLeft, Vector2 size, bool isStatic, Collision2dResponse response)
        {
            var entity = new Entity2dComponent
            {
                IsStatic = isStatic,
                Shape = new BoxShape2d(topLeft, size),
                DefaultResponse = response,
            };
            // Each entity lives on its own child object of m_Root, which is the space's
            // EntitiesRoot.
            new GameObject(m_Root).AddComponent(entity);
            return entity;
        }

        private void Step(float seconds = 1f / 60f)
        {
            // Only the elapsed time matters here, so the total time is zero.
            m_Space.Find<UpdateableComponent>().OnUpdate(new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void BlockingFloorStopsAFallingBodyAndMarksContacts()
        {
            var floor = AddEntity(new Vector2(0, 100), new Vector2(200, 64), true, Collision2dResponse.BlockOther);
            var body = AddEntity(new Vector2(50, 40), new Vector2(40, 40), false, Collision2dResponse.NotSpecified);
            AfterCollision2dEventArgs after = null;
            floor.OnAfterCollision = e => after = e;
            // At 1800 pixels per second, one 60th of a second moves the body 30 pixels, so its
            // bottom would go from 80 to 110, past the floor top at 100, unless it is blocked.
            body.Velocity = new Vector2(0, 1800);

            Step();

            // Half a pixel of tolerance is allowed on the resolved position.
            Assert.True(body.Box.BottomRight.Y <= floor.Box.TopLeft.Y + 0.5f);
            Assert.True(body.Contacting.Bottom);
            Assert.True(floor.Contacting.Top);
            Assert.Equal(0f, body.Velocity.Y);
            Assert.NotNull(after);
            Assert.Same(body, after.OtherEntity);
        }

        [Fact]
        public void PassThroughOnEitherSideOnlyReportsOverlaps()
        {
            var wall = AddEntity(new Vector2(0, 0), new Vector2(64, 64), true, Collision2dResponse.BlockOther);
            var detector = AddEntity(new Vector2(10, 10), new Vector2(20, 20), false, Collision2dResponse.PassThrough);
            int begins = 0, ends = 0;
            bool blocked = false;
            detector.OnOverlapBegin = (self, other) => begins++;
            detector.OnOverlapEnd = (self, other) => ends++;
            detector.OnAfterCollision = e => blocked = true;

            Vector2 start = detector.Box.TopLeft;
            Step();
            Step();
            // A PassThrough detector inside a blocking wall is not moved, gets no contacts and no
            // after-collision call.
            Assert.Equal(start, detector.Box.TopLeft);
            Assert.False(detector.Contacting.Any);
            Assert.False(blocked);
            // Two steps of steady overlap raise only one begin event.
            Assert.Equal(1, begins);

            detector.Box.TopLeft = new Vector2(300, 300);
            Step();
            // Moving well clear of the wall raises one end event on the next step.
            Assert.Equal(1, ends);
        }

        [Fact]
        public void BlockSelfBodyBouncesWithItsBounciness()
        {
            AddEntity(new Vector2(100, 0), new Vector2(64, 200), true, Collision2dResponse.BlockOther);
            var rock = AddEntity(new Vector2(70, 50), new Vector2(20, 20), false, Collision2dResponse.BlockSelf);
            rock.Bounciness = new Vector2(0.5f, 0.3f);
            rock.Velocity = new Vector2(1200, 0);

            Step();

            Assert.True(rock.Contacting.Right);
            // The rock's right edge, at 90, would move 20 pixels to 110, past the wall at 100;
            // blocking reverses x at bounciness 0.5, so 1200 becomes -600.
            Assert.Equal(-600f, rock.Velocity.X, 3);
        }

        [Fact]
        public void BeforeCollisionAnswerOverridesTheDefaults()
        {
            var fish = AddEntity(new Vector2(0, 0), new Vector2(50, 20), false, Collision2dResponse.NotSpecified);
            var bullet = AddEntity(new Vector2(45, 5), new Vector2(16, 16), false, Collision2dResponse.PassThrough);
            // The fish's answer replaces the bullet's PassThrough default, so the bullet,
            // overlapping by 5 pixels, is pushed out while the fish stays still.
            fish.OnBeforeCollision = e => e.Response = Collision2dResponse.BlockOther;
            bool bulletHit = false;
            bullet.OnAfterCollision = e => bulletHit = true;
            Vector2 fishStart = fish.Position;

            Step();

            Assert.True(bulletHit);
            Assert.False(bullet.Shape.IsColliding(fish.Shape));
            Assert.Equal(fishStart, fish.Position);
        }
    }
}
