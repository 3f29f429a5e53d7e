// Stand-in for the Xbox 360 storage device: a folder on this machine's disk. WELNEVIK_STORAGE names
// it; by default it is WELNEVIK under the user's local application data.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The one storage device, a folder whose sub-folders are the containers.
    /// </summary>
    public sealed class StorageDevice
    {
        readonly string path;

        StorageDevice(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Picks the folder, making it where needed. Where it cannot be made, no device (null) is
        /// chosen. The callback gets the completed result.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string path = Environment.GetEnvironmentVariable("WELNEVIK_STORAGE");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WELNEVIK");
            }

            StorageDevice device;
            try
            {
                Directory.CreateDirectory(path);
                device = new StorageDevice(path);
            }
            catch (Exception)
            {
                device = null;
            }
            return Complete(device, callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public bool IsConnected
        {
            get { return Directory.Exists(path); }
        }

        /// <summary>
        /// Opens the container, a sub-folder named after it, making it where needed.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(path, displayName);
            Directory.CreateDirectory(folder);
            return Complete(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        /// <summary>
        /// A result that is complete, its wait handle set, once the callback has run.
        /// </summary>
        static IAsyncResult Complete<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> source = new TaskCompletionSource<T>(state);
            source.SetResult(value);
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }
    }
}
