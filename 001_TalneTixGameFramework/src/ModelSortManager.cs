using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Groups components by (model index, material index) so each distinct pair is drawn together.
    /// It also gathers one material per material type index.
    /// </summary>
    public class ModelSortManager
    {
        /// <summary>
        /// NormalModels[i] belongs to m_NormalIndices[i], and InstancedModelBuffers[i] to
        /// m_InstanceIndices[i]. Every add and remove in Sort changes both lists of a pair at the
        /// same position.
        /// </summary>
        public List<List<ModelComponent>> NormalModels;
        public List<WrappedVertexBuffer> InstancedModelBuffers;

        public List<Material> MaterialTypes;

        private WrappedBufferComparer m_BufferComparer;
        private ModelAndMaterialComparer m_IndexComparer;
        private List<ModelAndMaterial> m_InstanceIndices;
        private ModelListComparer m_ModelListComparer;
        private List<ModelAndMaterial> m_NormalIndices;

        private List<int> m_MaterialTypeIndices;

        private GameObject m_RootObject;

        public ModelSortManager(GameObject rootObject)
        {
            m_RootObject = rootObject;

            NormalModels = new List<List<ModelComponent>>();
            InstancedModelBuffers = new List<WrappedVertexBuffer>();

            m_InstanceIndices = new List<ModelAndMaterial>();
            m_NormalIndices = new List<ModelAndMaterial>();

            MaterialTypes = new List<Material>();
            m_MaterialTypeIndices = new List<int>();

            m_IndexComparer = new ModelAndMaterialComparer();
            m_ModelListComparer = new ModelListComparer();
            m_BufferComparer = new WrappedBufferComparer();
        }

        /// <summary>
        /// Sorts the models based on model and material for more efficient
        /// rendering.
        ///
        /// Note that this still does not order by material type; instead, it
        /// assumes that the models have already been sorted by material type
        /// and layer.
        /// </summary>
        public void Sort(List<FrameworkComponent> instancedModels, List<FrameworkComponent> normalModels)
        {
            // Reset data
            for (int i = 0; i < NormalModels.Count; i++)
            {
                // Lists and buffers are cleared rather than dropped so they are reused across
                // calls; any left empty are removed after both passes.
                NormalModels[i].Clear();
            }

            for (int i = 0; i < InstancedModelBuffers.Count; i++)
            {
                InstancedModelBuffers[i].Clear();
            }

            MaterialTypes.Clear();
            m_MaterialTypeIndices.Clear();

            // Sort normal models by model, then material.
            // This will allow us to switch materials only when the model does
            // not change for improved performance.
            for (int i = 0; i < normalModels.Count; i++)
            {
                // Every entry in normalModels must be a ModelComponent, or this cast throws.
                ModelComponent modelComponent = (ModelComponent)normalModels[i];
                Model model = modelComponent.Model;
                Material material = modelComponent.Material;

                // Create a new ModelTag for the model, because we need to reuse
                // the tag for skinned models.
                if (model.Tag == null)
                {
                    // Any other non-null tag must already be a ModelTag, because the cast below
                    // assumes it.
                    model.Tag = new ModelTag(model);
                }
                else if (model.Tag is ModelAnimationData)
                {
                    ModelAnimationData animationData = (ModelAnimationData)model.Tag;
                    ModelTag tag = new ModelTag(model);
                    tag.AnimationData = animationData;
                    model.Tag = tag;
                }

                ModelAndMaterial modelAndMaterial = new ModelAndMaterial(((ModelTag)model.Tag).Index, material.Index);
                modelComponent.ModelAndMaterial = modelAndMaterial;

                // A linear search, so its cost grows with the number of distinct model and
                // material pairs.
                int index = m_NormalIndices.IndexOf(modelAndMaterial);
                // We need to add a new list for this model and material.
                if (index == -1)
                {
                    m_NormalIndices.Add(modelAndMaterial);
                    NormalModels.Add(new List<ModelComponent>());
                    index = NormalModels.Count - 1;
                }

                NormalModels[index].Add(modelComponent);

                // Only the first material seen for each TypeIndex is kept. MaterialTypes follows
                // first appearance, with normal models scanned before instanced ones.
                if (!m_MaterialTypeIndices.Contains(material.TypeIndex))
                {
                    m_MaterialTypeIndices.Add(material.TypeIndex);
                    MaterialTypes.Add(material);
                }
            }

            // Sort instanced models by material, then save the results.
            for (int i = 0; i < instancedModels.Count; i++)
            {
                InstancedModelComponent modelComponent = (InstancedModelComponent)instancedModels[i];

                Model model = modelComponent.Model;
                Material material = modelComponent.Material;

                if (model.Tag == null)
                {
                    model.Tag = new ModelTag(model);
                }
                else if (model.Tag is ModelAnimationData)
                {
                    ModelTag tag = new ModelTag(model);
                    tag.AnimationData = (ModelAnimationData)model.Tag;
                    model.Tag = tag;
                }

                ModelAndMaterial modelAndMaterial = new ModelAndMaterial(((ModelTag)model.Tag).Index, material.Index);

                // Find the buffer that we need.
                int index = m_InstanceIndices.IndexOf(modelAndMaterial);
                // We need to create a new instanced vertex buffer for one of these.
                if (index == -1)
                {
                    m_InstanceIndices.Add(modelAndMaterial);
                    // A buffer is created only the first time a pair appears; on later calls the
                    // existing buffer is cleared and refilled.
                    InstancedModelBuffers.Add(new WrappedVertexBuffer(m_RootObject.Game, model, material, modelAndMaterial));
                    index = InstancedModelBuffers.Count - 1;
                }

                InstancedModelBuffers[index].Add(modelComponent);

                if (!m_MaterialTypeIndices.Contains(material.TypeIndex))
                {
                    m_MaterialTypeIndices.Add(material.TypeIndex);
                    MaterialTypes.Add(material);
                }
            }

            // Removing from the end keeps the indices not yet visited valid. Both lists of the
            // pair lose the same position.
            int currentSize = NormalModels.Count;
            for (int i = currentSize - 1; i >= 0; i--)
            {
                if (NormalModels[i].Count == 0)
                {
                    NormalModels.RemoveAt(i);
                    m_NormalIndices.RemoveAt(i);
                }
            }

            currentSize = InstancedModelBuffers.Count;
            for (int i = currentSize - 1; i >= 0; i--)
            {
                if (InstancedModelBuffers[i].Count == 0)
                {
                    InstancedModelBuffers.RemoveAt(i);
                    m_InstanceIndices.RemoveAt(i);
                }
            }

            // The two lists are sorted independently, so they stay position-aligned only if both
            // comparers order entries the same way.
            m_NormalIndices.Sort(m_IndexComparer);
            NormalModels.Sort(m_ModelListComparer);

            m_InstanceIndices.Sort(m_IndexComparer);
            InstancedModelBuffers.Sort(m_BufferComparer);
        }
    }
}
