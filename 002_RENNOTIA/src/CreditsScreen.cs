/*
 * Draws a modal credits panel: a translucent black layer over the whole 1280 by 720 screen, then a
 * centered gray box with a light rim that holds a heading, the credits text and a close hint.
 * LoadContent must run before Draw, because Draw uses the fonts and the solid texture it loads.
 * The Game passed in must be a ShipGame, since all content and sprite batch access goes through
 * that cast. Draw recomputes the panel rectangle every frame, so any value assigned through
 * DestRectangle is overwritten.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RENNOTIA
{
    public class CreditsScreen
    {
        SpriteFont font;
        SpriteFont creditsFont;

        Vector2 padding = new Vector2(50, 50);
        Vector2 border = new Vector2(5, 5);
        Texture2D solid;
        Rectangle destRectangle;
        Game game;
        public Rectangle DestRectangle
        {
            get { return destRectangle; }
            set { destRectangle = value; }
        }
        private string credits = "\r\n" +
            "PROGRAMMER: \r\n    Dana Whitfield\r\n\r\n" +
            "\r\nARTIST:\r\n    Robin Castell\r\n\r\n" +
            "\r\nMUSIC & SOUND:\r\n    Robin Castell & Dana Whitfield";
        public ShipGame ShipGame
        {
            get { return (ShipGame)game; }
        }

        public CreditsScreen(Game game)
        {
            this.game = game;
        }
        public void LoadContent()
        {
            font = ShipGame.Content.Load<SpriteFont>("Fonts//PinkGlowSelected");
            font.Spacing = -10;
            creditsFont = ShipGame.Content.Load<SpriteFont>("Fonts//BlueGlow");
            creditsFont.Spacing = -10;
            solid = ShipGame.Content.Load<Texture2D>("solid");
        }
        /// <summary>
        /// Draws a Gainsboro rectangle from the panel's corner, larger by twice the border in each
        /// dimension, at depth 0.2. The gray panel at depth 0.1 covers it except for a 5 pixel rim
        /// on every side.
        /// </summary>
        protected void DrawBorder()
        {
            Color c = Color.Gainsboro;

            Rectangle rect = destRectangle;
            
                rect.Width += (int)border.X * 2;
            rect.Height += (int)border.Y * 2;
            ShipGame.SpriteBatch.Draw(solid, rect, null, c, 0, Vector2.Zero, SpriteEffects.None, 0.2f);
        }
        public void Draw(GameTime gameTime)
        {
            // Alpha blending, so the 160 alpha black quad darkens the scene behind the panels.
            ShipGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);
            // Depth 1 sorts this quad behind the border and the panel under BackToFront.
            ShipGame.SpriteBatch.Draw(solid, new Rectangle(0, 0, 1280, 720), null, new Color((byte)0, (byte)0, (byte)0, (byte)160), 0, Vector2.Zero, SpriteEffects.None, 1f);

            Vector2 size = new Vector2(800, 500);
            // With an 800 by 500 content area, a 5 pixel border and 50 pixels of padding, X is
            // (1280 - 910) / 2 = 185 and Y is (720 - 610) / 2 = 55. Width and height come out as
            // 900 by 600, not counting the border.
            destRectangle.X = (int)(1280 - (size.X + border.X * 2 + padding.X * 2)) / 2;
            destRectangle.Y = (int)(720 - (size.Y + border.Y * 2 + padding.Y * 2)) / 2;
            destRectangle.Width = (int)(size.X + padding.X * 2);
            destRectangle.Height = (int)(size.Y + padding.Y * 2);

            DrawBorder();
            Color c = Color.Gray;

            Rectangle rect = destRectangle;

            rect.X += (int)border.X;
            rect.Y += (int)border.Y;
            ShipGame.SpriteBatch.Draw(solid, rect, null, c, 0, Vector2.Zero, SpriteEffects.None, 0.1f);
            Vector2 pos = new Vector2(destRectangle.X + padding.X, destRectangle.Y + padding.Y);
            ShipGame.SpriteBatch.DrawString(font, "CREDITS", new Vector2(pos.X + 325, pos.Y), Color.White);
            pos.Y += 50;

            ShipGame.SpriteBatch.DrawString(creditsFont, credits, pos, Color.White);

            ShipGame.SpriteBatch.DrawString(font, "PRESS \"B\" TO CLOSE", new Vector2(pos.X + 250, pos.Y + 450), Color.White);
            ShipGame.SpriteBatch.End();
        }
    }
}
