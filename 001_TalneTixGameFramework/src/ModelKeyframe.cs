/*
 * Keyframe record naming a bone, a time and a transform. Each field carries ContentSerializer for
 * the content pipeline, and the defaults are bone -1, zero time and an identity transform.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
    public class ModelKeyframe
    {
        [ContentSerializer]
        public int Bone;
        [ContentSerializer]
        public TimeSpan Time;
        [ContentSerializer]
        public Matrix Transform;

		public ModelKeyframe()
		{
            Bone = -1;
            Time = TimeSpan.Zero;
            Transform = Matrix.Identity;
		}
    }
}
