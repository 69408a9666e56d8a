// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage.StorageDevice: the device is a folder on this
// machine, by default under the user's local application data; the environment variable
// XNA_STORAGE_ROOT points it elsewhere.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string root;

        private StorageDevice(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// The folder that holds this device's containers.
        /// </summary>
        internal static string DefaultRoot
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
                if (!string.IsNullOrEmpty(setting))
                    return setting;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XnaStorage");
            }
        }

        /// <summary>
        /// True while the folder exists or can be made.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(root);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The free space of the disk that holds the folder.
        /// </summary>
        public long FreeSpace
        {
            get { return new DriveInfo(Path.GetFullPath(root)).AvailableFreeSpace; }
        }

        /// <summary>
        /// Shows no selector: completes at once with the device over the storage folder.
        /// </summary>
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedResult.Begin(new StorageDevice(DefaultRoot), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return CompletedResult.End<StorageDevice>(result);
        }

        /// <summary>
        /// Opens the subfolder named displayName, made when missing; the container is null when it
        /// cannot be made.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            StorageContainer container = null;
            try
            {
                container = new StorageContainer(this, Directory.CreateDirectory(Path.Combine(root, displayName)).FullName);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
            return CompletedResult.Begin(container, callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return CompletedResult.End<StorageContainer>(result);
        }
    }
}
