// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage, which MonoGame does not have. The
// device selector completes at once, and a container is a real folder on local disk under the
// user's application data folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return new CompletedAsyncResult(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedAsyncResult)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), displayName);
            Directory.CreateDirectory(folder);
            return new CompletedAsyncResult(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedAsyncResult)result).Result;
        }
    }

    public class StorageContainer
    {
        /// <summary>The folder on disk that holds this container's files.</summary>
        public readonly string Folder;

        internal StorageContainer(string folder)
        {
            Folder = folder;
        }
    }
}
