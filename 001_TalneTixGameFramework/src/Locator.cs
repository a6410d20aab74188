/*
 * Each call to Update rebuilds flat lists of the scene: every GameObject, the coroutines of
 * objects whose updates are active, and one component list per type index. It walks the tree depth
 * first from the root and applies an activity test to renderable, updateable and input-handler
 * components. A component that fails its test hides all components of that type in its object's
 * descendants. GetComponents returns the same list objects that Update clears and refills, so
 * callers see fresh contents after each Update.
 */
using System;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
	/// <summary>
	/// Propagates the list of all GameObjects from the root after each frame.
	/// </summary>
	public class Locator
	{
        public List<GameObject> SceneObjects = new List<GameObject>();
        public List<Coroutine> ActiveCoroutines = new List<Coroutine>();

		public Locator(GameObject rootObject)
		{
			m_RootObject = rootObject;
			m_ComponentLists = new List<List<FrameworkComponent>>();
			m_RenderableTypeIndex = FrameworkComponent.GetTypeIndex(typeof(RenderableComponent));
			m_Renderable2dTypeIndex = FrameworkComponent.GetTypeIndex(typeof(Renderable2dComponent));

			m_InclusionTests = new List<Func<FrameworkComponent, bool>>();
			m_ExclusionDepths = new List<int>();

			Type[] types = {typeof(RenderableComponent), typeof(UpdateableComponent), typeof(InputHandlerComponent)};
			Func<FrameworkComponent, bool>[] tests = {RenderableComponent.IsVisible, UpdateableComponent.UpdateableIsActive, InputHandlerComponent.HandlerIsActive};
			for(int i = 0; i < types.Length; i++)
			{
				int typeIndex = FrameworkComponent.GetTypeIndex(types[i]);
				// Both per-type tables are padded so they can be indexed directly by type index.
				// Padding slots hold no test and an exclusion depth of int.MaxValue.
				while(typeIndex > m_InclusionTests.Count - 1)
				{
					m_InclusionTests.Add(null);
				}
				while(typeIndex > m_ExclusionDepths.Count - 1)
				{
					m_ExclusionDepths.Add(int.MaxValue);
				}
				m_InclusionTests[typeIndex] = tests[i];
			}
			m_UpdateableTypeIndex = FrameworkComponent.GetTypeIndex(typeof(UpdateableComponent));
		}

		public List<FrameworkComponent> GetComponents(Type type)
		{
			int index = FrameworkComponent.GetTypeIndex(type);
			// Lists are created on demand, so asking for a type that was never found returns an
			// empty list.
			while(index > m_ComponentLists.Count - 1)
			{
				m_ComponentLists.Add(new List<FrameworkComponent>());
			}

			return m_ComponentLists[index];
		}

		public void Update()
		{
			SceneObjects.Clear();
            ActiveCoroutines.Clear();
			for(int i = 0; i < m_ComponentLists.Count; i++)
			{
				m_ComponentLists[i].Clear();
			}
			for(int i = 0; i < m_ExclusionDepths.Count; i++)
			{
				m_ExclusionDepths[i] = int.MaxValue;
			}
			FindComponents(m_RootObject, 0);
		}

        private void FindComponents(GameObject gameObject, int depth)
        {
            SceneObjects.Add(gameObject);
            var components = gameObject.Components;
            var componentCount = components.Count;
            for (int i = 0; i < componentCount; i++)
            {
                var c = components[i];
				int typeIndex = c.TypeIndex;
				// The table also reaches the cached renderable indices, because renderable
				// components are filed under those lists as well.
				while(m_ComponentLists.Count - 1 < Math.Max(typeIndex, Math.Max(m_RenderableTypeIndex, m_Renderable2dTypeIndex)))
				{
					m_ComponentLists.Add(new List<FrameworkComponent>());
				}
				if (c.IsRenderableType)
				{
					// All renderable subtypes share the RenderableComponent test and its exclusion
					// slot.
					if(depth >= m_ExclusionDepths[m_RenderableTypeIndex])
					{
						continue;
					}
					else if(!m_InclusionTests[m_RenderableTypeIndex](c))
					{
						// Failing at depth 2 sets the slot to 3. This object's other renderables
						// are still tested one by one, but all of its descendants' renderables are
						// skipped.
						m_ExclusionDepths[m_RenderableTypeIndex] = depth + 1;
						continue;
					}
				}
			    else if(typeIndex < m_InclusionTests.Count && m_InclusionTests[typeIndex] != null)
				{
					if(depth >= m_ExclusionDepths[typeIndex])
					{
						continue;
					}
					else if(!m_InclusionTests[typeIndex](c))
					{
						m_ExclusionDepths[typeIndex] = depth + 1;
						continue;
					}
				}
				m_ComponentLists[typeIndex].Add(c);
                if (c.IsRenderableType)
                {
					m_ComponentLists[m_RenderableTypeIndex].Add(c);
                }
                if (c.IsRenderable2dType)
                {
                    m_ComponentLists[m_Renderable2dTypeIndex].Add(c);
                }
            }

			// Coroutines are kept only when no inactive updateable sits on this object or an
			// ancestor. An inactive one at depth 2 sets the slot to 3, and 3 < 3 fails here and
			// for every child.
			if(depth + 1 < m_ExclusionDepths[m_UpdateableTypeIndex])
			{
				ActiveCoroutines.AddRange(gameObject.Coroutines);
			}

            var children = gameObject.Children;
            var childCount = children.Count;
            for (int i = 0; i < childCount; i++)
            {
                FindComponents(children[i], depth + 1);
            }

			for(int i = 0; i < m_ExclusionDepths.Count; i++)
			{
				// Exclusions set by this object are cleared once its subtree is done, so its
				// siblings and later branches are unaffected.
				if(m_ExclusionDepths[i] == depth + 1)
				{
					m_ExclusionDepths[i] = int.MaxValue;
				}
			}
        }

		private List<List<FrameworkComponent>> m_ComponentLists;
		private List<int> m_ExclusionDepths;
        private List<Func<FrameworkComponent, bool>> m_InclusionTests;

		//Cached type indexes for efficiency because the ordering of these indexes is not controllable
		private int m_RenderableTypeIndex;
        private int m_Renderable2dTypeIndex;
        private GameObject m_RootObject;
		private int m_UpdateableTypeIndex;
	}
}
