// Stand-in for the XNA Framework 3.1: a sprite font with one fixed glyph size, so strings can be measured.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A font whose every glyph is 24 by 40 pixels, plus Spacing between characters.
    /// </summary>
    public class SpriteFont
    {
        const float glyphWidth = 24, lineHeight = 40;

        internal SpriteFont(string assetName)
        {
            AssetName = assetName;
        }

        /// <summary>The asset the font was loaded from.</summary>
        internal string AssetName { get; private set; }

        /// <summary>Extra space between characters.</summary>
        public float Spacing { get; set; }

        /// <summary>Size of the text: the longest line's characters across, the lines down.</summary>
        public Vector2 MeasureString(string text)
        {
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(Math.Max(0, longest * (glyphWidth + Spacing)), lines.Length * lineHeight);
        }
    }
}
