// Stand-in for the XNA Framework 3.1: a storage container, a real folder made when missing.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>An open storage container: the folder at Path, until disposed.</summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string path;
        private bool disposed;

        internal StorageContainer(string path)
        {
            Directory.CreateDirectory(path);
            this.path = path;
        }

        public string Path
        {
            get
            {
                ObjectDisposedException.ThrowIf(disposed, this);
                return path;
            }
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
