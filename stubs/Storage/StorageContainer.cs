// Stand-in for a container on the Xbox 360 storage device: a folder whose files are real files.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The files of one container. After Dispose its members throw ObjectDisposedException.
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;
        bool disposed;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(PathOf(file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(PathOf(file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        public void Dispose()
        {
            disposed = true;
        }

        string PathOf(string file)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(StorageContainer));
            }
            return Path.Combine(folder, file);
        }
    }
}
