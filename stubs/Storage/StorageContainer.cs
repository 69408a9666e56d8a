// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage.StorageContainer: a folder whose files are
// real files.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(StorageDevice device, string folder)
        {
            StorageDevice = device;
            this.folder = folder;
        }

        public StorageDevice StorageDevice { get; private set; }

        public bool IsDisposed { get; private set; }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(PathOf(file), mode, access);
        }

        /// <summary>
        /// Only sets the flag; XNA's also raises its Disposing event.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        private string PathOf(string file)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("StorageContainer");
            return Path.Combine(folder, file);
        }
    }
}
