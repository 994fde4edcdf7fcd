// Stand-in for the XNA Framework 3.1: the Guide's message boxes, their icon.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The icon of a Guide message box.</summary>
    public enum MessageBoxIcon
    {
        None,
        Error
    }
}
