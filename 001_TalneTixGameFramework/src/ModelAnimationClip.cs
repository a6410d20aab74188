/*
 * Content-serialized animation clip holding a total duration and a keyframe list. The constructor
 * starts them at zero and empty so loaded data can fill them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class ModelAnimationClip
    {

        [ContentSerializer]
        public TimeSpan Duration;

        [ContentSerializer]
        public List<ModelKeyframe> Keyframes;

        public ModelAnimationClip()
        {
            this.Duration = TimeSpan.Zero;
            this.Keyframes = new List<ModelKeyframe>();
        }
    }
}
