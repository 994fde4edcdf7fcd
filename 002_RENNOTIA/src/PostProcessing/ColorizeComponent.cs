using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA.PostProcessing
{
    /// <summary>
    /// Tints the whole screen with one color, drawn after a scene; the menus use it to fade from
    /// and to black. An amount of 1 covers the scene in Color, 0 leaves it untouched.
    /// </summary>
    public class ColorizeComponent
    {
        SpriteBatch spriteBatch;
        Texture2D solid;
        Color color = Color.Black;
        float colorizeAmount;
        bool enabled = true;

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Opacity of the tint, 0 to 1; values outside are clamped when drawn, since the fades
        /// can step slightly past their ends.
        /// </summary>
        public float ColorizeAmount
        {
            get
            {
                return colorizeAmount;
            }
            set
            {
                colorizeAmount = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public ColorizeComponent()
        {
        }

        /// <summary>
        /// Must run before Draw: the tint is the "solid" texture stretched over the viewport.
        /// </summary>
        public void LoadContent(GraphicsDevice graphicsDevice, ContentManager content)
        {
            spriteBatch = new SpriteBatch(graphicsDevice);
            solid = content.Load<Texture2D>("solid");
        }

        public void Draw(GraphicsDevice graphicsDevice, GameTime gameTime)
        {
            if (!enabled)
            {
                return;
            }

            Color tint = color;
            // 0..1 maps to alpha 0..255, e.g. 0.5 gives 127.
            tint.A = (byte)(255 * MathHelper.Clamp(colorizeAmount, 0.0f, 1.0f));

            Viewport viewport = graphicsDevice.Viewport;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            spriteBatch.Draw(solid, new Rectangle(0, 0, viewport.Width, viewport.Height), tint);
            spriteBatch.End();
        }
    }
}
