/*
 * Plays a timeline of frames. CurrentTime grows by elapsed seconds times Speed, and
 * CurrentFrameIndex moves to the last frame whose TimeOffset lies strictly before it. A
 * CurrentFrameIndex of -1 means stopped, and Advance does nothing then. When time passes Duration,
 * a looped animation wraps. Otherwise it stops and, if QueuedAnimation is set, makes that the
 * Owner's current animation and starts it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class SpriteAnimation
    {            
        private const float START_EPSILON = 0.000001f;
        public String Name = "Untitled";
        public List<SpriteAnimationFrame> Frames = new List<SpriteAnimationFrame>();
        public bool IsLooped = true;
        public float Speed = 1.0f;
        public SpriteSheet ColorSheet;
        public SpriteSheet NormalSheet;
        public SpriteSheet SpecularSheet;
        public float CurrentTime = START_EPSILON;
        public float Duration;
        public SpriteAnimation QueuedAnimation;
        public ISprite Owner;
        internal int CurrentFrameIndex = -1;

		public SpriteAnimation()
		{
		}
		
		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the Frames list, sheets and
		/// QueuedAnimation with the original. Owner is cleared, and it has to be set again before a
		/// queued hand-off dereferences it.
		/// </summary>
		public SpriteAnimation Clone()
		{
		    SpriteAnimation newAnimation = (SpriteAnimation)this.MemberwiseClone();
		    newAnimation.Owner = null;
		    return newAnimation;
		}
		
        public bool IsPlaying()
        {
            return this.CurrentFrameIndex > -1;
        }

        public bool IsStopped()
        {
            return !this.IsPlaying();
        }

        /// <summary>
        /// Does nothing while already playing, so it never restarts a running animation.
        /// </summary>
        public void Play()
        {
            if (this.CurrentFrameIndex < 0)
            {
                this.CurrentTime = START_EPSILON;
                this.CurrentFrameIndex = 0;
            }
        }

        public void Rewind()
        {
            this.SeekTo(START_EPSILON);
        }

        public void RewindAndPlay()
        {
            this.Rewind();
            this.Play();
        }

        /// <summary>
        /// Resets to frame 0 and walks forward. This also starts a stopped animation, unless the
        /// time is past Duration on a non-looped one.
        /// </summary>
        public void SeekTo(float time)
        {
            this.CurrentTime = time;
            this.CurrentFrameIndex = 0;
            this.AdvanceFrameToCurrentTime();
        }

        public void Stop()
        {
            this.CurrentFrameIndex = -1;
        }
        
        /// <summary>
        /// Indexes Frames with CurrentFrameIndex, so call it only while that index is at least 0.
        /// </summary>
        internal void GetSourceRectangle(ref Nullable<Rectangle> sourceRectangle)
        {
            int sheetFrameIndex = this.Frames[this.CurrentFrameIndex].SheetFrameIndex;
            sourceRectangle = this.ColorSheet.SourceRectangle(sheetFrameIndex);
        }
        
        internal void Advance(GameTime gameTime)
        {
            float timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (this.CurrentFrameIndex < 0)
            {
                return;
            }
            this.CurrentTime += timeElapsed * Speed;
            this.AdvanceFrameToCurrentTime();
        }

        /// <summary>
        /// Looping subtracts Duration once: with Duration 1.0, time 1.25 becomes 0.25 and the walk
        /// restarts at frame 0. With offsets 0, 0.1 and 0.2 and time 0.15, the walk stops at frame
        /// 1.
        /// </summary>
        private void AdvanceFrameToCurrentTime()
        {
            if (this.CurrentTime > this.Duration)
            {
                if (this.IsLooped)
                {
                    this.CurrentTime -= this.Duration;
                    this.CurrentFrameIndex = 0;
                }
                else
                {
                    this.CurrentFrameIndex = -1;
                    if (this.QueuedAnimation != null)
                    {
                        this.Owner.CurrentAnimation = this.QueuedAnimation;
                        this.QueuedAnimation.Rewind();
                        this.QueuedAnimation.Play();
                        this.QueuedAnimation = null;
                    }
                    return;
                }
            }
            while (true)
            {
                int nextIndex = this.CurrentFrameIndex + 1;
                if (nextIndex >= this.Frames.Count)
                {
                    break;
                }
                if (!(this.CurrentTime > this.Frames[nextIndex].TimeOffset))
                {
                    break;
                }
                this.CurrentFrameIndex++;
            }
        }
    }
}
