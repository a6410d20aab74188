/*
 * Collects per-instance transforms and tints for one model and material and uploads them to a
 * dynamic vertex buffer for instanced drawing. Add appends each visible component and doubles the
 * array when it is full. GetVertexBuffer grows the GPU buffer to the array's capacity. If anything
 * was added since the last upload, it also sorts the instances by distance from the active camera
 * and uploads the first Count entries. Clear resets the count but keeps all memory for reuse.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace TalneTix.GameFramework
{
    public class WrappedVertexBuffer: IDisposable
    {
        const int INITIAL_CAPACITY = 8;

        public int Count;
        public InstanceParameters[] Instances;
        public Material Material;
        public Model Model;
        public ModelAndMaterial ModelAndMaterial;
             
        private DynamicVertexBuffer m_Buffer;
        private ViewDistanceComparer m_DistanceComparer;
        private bool m_IsDirty;
        private GameBase m_Game;
        private string m_ModelName;

        public WrappedVertexBuffer(GameBase game, Model model, Material material, ModelAndMaterial modelAndMaterial)
        {
            m_Game = game;
            this.Model = model;
            this.Material = material;
            this.ModelAndMaterial = modelAndMaterial;
            this.Instances = new InstanceParameters[INITIAL_CAPACITY];
            this.Count = 0;
            this.m_DistanceComparer = new ViewDistanceComparer();
            this.m_IsDirty = true;
        }
               
        public void Add(InstancedModelComponent component)
        {
            if (!component.Visible) return;

            if (this.Count + 1 > this.Instances.Length)
            {
                // Capacity doubles, e.g. 8, 16, 32, so the ninth Add grows the array to 16.
                Array.Resize(ref this.Instances, this.Instances.Length * 2);             
            }
            Vector4 tint = component.InstanceTint;
            // A zero alpha counts as no instance tint, so the material's tint is used instead.
            if (tint.W == 0)
            {
                tint = component.Material.GetTint();
            }
            this.Instances[this.Count].Tint = tint;
            // The transform is written directly into the array slot.
            component.Owner.GetTransform(out this.Instances[this.Count].Transform);

            this.Count++;
            this.m_IsDirty = true;
        }

        public void Clear()
        {
            // The array and GPU buffer are kept, and the dirty flag is left as it is.
            this.Count = 0;
        }

        public void Dispose()
        {
            if (m_Buffer != null)
            {
                m_Buffer.Dispose();
                m_Buffer = null;
            }
        }

        public DynamicVertexBuffer GetVertexBuffer()
        {
            // The buffer is sized to array capacity, not Count, so it is recreated only after the
            // array has doubled past it.
            if (m_Buffer == null || m_Buffer.VertexCount < this.Instances.Length)
            {
                this.CreateOrResizeBuffer(this.Instances.Length);
            }

            if (m_IsDirty)
            {   
                // The camera's world position is the translation of its inverse view matrix.
                m_DistanceComparer.ViewPosition = m_Game.RenderManager.ActiveCamera.Find<CameraComponent>().ViewInverse.Translation;

                                
                // Only the first Count entries are sorted, so stale slots past Count are never
                // touched.
                Array.Sort<InstanceParameters>(Instances, 0, Count, m_DistanceComparer);
               
                // Discard lets the driver supply fresh memory instead of waiting for the GPU to
                // finish with the old contents.
                m_Buffer.SetData(Instances, 0, this.Count, SetDataOptions.Discard);

                
                this.m_IsDirty = false;
            }

            return m_Buffer;
        }
        public override string ToString()
        {
            if (m_ModelName == null)
            {
                // With more than one bone, bone 1's name is used as the label; the result is
                // cached after the first call.
                if (this.Model != null && this.Model.Bones.Count > 1)
                {
                    m_ModelName = this.Model.Bones[1].Name;
                }
                else
                {
                    m_ModelName = "WrappedVertexBuffer";
                }
            }
            return m_ModelName;
        }

        private void CreateOrResizeBuffer(int capacity)
        {
            if (m_Buffer != null)
            {
                // The old buffer is disposed before the larger one is created, so both are never
                // held at once.
                m_Buffer.Dispose();
            }
            m_Buffer = new DynamicVertexBuffer(m_Game.GraphicsDevice, m_Game.RenderManager.InstanceVertexDeclaration, capacity, BufferUsage.WriteOnly);
        }
    }
}
