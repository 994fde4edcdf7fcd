/*
 * Shows one slide of a slideshow: an image with a yellow caption beneath it, faded in and out
 * through an InterpolationAnimation. LoadContent loads the texture and places it horizontally
 * centred in the title-safe area at a fixed top of 72. StartTransitionIn and StartTransitionOut
 * start the animation, and Update copies it into opacity, moving the state to Active or Ended when
 * it stops. Draw applies opacity to both image and caption. LoadContent must run before Draw,
 * which uses the image.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace RENNOTIA.SlideShow
{
    class Slide
    {
        protected ShipGame shipGame;
        /// <summary>
        /// Initial value only; LoadContent replaces it.
        /// </summary>
        Vector2 imagePosition = new Vector2(108, 72);
        string caption;
        protected string contentName;
        Texture2D image;
        Vector2 centerPosition;
        Rectangle imageArea;
        SlideState state;
        public SlideState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
        InterpolationAnimation animation = new InterpolationAnimation();
        float opacity = 1.0f;

        public Rectangle ImageArea
        {
            get
            {
                return imageArea;
            }
            set
            {
                imageArea = value;
            }
        }

        public float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
            }
        }

        public Slide(ShipGame shipGame, string contentName, string caption)
        {
            this.shipGame = shipGame;
            this.contentName = contentName;
            this.caption = caption;
        }

        public void LoadContent()
        {
            // normal state setup
            image = shipGame.Content.Load<Texture2D>(contentName);

            // For example, a safe area with Left 64 and Width 1152 and an 800-wide image gives X =
            // 64 + 576 - 400 = 240. The Y found here is overwritten just below.
            centerPosition = new Vector2(shipGame.TitleSafeArea.Left + (shipGame.TitleSafeArea.Width / 2) - (image.Width / 2),
                                         shipGame.TitleSafeArea.Top + (shipGame.TitleSafeArea.Height / 2) - (image.Height / 2));
            imagePosition = centerPosition;

            imagePosition.Y = 72;
            // The caption in Draw is placed from this rectangle; Update rebuilds it each frame
            // once an image is loaded.
            imageArea = new Rectangle((int)imagePosition.X, (int)imagePosition.Y, image.Width, image.Height);
        }

        public void Initialize()
        {
        }

        public void StartTransitionIn()
        {
            state = SlideState.TransitionIn;
            // Fades at speed 0.5 of InterpolationAnimation, about 34 updates; opacity starts at 0
            // so the first frame before Update runs does not flash at full strength.
            animation.Play(new Vector3(0), new Vector3(1), 0.5f);
            opacity = 0.0f;
        }

        public void StartTransitionOut()
        {
            state = SlideState.TransitionOut;
            animation.Play(new Vector3(1), new Vector3(0), 0.5f);
            // Starts at full opacity so the fade-out begins from a fully visible slide.
            opacity = 1.0f;
        }

        public void Update(GameTime gameTime)
        {
            if (image != null)
                imageArea = new Rectangle((int)imagePosition.X, (int)imagePosition.Y, image.Width, image.Height);

            if (state == SlideState.TransitionIn)
            {
                // All three components animate from the same start and end values, so X alone
                // carries the fade.
                opacity = animation.GetNext().X;
                if (!animation.Running)
                {
                    // Once the animation stops, opacity snaps to exactly 1 and the slide becomes
                    // Active.
                    opacity = 1;
                    state = SlideState.Active;
                }
            }
            else if (state == SlideState.TransitionOut)
            {
                opacity = animation.GetNext().X;
                if (!animation.Running)
                {
                    opacity = 0;
                    // Ended is the state an owner can poll to know the slide has fully faded out.
                    state = SlideState.Ended;
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteFont font)
        {
            // Begins and ends its own batch, so this must not be called inside another
            // SpriteBatch.Begin.
            shipGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            Color imageColor = Color.White;
            // The cast truncates; for example, opacity 0.5 gives alpha 127.
            imageColor.A = (byte)(255 * opacity);
            shipGame.SpriteBatch.Draw(image, imagePosition, imageColor);
            
            // The caption is left-aligned with the image, 10 pixels below its bottom edge.
            Vector2 position = new Vector2(ImageArea.X, ImageArea.Bottom + 10);
            Color captionColor = Color.Yellow;
            captionColor.A = (byte)(255 * opacity);
            shipGame.SpriteBatch.DrawString(font, Caption, position, captionColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            shipGame.SpriteBatch.End();
        }
    }
}
