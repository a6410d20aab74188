/*
 * Tree node of the scene: each object holds child objects, attached components and coroutines, and
 * reaches its game, content manager and banks by searching itself and then its ancestors. Add and
 * AddComponent wire both directions of the parent and owner links, and the Remove methods undo
 * them. Find matches components by exact type, while the static FindAll helpers walk the subtree
 * depth-first using FrameworkComponent.IsAssignable. Dispose tears down components and the whole
 * subtree and nulls the lists, after which most members throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class GameObject : IDisposable
	{
		public string Name;
		public IList<GameObject> Children;
		public IList<FrameworkComponent> Components;
		/// <summary>
		/// Filled with one coroutine per instance by Coroutine.InstantiateViaReflection in the
		/// constructor.
		/// </summary>
		internal List<Coroutine> Coroutines;

		private GameBase m_Game;
		public GameObject Parent;

		public ContentManager Content
		{
			get
			{
				return this.GetContentManager();
			}
		}

		/// <summary>
		/// Falls back to the parent chain while no game is set here, so only the root usually needs
		/// one.
		/// </summary>
		public virtual GameBase Game
		{
			get
			{
				if (m_Game == null && Parent != null)
				{
					return Parent.Game;
				}
			
				return m_Game;
			}
			set
			{
				m_Game = value;
			}
		}
	
		public SoundBankComponent SoundBank
		{
			get
			{
				return this.Nearest<SoundBankComponent>();
			}
		}
	
		public SpriteBankComponent SpriteBank
		{
			get
			{
				return this.Nearest<SpriteBankComponent>();
			}
		}

		public GameObject()
		{
			this.Name = "";
			this.Parent = null;
			this.Children = new List<GameObject>();
			this.Components = new List<FrameworkComponent>();
			this.Coroutines = new List<Coroutine>();

			Coroutine.InstantiateViaReflection(this);
		}

		public GameObject(string name)
			:
			this()
		{
			this.Name = name;
		}

		/// <summary>
		/// parent must not be null; the object is already in parent's Children when derived
		/// constructors run.
		/// </summary>
		public GameObject(
			string name,
			GameObject parent)
			:
			this()
		{
			this.Name = name;
			parent.Add(this);
		}

		public GameObject(
			GameObject parent)
			:
			this("GameObject", parent)
		{
		}

		/// <summary>
		/// Points the child's Parent here; the child is not taken out of any earlier parent's
		/// Children list.
		/// </summary>
		public void Add(GameObject gameObject)
		{
			this.Children.Add(gameObject);
			gameObject.Parent = this;
		}

		public void Add(FrameworkComponent component)
		{
			this.AddComponent(component);
		}

		public void AddComponent(
			FrameworkComponent component)
		{
			// Detaching from the previous owner first keeps a component on at most one object;
			// re-adding to the same owner moves it to the end.
			component.Remove();
			this.Components.Add(component);
			component.Owner = this;
		}

		/// <summary>
		/// Components are disposed front to back, then each child subtree recursively. Afterwards
		/// Children and Components are null, so Add, Empty and FindAll throw, while Find and
		/// GetTransform return early.
		/// </summary>
		public virtual void Dispose()
		{
			while (this.Components != null && this.Components.Count > 0)
			{
				IDisposable disposableComponent = this.Components[0] as IDisposable;
				if (disposableComponent != null)
				{
					disposableComponent.Dispose();
				}

				this.Components.RemoveAt(0);
			}

			while (this.Children != null && this.Children.Count > 0)
			{
				this.Children[0].Dispose();
				this.Children.RemoveAt(0);
			}

			this.Children = null;
			this.Components = null;
			this.Game = null;
			this.Name = null;
			this.Parent = null;
		}

		/// <summary>
		/// Detaches every child without disposing it.
		/// </summary>
		public void Empty()
		{
			while (this.Children.Count > 0)
			{
				this.Remove(this.Children[0]);
			}
		}

		public void EmptyComponents()
		{
			// Taking the last item means List.Remove deletes from the end with nothing to shift;
			// components are detached, not disposed.
			while (this.Components.Count > 0)
			{
				int index = this.Components.Count - 1;
				this.RemoveComponent(this.Components[index]);
			}
		}

		
		public T Find<T>()
			where T : FrameworkComponent
		{
			if (this.Components == null)
			{
				return null;
			}

			// Asking for RenderableComponent returns the first renderable-listed component; any
			// other T needs the exact runtime type, so subclasses of T are not found.
			bool isRenderableRequest = typeof(T) == typeof(RenderableComponent);
			int componentCount = this.Components.Count;
			for (int i = 0; i < componentCount; i++)
			{
				FrameworkComponent component = this.Components[i];
				if (isRenderableRequest && component.IsRenderableType)
				{
					return (T)component;
				}
	
				if (component.GetType() == typeof(T))
				{
					return (T)component;
				}
			}
			return null;
		}

		public ContentManager GetContentManager()
		{
			// Throws NullReferenceException when no ContentManagerComponent exists on this object
			// or any ancestor.
			return this.Nearest<ContentManagerComponent>().ContentManager;
		}

		public void GetTransform(out Matrix transform)
		{
			transform = GeometryUtilities.IdentityMatrix;

			if (this.Components == null)
			{
				return;
			}

			PreTransformComponent preTransform = null;
			PostTransformComponent postTransform = null;

			// If several of one kind are attached, the last one wins.
			int componentCount = this.Components.Count;
			for (int i = 0; i < componentCount; i++)
			{
				FrameworkComponent component = this.Components[i];

				if (component.GetType() == typeof(PreTransformComponent))
				{
					preTransform = (PreTransformComponent)component;
				}
				else if (component.GetType() == typeof(PostTransformComponent))
				{
					postTransform = (PostTransformComponent)component;
				}
			}

			if (preTransform != null)
			{
				transform = preTransform.World;
			}
			if (postTransform != null)
			{
				// With only a post component the result is identity times post, i.e. post; with
				// both, pre times post.
				Matrix.Multiply(ref transform, ref postTransform.World, out transform);
			}
		}

		public bool IsInScene()
		{
			if (this.Game == null)
			{
				return false;
			}
			GameObject root = this;
			while (root.Parent != null)
			{
				root = root.Parent;
			}
			// Reference comparison: a subtree detached from the scene root returns false even
			// while its Game is set.
			return root == this.Game.RootGameObject;
		}

		/// <summary>
		/// Checks this object, then recurses upward, so the closest match wins and the depth of
		/// recursion equals the depth in the tree.
		/// </summary>
		public T Nearest<T>()
			where T : FrameworkComponent
		{
			FrameworkComponent component = this.Find<T>();
			if (component != null)
			{
				return (T)component;
			}

			if (this.Parent != null)
			{
				return this.Parent.Nearest<T>();
			}

			return null;
		}

		public T NearestObject<T>()
			where T : GameObject
		{
			// Uses is, so subclasses of T match here, unlike Find.
			if (this is T)
			{
				return this as T;
			}

			if (this.Parent != null)
			{
				return this.Parent.NearestObject<T>();
			}

			return null;
		}

		/// <summary>
		/// Parent is cleared even when gameObject was not a child here.
		/// </summary>
		public void Remove(GameObject gameObject)
		{
			this.Children.Remove(gameObject);
			gameObject.Parent = null;
		}

		public void Remove()
		{
			if (this.Parent != null)
			{
				this.Parent.Remove(this);
			}
		}

		public void Remove(FrameworkComponent component)
		{
			this.RemoveComponent(component);
		}

		public void RemoveComponent(
			FrameworkComponent component)
		{
			// Owner is cleared even if the component is not in this list.
			component.Owner = null;
			this.Components.Remove(component);
		}

		public void ShowHierarchyDebugOutput()
		{
			this.ShowHierarchyDebugOutput(0);
		}

		public void ShowHierarchyDebugOutput(int depth)
		{
			for (int i = 0; i < depth; i++)
			{
			}

			for (int i = 0; i < this.Children.Count; i++)
			{
				this.Children[i].ShowHierarchyDebugOutput(depth + 1);
			}
		}

		/// <summary>
		/// Only the first component matching T is tested per object. When the test passes (or is
		/// null) the object is added and its children are still searched; when it fails, that
		/// object's whole subtree is skipped. Objects without a matching component are searched
		/// through, so results can hold both an ancestor and its descendant.
		/// </summary>
		public static void FindAll<T>(
			IList<GameObject> results,
			GameObject gameObject,
			Func<FrameworkComponent, bool> inclusionTest)
			where T : FrameworkComponent
		{
			bool containsComponent = false;
			IList<FrameworkComponent> components = gameObject.Components;
			int componentsCount = components.Count;
			for (int i = 0; i < componentsCount; i++)
			{
				FrameworkComponent component = components[i];
				if (FrameworkComponent.IsAssignable(component, typeof(T)))
				{
					if ((inclusionTest != null && inclusionTest(component)) || inclusionTest == null)
					{
						results.Add(gameObject);
					}
					else
					{
						containsComponent = true;
					}
					break;
				}
			}

			if (!containsComponent)
			{
				int childrenCount = gameObject.Children.Count;
				for (int i = 0; i < childrenCount; i++)
				{
					FindAll<T>(results, gameObject.Children[i], inclusionTest);
				}
			}
		}

		/// <summary>
		/// Collects every matching component in pre-order: this object's components first, then
		/// each child's subtree in order.
		/// </summary>
		public static void FindAll<T>(
			IList<T> results,
			GameObject gameObject)
			where T : FrameworkComponent
		{
			IList<FrameworkComponent> components = gameObject.Components;
			int componentsCount = components.Count;
			for (int i = 0; i < componentsCount; i++)
			{
				FrameworkComponent component = components[i];
				if (FrameworkComponent.IsAssignable(component, typeof(T)))
				{
					results.Add((T)component);
				}
			}

			int childrenCount = gameObject.Children.Count;
			for (int i = 0; i < childrenCount; i++)
			{
				GameObject.FindAll<T>(results, gameObject.Children[i]);
			}
		}
	}
}
