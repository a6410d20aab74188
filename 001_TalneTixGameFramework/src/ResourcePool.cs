using System;
using System.Collections.Generic;
using System.Linq;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// Resources come back last in, first out. Nothing limits how large the pool grows, and giving
   /// back the same object twice stores it twice.
   /// </summary>
   public class ResourcePool <T> : IDisposable where T : class
   {
      /// <summary>
      /// This is only the initial stack capacity, not a limit on the pool size.
      /// </summary>
      private const int INITIAL_CAPACITY = 4;
      private Func <T> m_InitializeDelegate;
      private Stack <T> m_Resources;

      /// <summary>
      /// Create a resource pool with a default constructor and an initial capacity of four.
      /// </summary>
      public ResourcePool ()
      {
         m_Resources = new Stack <T> (INITIAL_CAPACITY);
         // The default initializer needs a public parameterless constructor on T.
         m_InitializeDelegate = DefaultInitializer;
      }

      /// <summary>
      /// Create a resource pool with a specified initializer and an initial capacity of four.
      /// </summary>
      /// <param name="initializeDelegate">The method that creates new resources</param>
      public ResourcePool (Func <T> initializeDelegate)
      {
         m_Resources = new Stack <T> (INITIAL_CAPACITY);
         // A null delegate is accepted here and fails only when Take finds the pool empty.
         m_InitializeDelegate = initializeDelegate;
      }

      /// <summary>
      /// Dispose this object.
      /// </summary>
      public void Dispose()
      {
         // Only pooled resources are disposed; any still taken out are not tracked.
         while (m_Resources.Count > 0)
         {
            // Resources that do not implement IDisposable are simply dropped.
            IDisposable disposableResource = m_Resources.Pop() as IDisposable;
            if (disposableResource != null)
               disposableResource.Dispose();
         }
      }

      /// <summary>
      /// Give a resource back to the pool so that it does not need to be disposed or garbage collected.
      /// </summary>
      /// <param name="resource">The resource to give back</param>
      public void GiveBack (T resource)
      {
         // Null is accepted and will later come back from Take.
         m_Resources.Push (resource);
      }

      /// <summary>
      /// Take a resource from the pool.
      /// </summary>
      /// <returns>Returns a new resource or a resource that was previously given back.</returns>
      public T Take()
      {
         if (m_Resources.Count > 0)
         {
            return m_Resources.Pop();
         }
         else
         {
            // A new resource is created only when the pool is empty.
            return m_InitializeDelegate();
         }
      }

      /// <summary>
      /// Uses reflection to try to initialize a resource based on the constructor. Used when no
      /// initializer is passed in the constructor.
      /// </summary>
      /// <returns>Returns a new resource.</returns>
      private T DefaultInitializer ()
      {
         Type type = typeof (T);
         // With no public parameterless constructor this is null, and Invoke throws
         // NullReferenceException.
         System.Reflection.ConstructorInfo constructor = type.GetConstructor (new Type[0]);
         return (T) constructor.Invoke (null);
      }
   }
}
