/*
 * Holds process-wide static pools of reusable collision, list, matrix, vector and frustum objects,
 * each a ResourcePool. The private initializers below are passed to the pools that need a
 * particular starting shape, and the other pools are built without one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Provides pools of reusable objects.
	/// </summary>
	public static class Resources
	{
		#region Initializers

		private static BoundingFrustum BoundingFrustumInitialize()
		{
			return new BoundingFrustum(Matrix.Identity);
		}

		private static List<Vector3[]> BoxOrFrustumTriangleListInitialize()
		{
			// Twelve three-vertex arrays are enough for the two triangles on each of the six faces
			// of a box or frustum.
			var list = new List<Vector3[]>(12);
			for (int i = 0; i < 12; ++i)
			{
				list.Add(new Vector3[3]);
			}
			return list;
		}

		private static Matrix[] MatrixArrayInitialize()
		{
			// Pooled matrix arrays start out empty, with zero length.
			return new Matrix[0];
		}

		private static Vector3[] Vector3Array3Initialize()
		{
			return new Vector3[3];
		}

		private static Vector3[] Vector3Array8Initialize()
		{
			return new Vector3[8];
		}
		#endregion

		/// <summary>
		/// Unlike the other pools this one is internal; the physics step takes solution candidates
		/// from it and gives them back on each update.
		/// </summary>
		internal static ResourcePool<Collision2dSolution> Collision2dSolutions = new ResourcePool<Collision2dSolution>(); 
		public static ResourcePool<Entity2dPair> Entity2dPairs = new ResourcePool<Entity2dPair>();

		public static ResourcePool<List<GameObject>> GameObjectLists = new ResourcePool<List<GameObject>>();
		
		public static ResourcePool<Matrix[]> MatrixArrays = new ResourcePool<Matrix[]>(MatrixArrayInitialize);
		
		public static ResourcePool<Vector3[]> Vector3Array3s = new ResourcePool<Vector3[]>(Vector3Array3Initialize);
		public static ResourcePool<Vector3[]> Vector3Array8s = new ResourcePool<Vector3[]>(Vector3Array8Initialize);
		public static ResourcePool<List<Vector3>> Vector3Lists = new ResourcePool<List<Vector3>>();

		public static ResourcePool<BoundingFrustum> BoundingFrustums = new ResourcePool<BoundingFrustum>(BoundingFrustumInitialize);

		public static ResourcePool<List<Vector3[]>> BoxOrFrustumTriangleLists =
			new ResourcePool<List<Vector3[]>>(BoxOrFrustumTriangleListInitialize);
	}
}
