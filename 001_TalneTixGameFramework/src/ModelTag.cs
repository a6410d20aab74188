/*
 * Gives each model a process-wide index. A static list records every distinct Model instance once,
 * so the first two models get 0 and 1, and a repeat of the first gets 0 again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
    public class ModelTag
    {               
        public ModelAnimationData AnimationData;
        public int Index = -1;
        private static List<Model> m_ModelIndices = new List<Model>();

        public ModelTag(Model model)
        {          
            this.Index = GetModelIndex(model);
        }

        private static int GetModelIndex(Model model)
        {
            int modelInd = m_ModelIndices.IndexOf(model);
            if (modelInd == -1)
            {
                m_ModelIndices.Add(model);
                modelInd = m_ModelIndices.Count - 1;
            }
            return modelInd;
        }
    }
}
