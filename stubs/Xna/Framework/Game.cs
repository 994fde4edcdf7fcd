// Stand-in for the XNA Framework 3.1: the game loop (fixed step in real time) and the text screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game: initializes, then updates and draws its components with a fixed step until Exit.
    /// While Run runs, the strings drawn in a frame are written to standard output when they change.
    /// </summary>
    public class Game : IDisposable
    {
        static readonly TimeSpan textInterval = TimeSpan.FromSeconds(0.5);

        GameComponentCollection components = new GameComponentCollection();
        ContentManager content;
        bool initialized, running;
        volatile bool exiting;
        TimeSpan totalGameTime;
        string lastText = "";
        TimeSpan lastTextTime = -textInterval;
        Stopwatch clock = new Stopwatch();

        /// <summary>Creates the game.</summary>
        public Game()
        {
            content = new ContentManager(this);
        }

        /// <summary>The game's components.</summary>
        public GameComponentCollection Components
        {
            get { return components; }
        }

        /// <summary>The game's content manager.</summary>
        public ContentManager Content
        {
            get { return content; }
        }

        /// <summary>The graphics device, made by the game's GraphicsDeviceManager.</summary>
        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsDeviceManager == null ? null : GraphicsDeviceManager.GraphicsDevice; }
        }

        internal GraphicsDeviceManager GraphicsDeviceManager { get; set; }

        /// <summary>The fixed step: 1/60 s.</summary>
        public TimeSpan TargetElapsedTime
        {
            get { return TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60); }
        }

        /// <summary>Initializes the game, then runs steps paced in real time until Exit.</summary>
        public void Run()
        {
            running = true;
            clock.Restart();
            TimeSpan next = TimeSpan.Zero;
            try
            {
                while (!exiting)
                {
                    Tick();
                    next += TargetElapsedTime;
                    TimeSpan now = clock.Elapsed;
                    if (next > now)
                        Thread.Sleep(next - now);
                    else if (now - next > TimeSpan.FromSeconds(0.5))
                        next = now; // too far behind: go on from now rather than catch up
                }
            }
            finally
            {
                running = false;
            }
            UnloadContent();
        }

        /// <summary>Runs one step (update and draw), initializing the game on the first call.</summary>
        public void Tick()
        {
            if (!initialized)
            {
                initialized = true;
                Initialize();
            }
            totalGameTime += TargetElapsedTime;
            GameTime gameTime = new GameTime(totalGameTime, TargetElapsedTime);
            Update(gameTime);
            if (exiting)
                return;
            if (GraphicsDevice != null)
                GraphicsDevice.DrawnText.Clear();
            Draw(gameTime);
            if (running && GraphicsDevice != null)
                ShowText();
        }

        /// <summary>Ends the game: Run returns after the current step.</summary>
        public void Exit()
        {
            exiting = true;
        }

        /// <summary>Initializes the components, then loads content.</summary>
        protected virtual void Initialize()
        {
            components.InitializeOnAdd = true;
            foreach (GameComponent component in components.ToArray())
                component.Initialize();
            LoadContent();
        }

        /// <summary>Loads the game's content.</summary>
        protected virtual void LoadContent()
        {
        }

        /// <summary>Unloads the game's content.</summary>
        protected virtual void UnloadContent()
        {
        }

        /// <summary>Updates the enabled components in UpdateOrder.</summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in components.OrderBy(c => c.UpdateOrder).ToArray())
            {
                if (component.Enabled)
                    component.Update(gameTime);
            }
        }

        /// <summary>Draws the visible components in DrawOrder.</summary>
        protected virtual void Draw(GameTime gameTime)
        {
            IEnumerable<DrawableGameComponent> drawables = components.OfType<DrawableGameComponent>();
            foreach (DrawableGameComponent component in drawables.OrderBy(c => c.DrawOrder).ToArray())
            {
                if (component.Visible)
                    component.Draw(gameTime);
            }
        }

        /// <summary>Writes the frame's strings when they differ from the last written, at most twice a second.</summary>
        void ShowText()
        {
            string text = string.Concat(GraphicsDevice.DrawnText.Select(line => line + Environment.NewLine));
            if (text == lastText || clock.Elapsed - lastTextTime < textInterval)
                return;
            lastText = text;
            lastTextTime = clock.Elapsed;
            Console.Write("----" + Environment.NewLine + text);
            Console.Out.Flush();
        }

        /// <summary>Releases the game.</summary>
        public void Dispose()
        {
        }
    }
}
