/*
 * Base class for shader-backed materials. Each instance gets an Index from a static registry when
 * constructed, and each concrete runtime type gets a TypeIndex from a second registry on first
 * request. The three Apply methods write per-material, camera/light/environment and shadow-map
 * values into the effect returned by Shader. Every write goes through a SetShaderParameterIfExists
 * overload, which skips names the effect does not declare, so effects that use only some of these
 * parameters still work. LoadSettings fills the common fields from an XML element.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace TalneTix.GameFramework
{
    public class Material
    {
        /// <summary>
        /// The index is a position in a static list that only grows, so indices are never reused.
        /// With two materials already listed, a new one gets 2. IndexOf makes the lookup linear in
        /// the number of materials registered.
        /// </summary>
        private static int GetMaterialIndex(Material material)
        {
            int index = m_MaterialIndices.IndexOf(material);
            if (index == -1)
            {
                m_MaterialIndices.Add(material);
                index = m_MaterialIndices.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// Same scheme keyed by runtime type: all instances of one subclass share an index,
        /// numbered in the order types are first requested.
        /// </summary>
        private static int GetTypeIndex(System.Type type)
        {
            int index = m_TypeIndices.IndexOf(type);
            if (index == -1)
            {
                m_TypeIndices.Add(type);
                index = m_TypeIndices.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// -1 means TypeIndex has not been looked up yet for this instance.
        /// </summary>
        private int m_CachedTypeIndex = -1;

        /// <summary>
        /// Shared by all materials and loaded by the first call to the base GetColorTexture.
        /// </summary>
        private static Texture2D m_BlankTexture = null;

        protected MaterialSetComponent m_MaterialSet;

        protected GraphicsDevice m_Graphics;

        protected ContentManager m_Content;

        private static List<Material> m_MaterialIndices = new List<Material>();

        private static List<System.Type> m_TypeIndices = new List<System.Type>();

        public float AlphaDiscardThreshold = 0.6f;

        public int Index;

        public string Name;

        public int GroupId;

        public bool CastsShadows;


        /// <summary>
        /// Returns null here; subclasses such as TexNormShad override it to supply the effect that
        /// every SetShaderParameterIfExists call reads.
        /// </summary>
        public virtual Effect Shader
        {
            get
            {
                return null;
            }
        }

        public int TypeIndex
        {
            get
            {
                if (m_CachedTypeIndex == -1)
                {
                    m_CachedTypeIndex = GetTypeIndex(this.GetType());
                }
                return m_CachedTypeIndex;
            }
        }

        /// <summary>
        /// Needs materialSet.Owner; its game's graphics device and its content manager are kept for
        /// loading shaders and textures later.
        /// </summary>
        public Material(MaterialSetComponent materialSet)
        {
            this.Index = GetMaterialIndex(this);
            this.Name = "NewMaterial";
            this.GroupId = 0;
            this.CastsShadows = true;
            this.m_MaterialSet = materialSet;
            this.m_Graphics = materialSet.Owner.Game.GraphicsDevice;
            this.m_Content = materialSet.Owner.GetContentManager();
        }


        public virtual void ApplyMaterialParameters()
        {
            this.SetShaderParameterIfExists("gAlphaDiscardThreshold", this.AlphaDiscardThreshold);
        }

        /// <summary>
        /// Each argument may be null, which skips its group of parameters. The view-projection
        /// matrix is View * Projection in XNA's row-vector order. Only the first two entries of
        /// lights.Points are sent.
        /// </summary>
        public virtual void ApplySceneParameters(CameraComponent camera, LightingParameters lights, SkyCubeComponent skyCube)
        {
            if (camera != null)
            {
                this.SetShaderParameterIfExists("gViewNearDist", camera.NearPlaneDistance);
                this.SetShaderParameterIfExists("gViewFarDist", camera.FarPlaneDistance);
                this.SetShaderParameterIfExists("gViewIXf", camera.ViewInverse);
                this.SetShaderParameterIfExists("gViewProjXf", camera.View * camera.Projection);
            }
            if (lights != null)
            {
                if (lights.Ambient != null)
                {
                    this.SetShaderParameterIfExists("gAmbientColor", lights.Ambient.Color);
                }
                if (lights.Directional != null)
                {
                    this.SetShaderParameterIfExists("gDirectional0Color", lights.Directional.Color);
                    this.SetShaderParameterIfExists("gDirectional0Dir", lights.Directional.Direction);
                }
                if (lights.Points.Count >= 1)
                {
                    this.SetShaderParameterIfExists("gPoint0Color", lights.Points[0].Color);
                    this.SetShaderParameterIfExists("gPoint0Pos", lights.Points[0].Position);
                    this.SetShaderParameterIfExists("gPoint0Range", lights.Points[0].Radius);
                }
                if (lights.Points.Count >= 2)
                {
                    this.SetShaderParameterIfExists("gPoint1Color", lights.Points[1].Color);
                    this.SetShaderParameterIfExists("gPoint1Pos", lights.Points[1].Position);
                    this.SetShaderParameterIfExists("gPoint1Range", lights.Points[1].Radius);
                }
            }
            if (skyCube != null)
            {
                this.SetShaderParameterIfExists("gEnvironmentTex", skyCube.CubeTexture);
            }
        }

        /// <summary>
        /// Written only on the HiDef profile and only once LightViewProjections exists. Up to four
        /// shadow targets are bound, one per gShadowTexN slot, and any beyond the fourth are not
        /// sent.
        /// </summary>
        public virtual void ApplyShadowParameters(ShadowManager shadowManager)
        {
            if (this.m_Graphics.GraphicsProfile == GraphicsProfile.HiDef && shadowManager != null && shadowManager.LightViewProjections != null)
            {
                this.SetShaderParameterIfExists("gDirectional0ViewProjXfs", shadowManager.LightViewProjections);
                this.SetShaderParameterIfExists("gShadowCascadeCount", shadowManager.CascadeCount);
                this.SetShaderParameterIfExists("gShadowCascadeDepths", shadowManager.CascadeDepths);
                if (shadowManager.ShadowTargets.Length > 0)
                {
                    this.SetShaderParameterIfExists("gShadowTex0", shadowManager.ShadowTargets[0]);
                }
                if (shadowManager.ShadowTargets.Length > 1)
                {
                    this.SetShaderParameterIfExists("gShadowTex1", shadowManager.ShadowTargets[1]);
                }
                if (shadowManager.ShadowTargets.Length > 2)
                {
                    this.SetShaderParameterIfExists("gShadowTex2", shadowManager.ShadowTargets[2]);
                }
                if (shadowManager.ShadowTargets.Length > 3)
                {
                    this.SetShaderParameterIfExists("gShadowTex3", shadowManager.ShadowTargets[3]);
                }
            }
        }

        /// <summary>
        /// Loads the blank texture through this instance's content manager the first time and
        /// caches it statically, so later materials reuse it.
        /// </summary>
        public virtual Texture2D GetColorTexture()
        {
            if (Material.m_BlankTexture == null)
            {
                Material.m_BlankTexture = this.m_Content.Load<Texture2D>("GameFrameworkContent/Textures/Blank");
            }
            return Material.m_BlankTexture;
        }

        /// <summary>
        /// White is returned so that, by default, the tint leaves colour unchanged.
        /// </summary>
        public virtual Vector4 GetTint()
        {
            return Color.White.ToVector4();
        }

        /// <summary>
        /// Fields are passed by reference so the helper can assign each one from the matching
        /// element of the node.
        /// </summary>
        public virtual void LoadSettings(XElement materialNode)
        {
            ParsingUtilities.GetXmlStringValue(materialNode, "Name", ref this.Name);
            ParsingUtilities.GetXmlInt32Value(materialNode, "GroupId", ref this.GroupId);
            ParsingUtilities.GetXmlBoolValue(materialNode, "CastsShadows", ref this.CastsShadows);
            ParsingUtilities.GetXmlFloatValue(materialNode, "AlphaDiscardThreshold", ref this.AlphaDiscardThreshold);
        }

        /// <summary>
        /// Shader.Parameters yields null for a name the effect does not declare. The overloads
        /// differ only in which typed SetValue they call.
        /// </summary>
        protected void SetShaderParameterIfExists(string parameterName, Matrix[] value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, Matrix value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, float value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, float[] value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, int value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, bool value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, Texture2D value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, TextureCube value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, Vector3 value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }

        protected void SetShaderParameterIfExists(string parameterName, Vector4 value)
        {
            if (this.Shader.Parameters[parameterName] != null)
            {
                this.Shader.Parameters[parameterName].SetValue(value);
            }
        }
    }

}
