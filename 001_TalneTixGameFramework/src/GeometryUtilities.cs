using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// This class has helper methods for working with various geometry types in XNA.
	/// </summary>
	public class GeometryUtilities
	{
		/// <summary>
		/// Similar to BoundingSphere.Contains(), takes in a BoundingSphere or BoundingFrustum
		/// </summary>
		/// <returns>True if the given BoundingVolume contains the given point</returns>
		public static bool BoxOrFrustumContains(object boxOrFrustum, Vector3 point)
		{
			// Disjoint is the starting value, so any type other than the two checked ones reports
			// no containment.
			ContainmentType contains = ContainmentType.Disjoint;
			// Exact type match, so an object of any other type returns false rather than throwing
			// on the cast.
			if (boxOrFrustum.GetType() == typeof(BoundingBox))
				contains = ((BoundingBox)boxOrFrustum).Contains(point);
			else if (boxOrFrustum.GetType() == typeof(BoundingFrustum))
				contains = ((BoundingFrustum)boxOrFrustum).Contains(point);
			else
				return false;

			// Intersects counts as contained, so a point lying on the surface returns true.
			if (contains != ContainmentType.Disjoint)
				return true;
			return false;
		}

		/// <summary>
		/// Returns the axis-aligned box of the points, e.g. (0,2,0) and (3,-1,5) give min (0,-1,0)
		/// and max (3,2,5).
		/// </summary>
		public static BoundingBox CreateBoundingBoxFromPoints(IList<Vector3> points)
		{
			// Null throws here, while an empty list throws ArgumentException after the loop.
			if (null == points) throw new ArgumentNullException();

			bool bFoundAny = false;
			// Min starts at the largest float and max at the smallest, so the first point replaces
			// both.
			Vector3 min = new Vector3(float.MaxValue);
			Vector3 max = new Vector3(float.MinValue);
			for (int i = 0; i < points.Count; i++)
			{
				Vector3 currentPoint = points[i];
				// Build bounding box extents by comparing each point in sequence
				// and updating min and max as we go
				Vector3.Min(ref min, ref currentPoint, out min);
				Vector3.Max(ref max, ref currentPoint, out max);
				bFoundAny = true;
			}
			// Without at least one point, min and max would still hold the float extremes and
			// describe an inverted box.
			if (bFoundAny == false) throw new System.ArgumentException("The list of points is empty.");

			return new BoundingBox(min, max);
		}

		/// <summary>
		/// Runs the single-point overload on each point in turn.
		/// </summary>
		public static void DebugTransform(IEnumerable<Vector3> points, Matrix view, Matrix projection)
		{
			foreach (Vector3 eachPoint in points)
				DebugTransform(eachPoint, view, projection);
		}

		/// <summary>
		/// Takes the point through view, then projection, then the divide by W, recording each
		/// stage as text.
		/// </summary>
		public static void DebugTransform(Vector3 point, Matrix view, Matrix projection)
		{
			string w = "";
			Vector4 v = new Vector4(point, 1);
			w += "Orig: " + v.ToString() + "\n";
			v = Vector4.Transform(v, view);
			w += "View: " + v.ToString() + "\n";
			v = Vector4.Transform(v, projection);
			w += "Proj: " + v.ToString() + "\n";
			// Perspective divide; W is zero for a point in the camera plane, which gives
			// infinities here.
			v /= v.W;
			w += "/W: " + v.ToString() + "\n";
			w += "-------------------\n";
		}

		/// <summary>
		/// Returns the intersection point of the given ray and box, if any.
		/// Includes all 6 bounding planes of the box.
		/// </summary>
		public static Vector3? FindIntersection(Ray ray, BoundingBox box)
		{
			Vector3? returnPoint = null;
			float minDistance = float.PositiveInfinity;

			// These are the infinite planes through the faces, so a hit beside the face itself is
			// skipped below. A little slack keeps points that rounding puts just off the face.
			BoundingBox faces = new BoundingBox(box.Min - new Vector3(0.001f), box.Max + new Vector3(0.001f));
			Plane[] planes = GetBoxPlanes(box);
			foreach (Plane plane in planes)
			{
				// Null when the ray is parallel to the plane or points away from it.
				float? distance = ray.Intersects(plane);
				// EPSILON prevents really close distances to 0 from counting.
				if (distance.HasValue && distance < minDistance && distance > EPSILON)
				{
					Vector3 point = ray.Position + ray.Direction * distance.Value;
					if (faces.Contains(point) == ContainmentType.Disjoint)
						continue;
					returnPoint = point;
					// Only a strictly closer hit replaces the current one, so the result is the
					// nearest plane hit ahead of the origin.
					minDistance = (float)distance;
				}
			}

			return returnPoint;
		}

		/// <summary>
		/// Given a list of points, find the maximum distance between any particular pair of points.
		/// Returns 0 if the given list contains fewer than 2 points.
		/// </summary>
		/// <returns>the max distance between any two points in the given list.</returns>
		public static float GetMaximumDistance(IList<Vector3> points)
		{
			// Null counts as empty and gives 0 rather than throwing.
			if (points == null || points.Count < 2)
				return 0f;

			float reportedMax = 0;

			// Compares each unordered pair once, n*(n-1)/2 distances, so 10 points take 45 checks.
			for (int i = 0; i < points.Count - 1; i++)
				for (int j = i + 1; j < points.Count; j++)
				{
					float newDist = Vector3.Distance(points[i], points[j]);
					if (newDist > reportedMax)
						reportedMax = newDist;
				}

			return reportedMax;
		}

		/// <summary>
		/// Reshapes the given geometric box into 12 triangles.
		/// Uses clockwise winding order so they can be easily back face culled.
		/// </summary>
		/// <param name="corners">The 8 corners of the geometric box.</param>
		/// <param name="triangles">12 defined triangles represented by 3-element vector arrays.</param>
		public static void GetTriangles(Vector3[] corners, ref List<Vector3[]> triangles)
		{
			// Front side
			triangles[0][0] = corners[0];
			triangles[0][1] = corners[1];
			triangles[0][2] = corners[2];
			triangles[1][0] = corners[2];
			triangles[1][1] = corners[3];
			triangles[1][2] = corners[0];

			// Bottom side
			triangles[2][0] = corners[0];
			triangles[2][1] = corners[4];
			triangles[2][2] = corners[5];
			triangles[3][0] = corners[5];
			triangles[3][1] = corners[1];
			triangles[3][2] = corners[0];

			// Left side
			triangles[4][0] = corners[6];
			triangles[4][1] = corners[5];
			triangles[4][2] = corners[1];
			triangles[5][0] = corners[1];
			triangles[5][1] = corners[2];
			triangles[5][2] = corners[6];

			// Top side
			triangles[6][0] = corners[3];
			triangles[6][1] = corners[2];
			triangles[6][2] = corners[6];
			triangles[7][0] = corners[6];
			triangles[7][1] = corners[7];
			triangles[7][2] = corners[3];

			// Right side
			triangles[8][0] = corners[4];
			triangles[8][1] = corners[0];
			triangles[8][2] = corners[3];
			triangles[9][0] = corners[3];
			triangles[9][1] = corners[7];
			triangles[9][2] = corners[4];

			// Back
			triangles[10][0] = corners[5];
			triangles[10][1] = corners[4];
			triangles[10][2] = corners[7];
			triangles[11][0] = corners[7];
			triangles[11][1] = corners[6];
			triangles[11][2] = corners[5];
		}

		/// <summary>
		/// Retrieves the six planes that make up the faces of a given box.
		/// </summary>
		/// <param name="box">The custom box geometry.</param>
		/// <returns>Six planes that make up the six faces of the given box.</returns>
		public static Plane[] GetBoxPlanes(BoundingBox box)
		{
			// GetCorners order is near face 0-3, then far face 4-7; the planes below depend on
			// this order.
			Vector3[] extremes = box.GetCorners();
			// Each plane is built from three corners of one face, and their order sets which way
			// the normal points.
			return new Plane[6]{
				new Plane(extremes[2],extremes[1],extremes[0]), // front
				new Plane(extremes[1],extremes[5],extremes[4]), // bottom
				new Plane(extremes[2],extremes[6],extremes[5]), // left
				new Plane(extremes[3],extremes[7],extremes[6]), // top
				new Plane(extremes[0],extremes[4],extremes[7]), // right
				new Plane(extremes[7],extremes[4],extremes[5]) }; // back
		}

		/// <summary>
		/// Gets the bounding box of all instanced and normal models in the given ModelSortManager.
		/// Does not include wireframe primatives or other unbounded geometry.
		/// </summary>
		/// <param name="sortManager">The sort manager in question.</param>
		/// <returns>Extents of all models in the given ModelSortManager.</returns>
		public static BoundingBox GetExtents(ModelSortManager sortManager)
		{
			// Create a matrix array big enough to hold all bone transforms
			Matrix[] boneTransforms = Resources.MatrixArrays.Take();
			// The box starts empty (inverted), and every instance box below is merged into it; with
			// no models the zero box is returned.
			BoundingBox box = new BoundingBox(new Vector3(float.MaxValue), new Vector3(float.MinValue));
			BoundingSphere meshSphere, instanceSphere;
			BoundingBox instanceBox;

			// Check all models with instancing support
			Model curModel = null;
			// Buffers that share a model one after another skip reloading the bone transforms.
			for (int i = 0; i < sortManager.InstancedModelBuffers.Count; i++)
			{
				WrappedVertexBuffer wrapper = sortManager.InstancedModelBuffers[i];
				// Get the model's bone transforms
				if (wrapper.Model != curModel)
				{
					// The pooled array may be shorter than this model's bone count; it grows here
					// before the copy.
					if (boneTransforms.Length < wrapper.Model.Bones.Count)
						Array.Resize(ref boneTransforms, wrapper.Model.Bones.Count);

					wrapper.Model.CopyAbsoluteBoneTransformsTo(boneTransforms);
					curModel = wrapper.Model;
				}

				foreach (ModelMesh mesh in wrapper.Model.Meshes)
				{
					// Get Mesh Sphere in World Space
					BoundingSphere mSphere = mesh.BoundingSphere;
					// Moves the mesh sphere from its own space into model space through its parent
					// bone.
					mSphere.Transform(ref boneTransforms[mesh.ParentBone.Index], out meshSphere);

					// Compute bounding boxes for all instances
					for (int j = 0; j < wrapper.Count; j++)
					{
						// Transform the mesh sphere into world space for this instance
						meshSphere.Transform(ref wrapper.Instances[j].Transform, out instanceSphere);
						// Compute a box from the sphere
						BoundingBox.CreateFromSphere(ref instanceSphere, out instanceBox);
						// Grow the box to engulf this box
						BoundingBox.CreateMerged(ref box, ref instanceBox, out box);
					}
				}
			}

			// Check all models without instancing support
			curModel = null;
			// curModel was reset so that a model used in both loops still loads its own transforms
			// here.
			for (int i = 0; i < sortManager.NormalModels.Count; i++)
			{
				List<ModelComponent> collection = sortManager.NormalModels[i];

				// Get the model's bone transforms
				Model model = collection[0].Model;
				if (model != curModel)
				{
					if (boneTransforms.Length < model.Bones.Count)
						Array.Resize(ref boneTransforms, model.Bones.Count);

					model.CopyAbsoluteBoneTransformsTo(boneTransforms);
					curModel = model;
				}

				foreach (ModelMesh mesh in model.Meshes)
				{
					// Get Mesh Sphere in World Space
					mesh.BoundingSphere.Transform(ref boneTransforms[mesh.ParentBone.Index], out meshSphere);

					// Compute bounding boxes for all instances
					for (int j = 0; j < collection.Count; j++)
					{
						Matrix transform;
						// Each component takes its world transform from its owning object.
						collection[j].Owner.GetTransform(out transform);

						meshSphere.Transform(ref transform, out instanceSphere);
						// Compute a box from the sphere
						BoundingBox.CreateFromSphere(ref instanceSphere, out instanceBox);
						// Grow the box to engulf this box
						BoundingBox.CreateMerged(ref box, ref instanceBox, out box);
					}
				}
			}
			// The array goes back to the pool even if it was resized, so the pool may later hand
			// out a longer array.
			Resources.MatrixArrays.GiveBack(boneTransforms);
			return box.Min.X > box.Max.X ? new BoundingBox() : box;
		}

		/// <summary>
		/// Given view and projection matrix, find the (distances of) near and far planes to the camera through pooled-memory manipulation.
		/// </summary>
		/// <param name="view">The current view matrix.</param>
		/// <param name="projection">The current projection matrix.</param>
		/// <param name="near">Near plane distance.</param>
		/// <param name="far">Far plane distance.</param>
		public static void GetCameraPlanes(Matrix view, Matrix projection, out float near, out float far)
		{
			// Pooled objects avoid allocating a frustum and corner array on every call; both are
			// returned before exiting.
			BoundingFrustum frustum = Resources.BoundingFrustums.Take();
			Vector3[] points = Resources.Vector3Array8s.Take();

			frustum.Matrix = view * projection;
			frustum.GetCorners(points);

			// The translation of the inverse view is the camera position in world space.
			Matrix inverseView = Matrix.Invert(view);
			Vector3 cameraPos = inverseView.Translation;

			// Each center is the average of four corners of one face of the frustum.
			Vector3 nearCenter = (points[0] + points[1] + points[2] + points[3]) / 4;
			Vector3 farCenter = (points[4] + points[5] + points[6] + points[7]) / 4;

			near = Vector3.Distance(cameraPos, nearCenter);
			far = Vector3.Distance(cameraPos, farCenter);

			Resources.BoundingFrustums.GiveBack(frustum);
			Resources.Vector3Array8s.GiveBack(points);
		}

		/// <summary>
		/// Centers the thingToCenter in the target.  Only worry about X and Z (2d on the ground).  Y is not changed.
		/// </summary>
		public static void Center(I2dPositionable thingToCenter, I2dPositionable target)
		{
			Vector2 topLeftThingToCenter, sizeThingToCenter;
			thingToCenter.GetWorldRectangle(out topLeftThingToCenter, out sizeThingToCenter);

			Vector2 topLeftTargetThing, sizeTargetThing;
			target.GetWorldRectangle(out topLeftTargetThing, out sizeTargetThing);

			// Offsets by half the size difference, e.g. a target at (0,0) of size (10,4) and a
			// thing of size (2,2) give top-left (4,1).
			Vector2 topLeft = topLeftTargetThing + (sizeTargetThing - sizeThingToCenter) / 2;
			thingToCenter.SetWorldRectangle(topLeft, sizeThingToCenter);
		}

		/// <summary>
		/// Turns the component's rectangle 90 degrees about origin, swapping width and height and
		/// moving its center.
		/// </summary>
		public static void Rotate90Clockwise(I2dPositionable component, Vector2 origin)
		{
			// Get the component's existing rectangle
			Vector2 topLeft, size;
			component.GetWorldRectangle(out topLeft, out size);

			Vector2 componentCenter;
			// Sprites and point sprite lights measure their center with one unit subtracted from
			// the size.
			if (component is ISprite || component is PointSpriteLightComponent)
				componentCenter = topLeft + (size - new Vector2(1, 1)) / 2;
			else
				componentCenter = topLeft + (size / 2);

			//Rotate the Size
			float temp = size.X;
			size.X = size.Y;
			size.Y = temp;
			
			//Rotate the Position
			Vector2 rotatedPosition = componentCenter - origin;
			temp = rotatedPosition.X;
			// (x, y) becomes (-y, x) about origin, e.g. (1,0) maps to (0,1).
			rotatedPosition.X = -rotatedPosition.Y;
			rotatedPosition.Y = temp;
			rotatedPosition += origin;

			// If a SpriteComponent, adjust for the positioning difference (hate XNA sprite batch!)
			if (component is ISprite)
				topLeft = rotatedPosition - ((size - new Vector2(1, 1)) / 2);
			else
				topLeft = rotatedPosition - (size / 2);

			component.SetWorldRectangle(topLeft, size);

			// Flip some stuff for sprites
			ISprite sprite = component as ISprite;
			if (sprite != null)
			{
				// Two clockwise turns make 180 degrees, shown by clearing the rotate flag and
				// flipping both axes.
				sprite.Rotate90Clockwise = !sprite.Rotate90Clockwise;
				if (!sprite.Rotate90Clockwise)
				{
					sprite.FlipHorizontally = !sprite.FlipHorizontally;
					sprite.FlipVertically = !sprite.FlipVertically;
				}
			}
		}

		/// <summary>
		/// Three clockwise turns equal one counter-clockwise turn, so sprite flags also finish in
		/// the matching state.
		/// </summary>
		public static void Rotate90CounterClockwise(I2dPositionable component, Vector2 origin)
		{
			// To Counter rotate, just do 90 rotate 3 times in a row
			for (int i = 0; i < 3; i++)
				Rotate90Clockwise(component, origin);
		}

		/// <summary>
		/// Same (x, y) to (-y, x) mapping as the component version, applied to a single point.
		/// </summary>
		public static void Rotate90Clockwise(ref Vector2 point, Vector2 origin)
		{
			Vector2 rotatedPosition = point - origin;
			float temp = rotatedPosition.X;
			rotatedPosition.X = -rotatedPosition.Y;
			rotatedPosition.Y = temp;
			point = rotatedPosition + origin;
		}

		public static void Rotate90CounterClockwise(ref Vector2 point, Vector2 origin)
		{
			// To Counter rotate, just do 90 rotate 3 times in a row
			for (int i = 0; i < 3; i++)
				Rotate90Clockwise(ref point, origin);
		}

		#region Members
		/// <summary>
		/// We keep around an identity matrix to save creating new ones all the time.
		/// </summary>
		public static Matrix IdentityMatrix = Matrix.Identity;

		/// <summary>
		/// Used as a cutoff for float equality comparison.
		/// </summary>
		public static float EPSILON = 0.000001f;
		#endregion
	}
}
