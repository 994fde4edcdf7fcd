/*
 * Shows a list of menu items, moves a highlight over them with a gamepad, and fires the chosen
 * item's Click. Update acts only while Active: it compares the pad state with the one saved last
 * frame so that each press or stick push moves the selection once, wrapping at both ends, and it
 * routes left/right either to moving the selection (horizontal layout) or to stepping a value
 * picker. Draw places the items at DestRectangle, or in window mode sizes them with GetItemsSize
 * and centres a bordered panel on a 1280x720 screen, layering parts by sprite depth. DrawItems
 * draws the highlight cursor and the selected font on the selected item and leaves hidden items
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RENNOTIA.Menu
{
    public class Menu : DrawableGameComponent
    {
        #region Field Region

        /// <summary>
        /// When true, Draw dims the screen and frames the items in a centred panel, overwriting
        /// destRectangle each frame; when false the items start at destRectangle's corner.
        /// </summary>
        bool window;
        bool active;

        SpriteFont font;
        SpriteFont selectedFont;
        Texture2D cursor;
        Texture2D solid;

        List<MenuItem> items = new List<MenuItem>();
        /// <summary>
        /// Only Y is used as the gap between rows; horizontal layout uses a fixed 40 pixels between
        /// items.
        /// </summary>
        Vector2 itemSpacing = new Vector2(10, 10);

        /// <summary>
        /// Index into items, also counting hidden ones; navigation can land on a hidden item since
        /// no check skips them.
        /// </summary>
        int selectedIndex = 0;
        /// <summary>
        /// Passed to SpriteBatch.Draw as radians, so the cursor turns about one radian per second.
        /// </summary>
        float cursorRotation = 0f;

        SoundEffect cursorMoved;
        SoundEffect itemSelected;

        bool horizontalLayout = false;

        /// <summary>
        /// Last frame's pad state, for edge detection: an action fires only on the frame a button
        /// goes from released to pressed.
        /// </summary>
        GamePadState previousPadState;
        /// <summary>
        /// Scale applied to item text and to every measured text size, so layout and drawing stay
        /// in step.
        /// </summary>
        float fontSize = 1f;
        #endregion

        #region Property Region

        public float FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        /// <summary>
        /// The setter replaces the whole list; Update resets an out-of-range selection on the next
        /// frame.
        /// </summary>
        public List<MenuItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        Rectangle destRectangle;
        public Rectangle DestRectangle
        {
            get { return destRectangle; }
            set { destRectangle = value; }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value; }
        }

        public bool Window
        {
            get { return window; }
            set { window = value; }
        }

        public bool HorizontalLayout
        {
            get { return horizontalLayout; }
            set { horizontalLayout = value; }
        }

        /// <summary>
        /// Padding is space between panel edge and items; border is the frame thickness on each
        /// side, drawn under the panel.
        /// </summary>
        Vector2 padding = new Vector2(50, 50);
        Vector2 border = new Vector2(5, 5);

        /// <summary>
        /// Game must be a ShipGame, or this cast throws.
        /// </summary>
        public ShipGame ShipGame
        {
            get { return (ShipGame)Game; }
        }
        #endregion

        #region Construction Region

        public Menu(Game game)
            : base(game)
        { }
        #endregion

        #region Load Content

        protected override void LoadContent()
        {
            font = ShipGame.Content.Load<SpriteFont>("Fonts//PinkGlow");
            // Content.Load returns the cached font, so the tighter spacing also applies anywhere
            // else that loads it.
            font.Spacing = -10;
            selectedFont = ShipGame.Content.Load<SpriteFont>("Fonts//PinkGlowSelected");
            selectedFont.Spacing = -10;

            cursor = ShipGame.Content.Load<Texture2D>("MainMenu//ChaosIcon");

            solid = ShipGame.Content.Load<Texture2D>("solid");

            cursorMoved = ShipGame.Content.Load<SoundEffect>("SFX//Temporary//cursorMove");
            itemSelected = ShipGame.Content.Load<SoundEffect>("SFX//Temporary//menuSelect");

            base.LoadContent();
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime)
        {
            // Inactive menus neither read input nor update previousPadState, so a button held
            // while becoming active counts as a fresh press.
            if (!active)
                return;
            // Covers the item list shrinking or being replaced since the last update, including by
            // a Click handler, while the index pointed past its end; checked before any input uses
            // the index.
            if (selectedIndex >= items.Count)
                selectedIndex = 0;

            // Input is read only from the controller the game marks active.
            GamePadState padState = GamePad.GetState(ShipGame.ActiveControllerIndex);

            // The modulo keeps the angle bounded as time accumulates.
            cursorRotation = (cursorRotation + (float)gameTime.ElapsedGameTime.TotalSeconds) % 360f;

            // Stick deflection counts as a press only when it crosses 0.25 this frame; previous
            // 0.2 and now 0.3 fires once, while holding at 0.9 does not repeat.
            const float lsCutoff = .25f;
            #region Up/Down Input
            // Navigation and selection divide by and index into items, so they rely on the list
            // holding at least one item.
            if ((padState.DPad.Right == ButtonState.Pressed &&
                previousPadState.DPad.Right == ButtonState.Released) ||
                (padState.ThumbSticks.Left.X > lsCutoff &&
                previousPadState.ThumbSticks.Left.X <= lsCutoff))
            {
                if (horizontalLayout)
                {
                    // Wraps forward: with 4 items, index 3 goes to 0.
                    selectedIndex = (selectedIndex + 1) % items.Count;
                    cursorMoved.Play();
                }
                else if (items[selectedIndex] is MenuItemValuePicker)
                {
                    (items[selectedIndex] as MenuItemValuePicker).NextValue();
                    cursorMoved.Play();
                }
                
            }

            if ((padState.DPad.Left == ButtonState.Pressed &&
                previousPadState.DPad.Left == ButtonState.Released) ||
                (padState.ThumbSticks.Left.X < -lsCutoff &&
                previousPadState.ThumbSticks.Left.X >= -lsCutoff))
            {
                if (horizontalLayout)
                {
                    // Adding items.Count before the modulo keeps the result non-negative: with 4
                    // items, index 0 gives (4 + -1) % 4 = 3.
                    selectedIndex = (items.Count + (selectedIndex - 1)) % items.Count;
                    cursorMoved.Play();
                }
                else if (items[selectedIndex] is MenuItemValuePicker)
                {
                    (items[selectedIndex] as MenuItemValuePicker).PreviousValue();
                    cursorMoved.Play();
                }
            }

            if (!horizontalLayout)
            {
                if ((padState.DPad.Down == ButtonState.Pressed &&
                    previousPadState.DPad.Down == ButtonState.Released) ||
                    (padState.ThumbSticks.Left.Y < -lsCutoff &&
                    previousPadState.ThumbSticks.Left.Y >= -lsCutoff))
                {
                    selectedIndex = (selectedIndex + 1) % items.Count;
                    cursorMoved.Play();
                }

                if ((padState.DPad.Up == ButtonState.Pressed &&
                    previousPadState.DPad.Up == ButtonState.Released) ||
                    (padState.ThumbSticks.Left.Y > lsCutoff &&
                    previousPadState.ThumbSticks.Left.Y <= lsCutoff))
                {
                    selectedIndex = (items.Count +
                        (selectedIndex - 1)) % items.Count;
                    cursorMoved.Play();
                }
            }
            #endregion

            #region Menu Item Selection
            // The select sound plays even for a value picker, which has its value changed with
            // left/right instead of being clicked.
            if (padState.Buttons.A == ButtonState.Pressed &&
                previousPadState.Buttons.A == ButtonState.Released)
            {
                itemSelected.Play();
                if (!(items[selectedIndex] is MenuItemValuePicker))
                    items[selectedIndex].Click();
            }
            #endregion

            // Saved only after every check, so all comparisons above see last frame's state.
            previousPadState = padState;

            base.Update(gameTime);

        }
        #endregion

        #region Draw Items
        /// <summary>
        /// itemPosition is a copy, advanced per visible item: down by the measured text height plus
        /// spacing, or right by text width plus 40 in horizontal layout.
        /// </summary>
        protected void DrawItems(Vector2 itemPosition)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Visible)
                {
                    SpriteFont currentFont = font;
                    if (i == selectedIndex)
                    {
                        currentFont = selectedFont;

                        // The cursor sits 20 pixels left of and 15 below the item's top-left and
                        // is drawn at three quarters of its texture size.
                        Vector2 cursorPosition = itemPosition;
                        cursorPosition.X -= 20;
                        cursorPosition.Y += 15;
                        Rectangle destRect = new Rectangle();
                        destRect.X = (int)cursorPosition.X;
                        destRect.Y = (int)cursorPosition.Y;
                        destRect.Width = (int)(cursor.Width * .75f);
                        destRect.Height = (int)(cursor.Height * .75f);
                        

                        // The origin is the texture centre, so the cursor spins about its middle
                        // and is centred on cursorPosition.
                        ShipGame.SpriteBatch.Draw(
                            cursor,
                            destRect,
                            null,
                            Color.White,
                            cursorRotation,
                            new Vector2(cursor.Width / 2, cursor.Height / 2),
                            SpriteEffects.None,
                            0f);
                    }

                    ShipGame.SpriteBatch.DrawString(
                        currentFont,
                        items[i].Text,
                        itemPosition,
                        Color.White,
                        0f,
                        Vector2.Zero,
                        fontSize,
                        SpriteEffects.None,
                        0f);

                    if (items[i] is MenuItemValuePicker)
                    {
                        // A picker's options go on the row below its label, so in vertical layout
                        // the next item then drops a second row below the options.
                        itemPosition.Y += fontSize * selectedFont.MeasureString(items[i].Text).Y + itemSpacing.Y;
                        (items[i] as MenuItemValuePicker).DrawOptions(itemPosition, cursor, font, selectedFont, ShipGame.SpriteBatch, fontSize);
                    }

                    

                    if (horizontalLayout)
                    {
                        itemPosition.X += 40 + fontSize * selectedFont.MeasureString(items[i].Text).X;
                    }
                    else
                        itemPosition.Y += fontSize * selectedFont.MeasureString(items[i].Text).Y + itemSpacing.Y;
                }
            }
        }
        #endregion

        /// <summary>
        /// Matches the advance rules of DrawItems using each item's GetSize: horizontal sums widths
        /// plus 40 and keeps the tallest height; vertical sums heights plus spacing and keeps the
        /// widest width. An empty or fully hidden list gives zero size.
        /// </summary>
        private Vector2 GetItemsSize()
        {
            Vector2 size = new Vector2(0f);

            for (int i = 0; i < items.Count; i++)
            {
                // Hidden items take no space, as in DrawItems.
                if (!items[i].Visible)
                    continue;
                if (horizontalLayout)
                {
                    size.X += 40 + items[i].GetSize(selectedFont, itemSpacing, fontSize).X;
                    size.Y = Math.Max(size.Y, items[i].GetSize(selectedFont, itemSpacing, fontSize).Y);
                }
                else
                {
                    size.Y += items[i].GetSize(selectedFont, itemSpacing, fontSize).Y + itemSpacing.Y;
                    size.X = Math.Max(size.X, items[i].GetSize(selectedFont, itemSpacing, fontSize).X);
                }
            }
            return size;
        }

        /// <summary>
        /// Draws a solid rectangle 2 times border larger than destRectangle at the same top-left;
        /// the background, shifted by border, covers its centre and leaves a frame.
        /// </summary>
        protected void DrawBorder()
        {
            Color col = Color.Gainsboro;
            Rectangle borderDest = destRectangle;
            borderDest.Width += (int)border.X * 2;
            borderDest.Height += (int)border.Y * 2;


            ShipGame.SpriteBatch.Draw(solid, borderDest, null, col, 0f, Vector2.Zero, SpriteEffects.None, .2f);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!Visible)
                return;
            // BackToFront sorting makes larger depths draw first: the dimming overlay at 1, the
            // border at 0.2, the panel at 0.1, then cursor and text at 0.
            ShipGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.SaveState);

            if (window == true)
            {
                // Full-screen black at alpha 160 dims whatever is behind the menu.
                ShipGame.SpriteBatch.Draw(solid, new Rectangle(0, 0, 1280, 720), null, new Color(0, 0, 0, 160), 0f, Vector2.Zero, SpriteEffects.None, 1f);

                Vector2 itemsSize = GetItemsSize();
                // Extra width, apparently for the cursor drawn left of the items.
                itemsSize.X += 20;

                // Centres the bordered panel. For an items size of 300 by 200, width becomes 320,
                // X is (1280 - 430) / 2 = 425, Y is (720 - 310) / 2 = 205, and the panel is 420 by
                // 300.
                destRectangle.X = (int)(1280 - (itemsSize.X + border.X * 2 + padding.X * 2)) / 2;
                destRectangle.Y = (int)(720 - (itemsSize.Y + border.Y * 2 + padding.Y * 2)) / 2;
                destRectangle.Width = (int)(itemsSize.X + padding.X * 2);
                destRectangle.Height = (int)(itemsSize.Y + padding.Y * 2);

                DrawBorder();
                Color col = Color.Gray;
                Rectangle backgroundDest = destRectangle;
                backgroundDest.X += (int)border.X;
                backgroundDest.Y += (int)border.Y;

                ShipGame.SpriteBatch.Draw(solid, backgroundDest, null, col, 0f, Vector2.Zero, SpriteEffects.None, .1f);

                // Items start padding inside destRectangle's corner; the border offset of the
                // background is not added.
                Vector2 itemPosition = new Vector2(destRectangle.X + padding.X, destRectangle.Y + padding.Y);
                DrawItems(itemPosition);
            }
            else
            {
                // Without a window, the layout starts at the top-left of DestRectangle, set
                // through its property.
                Vector2 itemPosition = new Vector2(destRectangle.X, destRectangle.Y);

                DrawItems(itemPosition);
            }

            ShipGame.SpriteBatch.End();
            base.Draw(gameTime);

        }
    }
}
