// Stand-in for the XNA Framework 3.1: sprite drawing; only the strings drawn are kept, for the text screen.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Draws sprites and text (nothing is drawn): each string drawn is noted on the device with its font's asset name.
    /// </summary>
    public class SpriteBatch
    {
        readonly GraphicsDevice graphicsDevice;

        /// <summary>Makes a sprite batch for the device.</summary>
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
        }

        /// <summary>Starts a batch.</summary>
        public void Begin()
        {
        }

        /// <summary>Starts a batch with a blend mode.</summary>
        public void Begin(SpriteBlendMode blendMode)
        {
        }

        /// <summary>Starts a batch with blend mode, sort order and state saving.</summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        /// <summary>Ends the batch.</summary>
        public void End()
        {
        }

        /// <summary>Draws a texture at a position.</summary>
        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
        }

        /// <summary>Draws a texture into a rectangle.</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }

        /// <summary>Draws part of a texture into a rectangle, rotated, at a depth.</summary>
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
        }

        /// <summary>Draws a string.</summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            graphicsDevice.DrawnText.Add("[" + spriteFont.AssetName + "] " + text);
        }

        /// <summary>Draws a string rotated and scaled.</summary>
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            DrawString(spriteFont, text, position, color);
        }
    }
}
