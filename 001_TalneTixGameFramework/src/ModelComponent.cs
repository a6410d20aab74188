/*
 * Renderable component holding a model, its material and a mesh filter whose mode starts as
 * DrawSelected; ToString names it after the model's second bone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class ModelComponent : RenderableComponent
    {
        public Material Material;
        public ModelAndMaterial ModelAndMaterial;
        public string[] MeshFilter;
        public MeshFilterMode MeshFilterMode;

        private string m_ModelName;

        public virtual Model Model { get; set; }

        public ModelComponent()
            : base()
        {
            Material = null;
            MeshFilterMode = MeshFilterMode.DrawSelected;
        }

        public override string ToString()
        {
            // The name is cached on the first call: the fallback applies when Model is null or has
            // one bone, and it stays even if Model is set later.
            if (m_ModelName == null)
            {
                if (Model != null && Model.Bones.Count > 1)
                {
                    m_ModelName = Model.Bones[1].Name;
                }
                else
                {
                    m_ModelName = "ModelComponent";
                }
            }

            return m_ModelName;
        }
    }
}
