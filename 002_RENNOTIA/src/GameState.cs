using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace RENNOTIA
{
    /// <summary>
    /// Top-level state; squads update only while Playing.
    /// </summary>
    public enum GameState
    {
        MainMenu,
        Playing,
        Paused
    }
}
