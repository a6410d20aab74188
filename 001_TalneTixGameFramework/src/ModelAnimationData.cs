/*
 * Holds skeletal animation content for the content pipeline: named clips, bind-pose, absolute
 * bind-pose and inverse bind-pose matrix lists, and a list of ints for the skeleton hierarchy, all
 * marked for content serialization.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Assembles animation data for deserializing.
	/// </summary>
	public class ModelAnimationData
	{
		/// <summary>
		/// Starts every collection empty rather than null.
		/// </summary>
		public ModelAnimationData()
		{
			Animations = new Dictionary<string, ModelAnimationClip>();
			BindPose = new List<Matrix>();
			BindPoseAbsolute = new List<Matrix>();
			InverseBindPose = new List<Matrix>();
			SkeletonHierarchy = new List<int>();
		}

		[ContentSerializer]
		public Dictionary<string, ModelAnimationClip> Animations;
		[ContentSerializer]
		public List<Matrix> BindPose;
		[ContentSerializer]
		public List<Matrix> BindPoseAbsolute;
		[ContentSerializer]
		public List<Matrix> InverseBindPose;
		[ContentSerializer]
		public List<int> SkeletonHierarchy;
	}
}
