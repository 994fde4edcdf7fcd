using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>
    /// Makes bright parts of the frame glow. Drawn after everything it should affect (a high
    /// DrawOrder): it takes what has been drawn, keeps the parts brighter than the threshold, blurs
    /// them and adds them back over the scene.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        #region Fields
        /// <summary>
        /// Taps of the blur effect, the centre plus as many on either side.
        /// </summary>
        const int sampleCount = 15;

        SpriteBatch spriteBatch;
        Effect bloomExtractEffect;
        Effect gaussianBlurEffect;
        Effect bloomCombineEffect;

        /// <summary>
        /// The scene as drawn, and two textures the glow goes back and forth between while blurred.
        /// </summary>
        ResolveTexture2D sceneTexture;
        ResolveTexture2D bloomTexture1;
        ResolveTexture2D bloomTexture2;

        BloomSettings settings = BloomSettings.PresetSettings[0];
        public BloomSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }
        #endregion

        public BloomComponent(Game game)
            : base(game)
        {
        }

        #region Loading
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            bloomExtractEffect = Game.Content.Load<Effect>("BloomExtract");
            gaussianBlurEffect = Game.Content.Load<Effect>("GaussianBlur");
            bloomCombineEffect = Game.Content.Load<Effect>("BloomCombine");

            // Resolve targets must match the back buffer's size and format.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            sceneTexture = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
            bloomTexture1 = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
            bloomTexture2 = new ResolveTexture2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat);
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Each pass draws one texture over the back buffer through an effect and resolves the
        /// result, so the last pass leaves the finished frame in the back buffer.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.ResolveBackBuffer(sceneTexture);

            // keep the bright parts
            bloomExtractEffect.Parameters["BloomThreshold"].SetValue(settings.BloomThreshold);
            DrawFullscreen(sceneTexture, bloomExtractEffect);
            GraphicsDevice.ResolveBackBuffer(bloomTexture1);

            // blur across, then down
            SetBlurParameters(1.0f / sceneTexture.Width, 0);
            DrawFullscreen(bloomTexture1, gaussianBlurEffect);
            GraphicsDevice.ResolveBackBuffer(bloomTexture2);

            SetBlurParameters(0, 1.0f / sceneTexture.Height);
            DrawFullscreen(bloomTexture2, gaussianBlurEffect);
            GraphicsDevice.ResolveBackBuffer(bloomTexture1);

            // add the glow back over the scene
            bloomCombineEffect.Parameters["BloomIntensity"].SetValue(settings.BloomIntensity);
            bloomCombineEffect.Parameters["BaseIntensity"].SetValue(settings.BaseIntensity);
            bloomCombineEffect.Parameters["BloomSaturation"].SetValue(settings.BloomSaturation);
            bloomCombineEffect.Parameters["BaseSaturation"].SetValue(settings.BaseSaturation);
            bloomCombineEffect.Parameters["BaseTexture"].SetValue(sceneTexture);
            DrawFullscreen(bloomTexture1, bloomCombineEffect);
        }

        /// <summary>
        /// Draws the texture over the whole back buffer with the effect's first pass replacing the
        /// sprite shader (hence the immediate sort mode) and no blending.
        /// </summary>
        void DrawFullscreen(Texture2D texture, Effect effect)
        {
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            effect.Begin();
            effect.CurrentTechnique.Passes[0].Begin();

            spriteBatch.Draw(texture, new Rectangle(0, 0, texture.Width, texture.Height), Color.White);

            spriteBatch.End();
            effect.CurrentTechnique.Passes[0].End();
            effect.End();
        }

        /// <summary>
        /// Gives the blur effect its taps along one direction: the centre, then pairs one texel
        /// further out each, weighted by a gaussian of deviation BlurAmount and scaled to sum to 1
        /// so the blur neither brightens nor darkens.
        /// </summary>
        void SetBlurParameters(float texelX, float texelY)
        {
            float[] weights = new float[sampleCount];
            Vector2[] offsets = new Vector2[sampleCount];
            float sigma = Math.Max(settings.BlurAmount, 0.01f);
            float total = 0;

            for (int i = 0; i < sampleCount; i++)
            {
                // taps 0, +1, -1, +2, -2, ...
                int distance = (i + 1) / 2;
                int side = (i % 2 == 1) ? 1 : -1;
                weights[i] = (float)Math.Exp(-(distance * distance) / (2 * sigma * sigma));
                offsets[i] = new Vector2(texelX, texelY) * (distance * side);
                total += weights[i];
            }

            for (int i = 0; i < sampleCount; i++)
            {
                weights[i] /= total;
            }

            gaussianBlurEffect.Parameters["SampleWeights"].SetValue(weights);
            gaussianBlurEffect.Parameters["SampleOffsets"].SetValue(offsets);
        }
        #endregion
    }
}
