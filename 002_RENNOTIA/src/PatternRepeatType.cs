/*
 * Lists the ways a pattern can repeat: tiled, mirrored or clamped.
 */
namespace RENNOTIA
{
    public enum PatternRepeatType
    {
        Tile,
        Mirror,
        Clamp
    }
}
