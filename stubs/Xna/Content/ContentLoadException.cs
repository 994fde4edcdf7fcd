// Stand-in for the XNA Framework 3.1: the error of a content load.
using System;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Thrown when content can't be loaded.
    /// </summary>
    public class ContentLoadException : Exception
    {
        /// <summary>Makes the error with a message.</summary>
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }
}
