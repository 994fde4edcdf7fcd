/*
 * Declares formation shapes and movement types; Squad.Spawn picks one of each with a random number
 * taken modulo the enum's member count.
 */
namespace RENNOTIA.Squad
{
    public enum FormationType
    {
        Horizontal,
        Vertical,
        Circle,
    }

    public enum MovementType
    {
        Static,
        Horizontal,
        Vertical,
        Clockwise,
        HorizontalWave,
        VerticalWave
    }
}
