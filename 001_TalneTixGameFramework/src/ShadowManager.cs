using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Handles most calculations necessary to cast shadows from an object onto a scene
    /// </summary>
    public class ShadowManager
    {
        #region Public Properties
        /// <summary>
        /// The cascade count follows the depths passed to InitializeShadows; reading it before that
        /// call throws.
        /// </summary>
        public int CascadeCount { get { return m_CascadeDepths.Length; } }
        public float[] CascadeDepths { get { return m_CascadeDepths; } }
        public Matrix[] LightViewProjections { get { return m_LightViewProjections; } }
        #endregion

        #region Public Members
        public RenderTarget2D[] ShadowTargets;
        public Effect Shader;
        #endregion

        #region Private Fields
        /// <summary>
        /// The side of every square cascade render target in texels; it also sets the size of the
        /// snapping grid in CalculateLightFrusta.
        /// </summary>
        static readonly int SHADOW_MAP_SIZE = 1024;
        private GameObject m_RootObject;
        private float[] m_CascadeDepths;
        private Vector3[] m_FrustumPoints;
        private GraphicsDevice m_Graphics;
        private Matrix[] m_LightViews;
        private Matrix[] m_LightViewProjections;
        private Matrix[] m_LightProjections;
        private RenderManager m_RenderManager;
        #endregion

        #region Constructors
        public ShadowManager(GameObject rootObject)
        {
            m_RootObject = rootObject;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Renders multiple shadowcasts and merges them into a shadow buffer.  Can be used for deferred shadows.
        /// </summary>
        public void DrawShadowMaps()
        {
            // Skips the whole pass when there is no directional light, its shadows are off, the
            // targets were never created (Reach profile) or there is no camera.
            if (m_RenderManager.Lights.Directional == null || !m_RenderManager.Lights.Directional.ShadowsEnabled || ShadowTargets == null || m_RenderManager.Camera == null)
                return;

            CalculateLightFrusta(m_RenderManager.Lights.Directional.Direction, m_RenderManager.SceneExtents);

            for (int i = 0; i < CascadeCount; i++)
            {
                m_Graphics.SetRenderTarget(ShadowTargets[i]);
                // Cleared to white, which is taken here as the farthest depth, so areas with no
                // caster write no shadow.
                m_Graphics.Clear(Color.White);

                Shader.Parameters["gLightViewProjXf"].SetValue(GetViewProjection(i));
                // The same view-projection is used for both the normal and the instanced draws, so
                // it is set once per cascade before either draw.
                m_RenderManager.DrawNormalModels(null, true);
                m_RenderManager.DrawInstancedModels(null, true);
            }
        }

        /// <summary>
        /// Initializes shadow cascades.  Really simple to do when it doesn't use instancing, so this is all this manager does for now.
        /// </summary>
        /// <param name="cascadeDepths">The distance from the camera of each cascade</param>
        public void InitializeShadows(params float[] cascadeDepths)
        {
            // Must run after the game's render manager exists. On the Reach profile it stops here,
            // leaving ShadowTargets null, which makes DrawShadowMaps return early.
            m_RenderManager = m_RootObject.Game.RenderManager;
            m_Graphics = m_RenderManager.Graphics;
            if (m_Graphics.GraphicsProfile == GraphicsProfile.Reach)
            {
                return;
            }
            //Initialize a render target for each cascade
            if (ShadowTargets == null || ShadowTargets.Length < cascadeDepths.Length)
            {
                // Existing targets are reused and disposed one by one; an array from an earlier
                // call with fewer cascades grows to hold the new ones.
                Array.Resize(ref ShadowTargets, cascadeDepths.Length);
            }
            for (int i = 0; i < cascadeDepths.Length; i++)
            {
                if (ShadowTargets[i] != null && !ShadowTargets[i].IsDisposed)
                {
                    ShadowTargets[i].Dispose();
                }
                // Single-channel float colour format, used to store depth per texel.
                ShadowTargets[i] = new RenderTarget2D(m_RootObject.Game.GraphicsDevice, SHADOW_MAP_SIZE, SHADOW_MAP_SIZE,
                    false, SurfaceFormat.Single, DepthFormat.Depth24);
            }
            // The depths are expected in ascending order: cascade i+1 is the larger one, and the
            // frusta are scaled from it down to i.
            m_CascadeDepths = cascadeDepths;
            //Initialize view, projection, and view projection matrices
            m_LightViews = new Matrix[cascadeDepths.Length];
            m_LightProjections = new Matrix[cascadeDepths.Length];
            m_LightViewProjections = new Matrix[cascadeDepths.Length];
            m_FrustumPoints = new Vector3[8];

            if (Shader == null)
            {
                // Loaded only if no shader was assigned beforehand, so a custom effect can be set
                // before initialising.
                Shader = m_RootObject.GetContentManager().Load<Effect>("HiDefFrameworkContent/Effects/Shadow");
            }
            

        }

        /// <summary>
        /// Returns a light's projection, if using cascades this will return that of the named cascade.
        /// </summary>
        /// <param name="cascadeIndex">The index of the cascade, if ShadowsEnabled, this is zero.</param>
        /// <returns></returns>
        public Matrix GetProjection(int cascadeIndex)
        {
            // Valid only after InitializeShadows and at least one DrawShadowMaps; the index must
            // be below CascadeCount.
            return m_LightProjections[cascadeIndex];
        }

        /// <summary>
        /// Returns a light's view, if using cascades this will return that of the named cascade.
        /// </summary>
        /// <param name="cascadeIndex">The index of the cascade, if ShadowsEnabled, this is zero.</param>
        /// <returns></returns>
        public Matrix GetView(int cascadeIndex)
        {
            return m_LightViews[cascadeIndex];
        }

        /// <summary>
        /// Returns a light's viewProjection, if using cascades this will return that of the named cascade.
        /// </summary>
        /// <param name="cascadeIndex">The index of the cascade, if ShadowsEnabled, this is zero.</param>
        /// <returns></returns>
        public Matrix GetViewProjection(int cascadeIndex)
        {
            return m_LightViewProjections[cascadeIndex];
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Calculates the camera frusta for each cascade
        /// </summary>
        /// <param name="lightDirection">Direction of the directional light</param>
        /// <param name="sceneExtents">Extents of the scene</param>
        private void CalculateLightFrusta(Vector3 lightDirection, BoundingBox sceneExtents)
        {
            // Borrowed from the shared pools and given back at the end of the method. The early
            // return for a null camera skips the give-back.
            BoundingFrustum boundingFrustum = Resources.BoundingFrustums.Take();
            
            IList<Vector3> boundingBoxCorners = Resources.Vector3Lists.Take();

            CameraComponent camera = m_RenderManager.Camera;

            if (camera == null)
                return;
            boundingFrustum.Matrix = camera.View * camera.Projection;
            //Start with largest cascade
            int i = m_CascadeDepths.Length - 1;


            boundingFrustum.GetCorners(m_FrustumPoints);
            Vector3 centerNear = Vector3.Zero;
            // The first four frustum corners form the near plane, and their average is the
            // near-plane centre that later cascades shrink toward.
            for (int corner = 0; corner < 4; corner++)
            {
                centerNear += m_FrustumPoints[corner];
            }
            centerNear /= 4f;

            //Use max distance/2 as radius of sphere containing frustum
            float radius = GeometryUtilities.GetMaximumDistance(m_FrustumPoints) / 2f;


            //Create an up vector perpendicular to the light direction
            Vector3 lightUp = Vector3.Cross(lightDirection, Vector3.Right);

            //Initial position
            Vector3 position = Vector3.Zero;
            foreach (var point in m_FrustumPoints)
            {
                position += point;
            }
            // The average of all eight corners is the frustum centre, used as the first cascade's
            // light-space centre.
            position /= 8f;

            while (i >= 0)
            {
                //Build the light view
                m_LightViews[i] = Matrix.CreateLookAt(lightDirection, Vector3.Zero, lightUp);

                // The scene's corners bound the cascade's depth range in light space.
                boundingBoxCorners.Clear();
                foreach (Vector3 corner in sceneExtents.GetCorners())
                    boundingBoxCorners.Add(corner);
                for (int j = 0; j < boundingBoxCorners.Count; j++)
                {
                    boundingBoxCorners[j] = Vector3.Transform(boundingBoxCorners[j], m_LightViews[i]);
                    // Z is negated so that depths in front of the light become positive values for
                    // the orthographic near and far planes.
                    boundingBoxCorners[j] *= new Vector3(1, 1, -1);
                }

                //Snap to grid
                float gridSize = (2f * radius) / SHADOW_MAP_SIZE;

                Vector3 minExtents = Vector3.Transform(position, m_LightViews[i]) * new Vector3(1, 1, -1);
                minExtents = minExtents / gridSize;
                minExtents.X = (float)Math.Floor(minExtents.X);
                minExtents.Y = (float)Math.Floor(minExtents.Y);
                minExtents.Z = (float)Math.Floor(minExtents.Z);
                minExtents = minExtents * gridSize;

                BoundingBox bb = GeometryUtilities.CreateBoundingBoxFromPoints(boundingBoxCorners);

                // X and Y bounds are a square of half-width radius around the snapped centre; Z
                // keeps the range from the collected corner points.
                bb.Min.X = minExtents.X - radius;
                bb.Max.X = minExtents.X + radius;

                bb.Min.Y = minExtents.Y - radius;
                bb.Max.Y = minExtents.Y + radius;

                m_LightProjections[i] = Matrix.CreateOrthographicOffCenter(bb.Min.X, bb.Max.X, bb.Min.Y, bb.Max.Y, bb.Min.Z, bb.Max.Z);
                m_LightViewProjections[i] = m_LightViews[i] * m_LightProjections[i];

                i--;
                if (i >= 0)
                {
                    //Find previous cascade and rebuild bounding frustum for it
                    float ratio = m_CascadeDepths[i] / m_CascadeDepths[i + 1];

                    // Moves the centre toward the near plane by the depth ratio. For example,
                    // depths 10 and 40 give a ratio of 0.25, so the centre lands a quarter of the
                    // way out.
                    position = (position - centerNear) * ratio + centerNear;


                    for (int j = 4; j < 8; j++)
                    {
                        // The far corners are pulled toward their near corners by the same ratio,
                        // so the smaller cascade shares the near plane.
                        m_FrustumPoints[j] = (m_FrustumPoints[j] - m_FrustumPoints[j - 4]) * ratio + m_FrustumPoints[j - 4];
                    }
                    // The radius shrinks by the same ratio so the grid size keeps matching the
                    // shrunken cascade.
                    radius *= ratio;
                }
            }

            //Return boundingFrustums and point lists
            Resources.BoundingFrustums.GiveBack(boundingFrustum);
            // The cast back assumes the pool hands out List<Vector3> instances.
            Resources.Vector3Lists.GiveBack((List<Vector3>)boundingBoxCorners);

        }
        #endregion

    }
}
