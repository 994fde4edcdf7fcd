/*
 * Names the play phases: scoreboard, playing, summary and game over.
 */
namespace RENNOTIA
{
    public enum PlayState
    {
        ScoreBoard,
        Playing,
        Summary,
        GameOver
    }
}
