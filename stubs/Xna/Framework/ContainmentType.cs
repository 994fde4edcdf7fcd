// Stand-in for the XNA Framework 3.1: result of a containment test.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// How one bounding volume lies relative to another.
    /// </summary>
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }
}
