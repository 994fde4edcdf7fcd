// Stand-in for the XNA Framework 3.1: the storage device, a folder under the user's home.
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>The storage device the Guide's selector gives: its containers are folders under Root.</summary>
    public sealed class StorageDevice
    {
        internal StorageDevice()
        {
        }

        /// <summary>The folder holding the containers: ~/SavedGames/(program name) unless a test sets another.</summary>
        public static string Root { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SavedGames",
            Assembly.GetEntryAssembly()?.GetName().Name ?? "Game");

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Path.Combine(Root, titleName));
        }
    }
}
