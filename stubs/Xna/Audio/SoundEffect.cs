// Stand-in for the XNA Framework 3.1: silent sound effects and instances that keep their settings and state.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A silent sound effect.
    /// </summary>
    public class SoundEffect
    {
        internal SoundEffect()
        {
        }

        /// <summary>Makes an instance to play, stopped.</summary>
        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance();
        }

        /// <summary>Plays the sound once (silently).</summary>
        public bool Play()
        {
            return true;
        }

        /// <summary>Plays the sound once at a volume, pitch and pan (silently).</summary>
        public bool Play(float volume, float pitch, float pan)
        {
            return true;
        }
    }

    /// <summary>
    /// A playing copy of a sound effect: keeps volume, pitch, looping and the state Play, Pause, Resume and Stop set.
    /// </summary>
    public class SoundEffectInstance
    {
        internal SoundEffectInstance()
        {
            Volume = 1;
            State = SoundState.Stopped;
        }

        /// <summary>Volume, 0 to 1.</summary>
        public float Volume { get; set; }

        /// <summary>Pitch, -1 to 1.</summary>
        public float Pitch { get; set; }

        /// <summary>Whether the sound repeats.</summary>
        public bool IsLooped { get; set; }

        /// <summary>Playing, paused or stopped.</summary>
        public SoundState State { get; private set; }

        /// <summary>Starts playing.</summary>
        public void Play()
        {
            State = SoundState.Playing;
        }

        /// <summary>Pauses.</summary>
        public void Pause()
        {
            if (State == SoundState.Playing)
                State = SoundState.Paused;
        }

        /// <summary>Goes on after a pause.</summary>
        public void Resume()
        {
            if (State == SoundState.Paused)
                State = SoundState.Playing;
        }

        /// <summary>Stops.</summary>
        public void Stop()
        {
            State = SoundState.Stopped;
        }
    }

    /// <summary>
    /// Whether a sound instance is playing.
    /// </summary>
    public enum SoundState
    {
        Playing,
        Paused,
        Stopped,
    }
}
