// Stand-in for the XNA Framework 3.1: gamepad input, the pad's thumbsticks in one state.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The positions of a gamepad's two thumbsticks, each axis from -1 to 1 (up is +Y).</summary>
    public struct GamePadThumbSticks
    {
        internal readonly Vector2 Right;

        public GamePadThumbSticks(Vector2 left, Vector2 right)
        {
            Left = left;
            Right = right;
        }

        public Vector2 Left { get; }
    }
}
