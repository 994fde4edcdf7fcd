// Stand-in for the XNA Framework 3.1: gamepad input, the pad's triggers in one state.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>How far a gamepad's two triggers are pulled, from 0 to 1.</summary>
    public struct GamePadTriggers
    {
        public GamePadTriggers(float left, float right)
        {
            Left = left;
            Right = right;
        }

        public float Left { get; }

        public float Right { get; }
    }
}
