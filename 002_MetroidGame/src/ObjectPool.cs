using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TalneTix.GameFramework;

namespace MetroidGame
{
    /// <summary>
    /// Keeps one stack of reusable objects per concrete runtime type.
    /// </summary>
    public static class ObjectPool
    {
        public static GameObject ResourceRoot;

        /// <summary>
        /// Empties all pools, thus releasing memory.
        /// </summary>
        public static void Clear()
        {
            m_Pools.Clear();
        }

        /// <summary>
        /// Returns a GameObject of a particular type, but as IPooledObject. Useful for non-generic pooling calls.
        /// </summary>
        public static IPooledObject Take(Type objectType)
        {
            // The pool is keyed by the exact type passed in, so subclasses get separate pools.
            Stack<IPooledObject> pool = GetOrCreatePool(objectType);

            IPooledObject newObject;

            if (pool.Count > 0)
            {
                newObject = pool.Pop();
            }
            else
            {
                // objectType needs a public parameterless constructor; without one, info is null
                // and Invoke throws.
                ConstructorInfo info = objectType.GetConstructor(Type.EmptyTypes);
                newObject = (IPooledObject)info.Invoke(null);
            }

            // Initialize runs on every Take, for reused and new objects alike, so reused objects
            // must reset their own state there.
            newObject.Initialize(ResourceRoot);
            return newObject;
        }

        /// <summary>
        /// Returns a GameObject of type T. T must implement IPooledObject
        /// </summary>
        public static T Take<T>() where T : IPooledObject, new()
        {
            Stack<IPooledObject> pool = GetOrCreatePool<T>();

            T newObject;
            if (pool.Count > 0)
                newObject = (T)pool.Pop();
            else
                newObject = new T();

            newObject.Initialize(ResourceRoot);
            return newObject;
        }

        /// <summary>
        /// Returns a used object back to the object pool. The
        /// object is detatched from the scene tree, if it
        /// is a GameObject.
        /// </summary>
        public static void GiveBack(IPooledObject pooledObject)
        {
            Stack<IPooledObject> pool;
            // The runtime type picks the pool, so an object always comes back to the pool Take
            // used for it.
            Type type = pooledObject.GetType();
            pool = GetOrCreatePool(type);

            var gameObject = pooledObject as GameObject;
            if ( gameObject != null )
            {
                // Detach from the scene first so a pooled object is never still updated or drawn.
                gameObject.Remove();
            }

            // Nothing checks for duplicates; giving the same object back twice lets two Take calls
            // return it.
            pool.Push(pooledObject);
        }

        /// <summary>
        /// Empties all pools of objects, destroying all
        /// pooled objects and their contents.
        /// </summary>
        public static void Empty()
        {
            m_Pools.Clear();
        }

        /// <summary>
        /// Gets the pool associated with T, or creates it if it
        /// doesn't exist.
        /// </summary>
        private static Stack<IPooledObject> GetOrCreatePool<T>() where T : IPooledObject
        {
            return GetOrCreatePool(typeof(T));
        }

        /// <summary>
        /// Gets the pool associated with type, or creates it if it
        /// doesn't exist.
        /// </summary>
        private static Stack<IPooledObject> GetOrCreatePool(Type type)
        {
            Stack<IPooledObject> pool;
            if ( m_Pools.ContainsKey(type) ) pool = m_Pools[type];
            else
            {
                pool = new Stack<IPooledObject>();
                m_Pools.Add(type, pool);
            }

            return pool;
        }

        /// <summary>
        /// Dictionary of Type keys to pools of objects
        /// of that type.
        /// </summary>
        private static Dictionary<Type, Stack<IPooledObject>> m_Pools
            = new Dictionary<Type, Stack<IPooledObject>>();

        public static void ShowDebugInformation()
        {
        }
    }
}
