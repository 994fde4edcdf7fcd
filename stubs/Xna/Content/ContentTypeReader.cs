// Stand-in for the XNA Framework 3.1: base of the readers that turn content data into objects.
namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// A reader of one type of content object.
    /// </summary>
    public abstract class ContentTypeReader
    {
        /// <summary>
        /// Reads an object from the input; existingInstance may be null.
        /// </summary>
        public abstract object Read(ContentReader input, object existingInstance);
    }

    /// <summary>
    /// A reader of objects of type T.
    /// </summary>
    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        /// <summary>
        /// Reads an object from the input through the typed Read.
        /// </summary>
        public override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, (T)existingInstance);
        }

        protected abstract T Read(ContentReader input, T existingInstance);
    }
}
