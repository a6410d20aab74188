/*
 * Draws a line between two 3D points by stretching, turning and moving one instanced line model
 * through a pre-transform matrix. Setting either point rebuilds that matrix. The constructor
 * starts with a segment of length one from the origin along +Y.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class LineSegment : GameObject
    {
        Vector3 m_PointA;
        Vector3 m_PointB;

        InstancedModelComponent m_LineModel;
        PreTransformComponent m_LineTransform;

        /// <summary>
        /// Color tint of the line
        /// </summary>
        public Vector4 Color
        {
            get { return m_LineModel.InstanceTint; }
            set { m_LineModel.InstanceTint = value; }
        }

        /// <summary>
        /// The position of point A
        /// </summary>
        public Vector3 PointA
        {
            get { return m_PointA; }
            set { m_PointA = value; UpdateTransform(); }
        }

        /// <summary>
        /// The position of point B
        /// </summary>
        public Vector3 PointB
        {
            get { return m_PointB; }
            set { m_PointB = value; UpdateTransform(); }
        }


        public LineSegment(GameObject parent)
            : base("LineSegment", parent)
        {

            m_LineModel = new InstancedModelComponent();
            // The material is taken from the "Default" entry of the nearest MaterialSetComponent,
            // so one must be found when the segment is built.
            m_LineModel.Material = this.Nearest<MaterialSetComponent>()["Default"];
            m_LineModel.Model = GetContentManager().Load<Model>("GameFrameworkContent/Models/Line");
            AddComponent(m_LineModel);

            m_LineTransform = new PreTransformComponent();
            AddComponent(m_LineTransform);

            m_PointA = new Vector3(0, 0, 0);
            m_PointB = new Vector3(0, 1f, 0);
            // The fields are set directly instead of through the properties, so the transform is
            // built once, after the transform component exists.
            UpdateTransform();
        }

        private void UpdateTransform()
        {
            // With equal points the distance is zero; delta is then taken as down, for no turn.
            Vector3 delta = m_PointB - m_PointA;
            float distance = delta.Length();
            // The matrix is composed as scale, then rotation, then translation. For A=(0,0,0) and
            // B=(0,2,0), Y is scaled by 2, the rotation turns Down by π onto Up, and the center
            // moves to (0,1,0).
            m_LineTransform.World = Matrix.CreateScale(1, distance, 1);
            delta = distance > 0 ? delta / distance : Vector3.Down;

            float angle = (float)Math.Acos(Vector3.Dot(Vector3.Down, delta));

            // When the direction is Down or Up, the cross product is zero and normalizing it gives
            // NaN. Right is then used as the axis, which for Up gives a half turn about X.
            Vector3 axis = Vector3.Cross(Vector3.Down, delta);
            axis.Normalize();
            if (float.IsNaN(axis.X))
                axis = Vector3.Right;

            m_LineTransform.World *= Matrix.CreateFromAxisAngle(axis, angle);

            Vector3 midPoint = (m_PointA + m_PointB) / 2;
            // Only the translation is overwritten, which keeps the scale and rotation already in
            // the matrix.
            m_LineTransform.World.Translation = midPoint;
        }
    }
}
