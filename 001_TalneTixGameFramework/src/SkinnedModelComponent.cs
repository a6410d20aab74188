using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class SkinnedModelComponent : ModelComponent
    {
        public ModelAnimationData AnimationData;
        public bool IsPlaying;
        public bool Loop;

        private Matrix[] m_AbsoluteBoneTransforms;

        private Matrix[] m_BoneTransforms;

        private ModelAnimationClip m_Clip;

        private TimeSpan m_ElapsedTime;

        private int m_KeyframeIndex;

        private Matrix[] m_SkinTransforms;

        public override Model Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                // Reassigning the same model returns early and keeps the current pose arrays.
                if (base.Model == value)
                {
                    return;
                }

                base.Model = value;
                // Accepts either a bare ModelAnimationData tag or one wrapped in a ModelTag by
                // ModelSortManager. For any other tag, AnimationData keeps its previous value.
                if (base.Model.Tag is ModelAnimationData)
                {
                    AnimationData = base.Model.Tag as ModelAnimationData;
                }
                else if (base.Model.Tag is ModelTag)
                {
                    AnimationData = ((ModelTag)base.Model.Tag).AnimationData;
                }

                // A new set of pose arrays, sized by the bind pose bone count, is allocated on
                // each model change.
                m_AbsoluteBoneTransforms = new Matrix[AnimationData.BindPose.Count];
                m_BoneTransforms = new Matrix[AnimationData.BindPose.Count];
                m_SkinTransforms = new Matrix[AnimationData.BindPose.Count];
            }
        }

        public TimeSpan ElapsedTime
        {
            get
            {
                return m_ElapsedTime;
            }
            set
            {
                // If we rewind backwards in time, we have to start at the
                // beginning of the animation.
                if (value < m_ElapsedTime)
                {
                    m_KeyframeIndex = 0;
                    SetToBindPose();
                }

                m_ElapsedTime = value;

                // m_Clip must be set by LoadAnimation before ElapsedTime is set, and that includes
                // the set done by Stop.
                while (m_KeyframeIndex < m_Clip.Keyframes.Count)
                {
                    ModelKeyframe keyframe = m_Clip.Keyframes[m_KeyframeIndex];

                    // Stop when we've read up to the current time position.
                    if (keyframe.Time > this.m_ElapsedTime)
                    {
                        break;
                    }

                    // Use this keyframe.
                    this.m_BoneTransforms[keyframe.Bone] = keyframe.Transform;
                    m_KeyframeIndex++;
                }
            }
        }

        public SkinnedModelComponent()
            : base()
        {
            Loop = true;
            m_ElapsedTime = TimeSpan.Zero;
            IsPlaying = false;
            m_KeyframeIndex = 0;
        }

        /// <summary>
        /// Advances the currently playing animation.
        /// </summary>
        public void AdvanceAnimation(GameTime gameTime)
        {
            if (!IsPlaying)
            {
                return;
            }

            TimeSpan time = m_ElapsedTime + gameTime.ElapsedGameTime;

            // If we reached the end, loop back to the start.
            if (time > m_Clip.Duration)
            {
                if (Loop)
                {
                    // Only one duration is subtracted. For example, with a 2 s clip, 1.9 s elapsed
                    // and a 0.2 s step, time becomes 0.1 s; the setter sees a backward move and
                    // replays keyframes up to 0.1 s.
                    time -= m_Clip.Duration;
                }
                else
                {
                    // Stop rewinds to zero, but the assignment below still moves to time, so the
                    // pose ends on the clip's final keyframes.
                    Stop();
                }
            }

            ElapsedTime = time;

            UpdateSkinTransforms();
        }

        /// <summary>
        /// Gets an array of transform matrices that are being used to render the
        /// model. Each item is a bone transform.
        /// </summary>
        public Matrix[] GetSkinTransforms()
        {
            // Returns the internal array itself, whose contents are overwritten on every update.
            return m_SkinTransforms;
        }

        /// <summary>
        /// Loads the specified animation. The animations must already have been
        /// processed with the animation processor and loaded as part of the
        /// Model Data.
        /// </summary>
        /// <param name="animationName">The name of the animation to load.</param>
        public void LoadAnimation(string animationName)
        {
            m_ElapsedTime = TimeSpan.Zero;
            IsPlaying = false;
            m_KeyframeIndex = 0;
            m_Clip = AnimationData.Animations[animationName];
            SetToBindPose();
        }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        /// <summary>
        /// Sets the sample to the given pose. Used to manually animate.
        /// </summary>
        /// <param name="boneTransforms">The bone-transform matrices to apply.</param>
        /// <remarks>The given pose must have the same number of bones as the
        /// model.</remarks>
        public void SetPose(Matrix[] boneTransforms)
        {
            // Copies exactly m_BoneTransforms.Length entries. A shorter array throws, and extra
            // entries are ignored.
            for (int i = 0; i < m_BoneTransforms.Length; i++)
            {
                m_BoneTransforms[i] = boneTransforms[i];
            }

            UpdateSkinTransforms();
        }

        public void Stop()
        {
            IsPlaying = false;
            ElapsedTime = TimeSpan.Zero;
        }

        private void UpdateSkinTransforms()
        {
            // Bone 0 has no parent. The loop needs each parent index to be lower than its child's
            // so the parent's absolute transform is already computed.
            m_AbsoluteBoneTransforms[0] = m_BoneTransforms[0];
            for (int bone = 1; bone < m_BoneTransforms.Length; bone++)
            {
                int parentBone = AnimationData.SkeletonHierarchy[bone];
                // In XNA matrix order the left matrix applies first, so the local transform is
                // applied before the parent's.
                m_AbsoluteBoneTransforms[bone] =
                    m_BoneTransforms[bone] * m_AbsoluteBoneTransforms[parentBone];
            }

            for (int bone = 0; bone < m_AbsoluteBoneTransforms.Length; bone++)
            {
                m_SkinTransforms[bone] =
                    AnimationData.InverseBindPose[bone] * m_AbsoluteBoneTransforms[bone];
            }
        }

        private void SetToBindPose()
        {
            for (int i = 0; i < AnimationData.BindPose.Count; i++)
            {
                m_BoneTransforms[i] = AnimationData.BindPose[i];
            }
        }
    }
}
