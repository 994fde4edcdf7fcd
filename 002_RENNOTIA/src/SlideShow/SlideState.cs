/*
 * Names the slide states: transitioning in, transitioning out, active and ended.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA.SlideShow
{
    public enum SlideState
    {
        TransitionIn,
        TransitionOut,
        Active,
        Ended
    }
}
