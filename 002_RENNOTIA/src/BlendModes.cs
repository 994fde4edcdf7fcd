/*
 * Enumerates blend mode choices; with no explicit values, Default is zero and each following name
 * counts up by one.
 */
namespace RENNOTIA
{
    public enum BlendModes
    {
        Default,
        Subtract,
        Min,
        Max,
        ReverseSubtract,
        LinearDodge,
        Darken,
        Lighten,
        Multiply,
        Screen,
        Additive,
        AlphaCutout
    }
}
