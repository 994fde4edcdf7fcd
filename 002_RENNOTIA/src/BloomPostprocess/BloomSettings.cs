namespace BloomPostprocess
{
    /// <summary>
    /// The values that shape the bloom: which parts glow, how far the glow spreads and how it is
    /// mixed back over the scene.
    /// </summary>
    public class BloomSettings
    {
        string name;
        float bloomThreshold;
        float blurAmount;
        float bloomIntensity;
        float baseIntensity;
        float bloomSaturation;
        float baseSaturation;

        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Brightness, 0 to 1, below which a pixel does not glow; 0 makes everything glow.
        /// </summary>
        public float BloomThreshold
        {
            get
            {
                return bloomThreshold;
            }
        }

        /// <summary>
        /// Standard deviation of the gaussian blur, in pixels; larger spreads the glow further.
        /// </summary>
        public float BlurAmount
        {
            get
            {
                return blurAmount;
            }
        }

        public float BloomIntensity
        {
            get
            {
                return bloomIntensity;
            }
        }

        public float BaseIntensity
        {
            get
            {
                return baseIntensity;
            }
        }

        /// <summary>
        /// 0 turns the glow grey, 1 keeps its colors, above 1 strengthens them.
        /// </summary>
        public float BloomSaturation
        {
            get
            {
                return bloomSaturation;
            }
        }

        public float BaseSaturation
        {
            get
            {
                return baseSaturation;
            }
        }

        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            this.name = name;
            this.bloomThreshold = bloomThreshold;
            this.blurAmount = blurAmount;
            this.bloomIntensity = bloomIntensity;
            this.baseIntensity = baseIntensity;
            this.bloomSaturation = bloomSaturation;
            this.baseSaturation = baseSaturation;
        }

        /// <summary>
        /// The looks the game picks from: 3 is the strong chaos-shift glow, 5 the subtle one used
        /// the rest of the time.
        /// </summary>
        public static readonly BloomSettings[] PresetSettings =
        {
            //                Name       Threshold  Blur  Bloom  Base  BloomSat  BaseSat
            new BloomSettings("Soft",       0.30f,  2.5f, 1.0f,  1.0f, 1.0f,     1.0f),
            new BloomSettings("Bright",     0.20f,  4.0f, 1.4f,  1.0f, 1.1f,     1.0f),
            new BloomSettings("Washed",     0.45f,  6.0f, 1.8f,  0.9f, 0.2f,     0.8f),
            new BloomSettings("ChaosShift", 0.10f,  5.0f, 2.4f,  0.8f, 2.2f,     0.3f),
            new BloomSettings("Haze",       0.05f,  3.0f, 1.1f,  0.4f, 1.0f,     1.0f),
            new BloomSettings("Subtle",     0.55f,  2.0f, 0.8f,  1.0f, 1.0f,     1.0f),
        };
    }
}
