using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA.SlideShow
{
    /// <summary>
    /// Plays its slides one after another: each fades in, holds for a few seconds and fades out
    /// before the next fades in. Complete is set once the last slide has ended.
    /// </summary>
    class Slideshow
    {
        /// <summary>
        /// How long a slide stays fully shown, in milliseconds.
        /// </summary>
        const float holdLength = 5000.0f;

        ShipGame shipGame;
        SpriteFont font;
        GameTimer holdTimer = new GameTimer();
        int currentSlide;

        List<Slide> slides = new List<Slide>();
        public List<Slide> Slides
        {
            get
            {
                return slides;
            }
        }

        bool playing;
        public bool Playing
        {
            get
            {
                return playing;
            }
        }

        bool complete;
        public bool Complete
        {
            get
            {
                return complete;
            }
        }

        public Slideshow(ShipGame shipGame)
        {
            this.shipGame = shipGame;
        }

        public void Initialize()
        {
            for (int i = 0; i < slides.Count; i++)
            {
                slides[i].Initialize();
            }
        }

        public void LoadContent()
        {
            for (int i = 0; i < slides.Count; i++)
            {
                slides[i].LoadContent();
            }
            font = shipGame.Content.Load<SpriteFont>("SpriteFont2");
        }

        /// <summary>
        /// Plays from the first slide.
        /// </summary>
        public void Start()
        {
            Reset();
            playing = true;
            slides[0].StartTransitionIn();
        }

        /// <summary>
        /// Stops the show; it is neither playing nor complete until the next Start.
        /// </summary>
        public void Reset()
        {
            playing = false;
            complete = false;
            currentSlide = 0;
            holdTimer.Stop();
        }

        public void Update(GameTime gameTime)
        {
            if (!playing)
            {
                return;
            }

            Slide slide = slides[currentSlide];
            SlideState previousState = slide.State;
            slide.Update(gameTime);

            if (slide.State == SlideState.Active)
            {
                // The hold starts on the frame the slide has fully faded in.
                if (previousState != SlideState.Active)
                {
                    holdTimer.Start(holdLength);
                }
                else
                {
                    holdTimer.Update(gameTime);
                    if (!holdTimer.Running)
                    {
                        slide.StartTransitionOut();
                    }
                }
            }
            else if (slide.State == SlideState.Ended)
            {
                currentSlide++;
                if (currentSlide < slides.Count)
                {
                    slides[currentSlide].StartTransitionIn();
                }
                else
                {
                    // Complete and no longer playing at once: the owner checks Complete right
                    // after Update while Playing, so it sees the end exactly once.
                    complete = true;
                    playing = false;
                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (playing && currentSlide < slides.Count)
            {
                slides[currentSlide].Draw(gameTime, font);
            }
        }
    }
}
