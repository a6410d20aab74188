/*
 * Base for components attached to a GameObject, giving each a lazily cached index for its runtime
 * type and cached answers to whether it counts as renderable or 2D renderable. Type indices come
 * from one static list shared by all components and are handed out in first-request order, so
 * within a process a type keeps its index, but another run may number types differently.
 * Renderability is decided by IsAssignable's fixed list of concrete types rather than by
 * inheritance.
 */
using System;
using System.Collections.Generic;

namespace TalneTix.GameFramework
{
	public abstract class FrameworkComponent
	{
		public GameObject Owner;
	
		/// <summary>
		/// Searched linearly by IndexOf and only ever grows.
		/// </summary>
		private static List<Type> m_TypeIndices = new List<Type>();
		private bool m_IsRenderable;
		private bool m_IsRenderableSet;
		private bool m_IsRenderable2d;
		private bool m_IsRenderable2dSet;
		/// <summary>
		/// -1 means not yet computed; GetTypeIndex never returns -1.
		/// </summary>
		private int m_CachedTypeIndex = -1;

		public bool IsRenderableType
		{
			get
			{
				if (!m_IsRenderableSet)
				{
					m_IsRenderable = IsAssignable(this, typeof(RenderableComponent));
					m_IsRenderableSet = true;
				}

				return m_IsRenderable;
			}
		}

		public bool IsRenderable2dType
		{
			get
			{
				if (!m_IsRenderable2dSet)
				{
					m_IsRenderable2d = IsAssignable(this, typeof(Renderable2dComponent));
					m_IsRenderable2dSet = true;
				}

				return m_IsRenderable2d;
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
		/// E.g. the first type ever asked for gets 0 and the next new type 1; asking again for the
		/// first type returns 0.
		/// </summary>
		public static int GetTypeIndex(Type type)
		{
			int index = m_TypeIndices.IndexOf(type);
			if (index == -1)
			{
				m_TypeIndices.Add(type);
				index = m_TypeIndices.Count - 1;
			}
			return index;
		}

		public static bool IsAssignable(FrameworkComponent component, Type type)
		{
			Type componentType = component.GetType();
			if (componentType == type)
			{
				return true;
			}
			
			// Only exact types count: a subclass of SpriteComponent that is not listed here is not
			// treated as 2D renderable.
			if (type == typeof(Renderable2dComponent))
			{
				if (componentType == typeof(SpriteComponent) ||
					componentType == typeof(TextComponent))
				{
					return true;
				}
	
				return false;
			}
			if (type == typeof(RenderableComponent))
			{
				if (componentType == typeof(InstancedModelComponent) ||
					componentType == typeof(ModelComponent) || 
					componentType == typeof(SpriteComponent) || 
					componentType == typeof(TextComponent) || 
					componentType == typeof(AvatarComponent) ||
					componentType == typeof(SkyCubeComponent) ||
					componentType == typeof(AmbientLightComponent) ||
					componentType == typeof(DirectionalLightComponent) ||
					componentType == typeof(PointLightComponent) ||
					componentType == typeof(LitSpriteComponent) ||
					componentType == typeof(DirectionalSpriteLightComponent) ||
					componentType == typeof(PointSpriteLightComponent))
				{
					return true;
				}

				return false;
			}

			// Any other target type matches only when it is the component's exact type.
			return false;
		}

		/// <summary>
		/// Goes through the owner's RemoveComponent, which also clears Owner; a component without
		/// an owner is left as is.
		/// </summary>
		public void Remove()
		{
			if (this.Owner != null)
			{
				this.Owner.Remove(this);
			}
		}

	}
}
