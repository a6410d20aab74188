/*
 * Builds sprite animations from frame lengths and checks frame timing, looping, hand-over to a
 * queued animation, and that cloning keeps animations tied to the clone. It also checks that the
 * XML and text parsing helpers read invariant numbers, leave missing values untouched, and merge
 * name-value lines.
 */
using System;
using System.Collections.Specialized;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace MetroidGame.Tests.Framework
{
    public class SpriteAnimationAndParsingTests
    {
        private static SpriteAnimation Animation(string name, bool looped, params float[] frameSeconds)
        {
            var animation = new SpriteAnimation { Name = name, IsLooped = looped };
            float offset = 0;
            for (int i = 0; i < frameSeconds.Length; i++)
            {
                // Each frame starts where the previous ones end: lengths of 0.1 and 0.2 give
                // offsets 0 and 0.1 and a duration of 0.3.
                animation.Frames.Add(new SpriteAnimationFrame { SheetFrameIndex = i, TimeOffset = offset });
                offset += frameSeconds[i];
            }
            animation.Duration = offset;
            return animation;
        }

        private static void Advance(SpriteAnimation animation, float seconds)
        {
            animation.Advance(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        [Fact]
        public void FramesFollowTheirTimesAndLoopedAnimationsWrap()
        {
            SpriteAnimation run = Animation("Run", true, 0.1f, 0.2f);
            run.Play();
            Advance(run, 0.05f);
            Assert.Equal(0, run.CurrentFrameIndex);
            // The clock is now 0.15, which is inside frame 1 (0.1 to 0.3).
            Advance(run, 0.1f);
            Assert.Equal(1, run.CurrentFrameIndex);
            // The clock reaches 0.35, wraps past the 0.3 duration to 0.05, and lands back on frame
            // 0.
            Advance(run, 0.2f);
            Assert.Equal(0, run.CurrentFrameIndex);
            Assert.True(run.IsPlaying());
        }

        [Fact]
        public void AOneShotAnimationStopsAndHandsOverToTheQueuedOne()
        {
            var sprite = new LitSpriteComponent();
            SpriteAnimation opening = Animation("Opening", false, 0.2f);
            SpriteAnimation open = Animation("Open", true, 1f);
            opening.Owner = sprite;
            sprite.CurrentAnimation = opening;
            opening.QueuedAnimation = open;
            opening.Play();

            // 0.25 seconds passes the single 0.2-second frame, so the one-shot animation ends.
            Advance(opening, 0.25f);

            Assert.False(opening.IsPlaying());
            Assert.Same(open, sprite.CurrentAnimation);
            Assert.True(open.IsPlaying());
        }

        [Fact]
        public void ACloneDrivesItsOwnCopyOfTheCurrentAnimation()
        {
            var sprite = new SpriteComponent();
            SpriteAnimation run = Animation("Run", true, 0.1f, 0.2f);
            run.Owner = sprite;
            sprite.Animations.Add("Run", run);
            sprite.CurrentAnimation = run;

            SpriteComponent clone = sprite.Clone();
            // The clone's current animation must be the clone's own dictionary entry, not the
            // original's.
            Assert.Same(clone.Animations["Run"], clone.CurrentAnimation);
            Assert.Same(clone, clone.CurrentAnimation.Owner);
        }

        [Fact]
        public void ParsingReadsInvariantNumbersVectorsAndNameValueLines()
        {
            var element = XElement.Parse("<S><Size><X>1.5</X><Y>2</Y></Size><On>TRUE</On><Count>7</Count></S>");
            Vector2 size = Vector2.Zero;
            bool on = false;
            int count = 0, missing = 3;
            ParsingUtilities.GetXmlVector2Value(element, "Size", ref size);
            // The upper-case TRUE still reads as true.
            ParsingUtilities.GetXmlBoolValue(element, "On", ref on);
            ParsingUtilities.GetXmlInt32Value(element, "Count", ref count);
            // A missing element leaves the ref value as it was, so missing stays 3.
            ParsingUtilities.GetXmlInt32Value(element, "Missing", ref missing);
            Assert.Equal(new Vector2(1.5f, 2), size);
            Assert.True(on);
            Assert.Equal(7, count);
            Assert.Equal(3, missing);

            // Only the first four components are read; the extra 9 is ignored.
            Assert.Equal(new Vector4(1, 0.5f, 0, 1), ParsingUtilities.ParseVector4("1,0.5,0,1,9"));
            var pairs = new StringDictionary();
            ParsingUtilities.ParseNameValuePairs("LightColor = 1,1,1,1\r\nlightcolor=0,0,0,1", ref pairs);
            // StringDictionary keys ignore case, so the later lightcolor line replaces the earlier
            // value.
            Assert.Equal("0,0,0,1", pairs["LightColor"]);
            Assert.ThrowsAny<Exception>(() => ParsingUtilities.ParseNameValuePairs("A=1\n", ref pairs));
        }
    }
}
