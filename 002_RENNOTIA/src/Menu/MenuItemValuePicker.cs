/*
 * Holds a list of text options and a selected index for a menu item. NextValue and PreviousValue
 * cycle the index with wrap-around and report each change through SelectValue to the click
 * handlers. GetSize and DrawOptions lay the option texts out in a row after the label, offset by
 * optionsOffset.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA.Menu
{
    public class MenuItemValuePicker : MenuItem
    {
        /// <summary>
        /// Angle used when drawing the selection cursor, both here and in the icon picker.
        /// </summary>
        protected float cursorRotation = 0.0f;
        private List<MenuItemValue> options = new List<MenuItemValue>();
        private int selectedIndex;
        /// <summary>
        /// Horizontal gap in pixels between the item's position and its first option.
        /// </summary>
        protected float optionsOffset = 100.0f;

        #region Accessors

        public List<MenuItemValue> Options
        {
            get
            {
                return options;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            // The value must be a valid index into Options, or the List indexer throws. The
            // handlers fire even when the index is unchanged.
            set
            {
                selectedIndex = value;
                SelectValue(options[selectedIndex].Value);
            }
        }

        #endregion

        public MenuItemValuePicker(string text, object value, OnClickEventHandler onClick)
            : base(text, value, onClick)
        {
        }

        /// <summary>
        /// The width is not the label width: it is optionsOffset plus each option's scaled width
        /// and a 60-pixel gap.
        /// </summary>
        public override Vector2 GetSize(SpriteFont font, Vector2 itemSpacing, float fontSize)
        {
            Vector2 size = fontSize * font.MeasureString(Text);
            size.Y += size.Y + itemSpacing.Y;
            size.X = optionsOffset;

            for (int i = 0; i < options.Count; ++i)
                size.X += 60.0f + (fontSize * font.MeasureString(options[i].Text).X);

            return size;
        }

        public void NextValue()
        {
            // An empty list leaves the index untouched and raises nothing.
            if (options.Count == 0)
                return;
            // Wraps forward; for example, with 3 options index 2 becomes 0.
            selectedIndex = (selectedIndex + 1) % options.Count;
            SelectValue(options[selectedIndex].Value);
        }

        public void PreviousValue()
        {
            if (options.Count == 0)
                return;
            // Count is added because C# % keeps the sign of a negative operand. With 3 options,
            // index 0 becomes (3 - 1) % 3 = 2.
            selectedIndex = (options.Count + (selectedIndex - 1)) % options.Count;
            SelectValue(options[selectedIndex].Value);
        }

        public virtual void DrawOptions(Vector2 itemPosition, Texture2D cursor, SpriteFont font, SpriteFont selectedFont, SpriteBatch spriteBatch, float fontSize)
        {
            itemPosition.X += optionsOffset;

            for (int i = 0; i < options.Count; ++i)
            {
                SpriteFont currentFont = font;

                if (i == selectedIndex)
                {
                    currentFont = selectedFont;
                    Vector2 cursorPosition = itemPosition;

                    cursorPosition.X -= 20;
                    cursorPosition.Y += 15;

                    Rectangle rec = new Rectangle((int)cursorPosition.X, (int)cursorPosition.Y, (int)(cursor.Width * 0.75f), (int)(cursor.Height * 0.75f));
                    spriteBatch.Draw(cursor, rec, null, Color.White, cursorRotation, new Vector2(cursor.Width / 2, cursor.Height / 2), SpriteEffects.None, 0.0f);
                }

                spriteBatch.DrawString(currentFont, options[i].Text, itemPosition, Color.White, 0.0f, Vector2.Zero, fontSize, SpriteEffects.None, 0.0f);

                // Spacing is always measured with selectedFont, so positions do not shift as the
                // selection moves.
                itemPosition.X +=  60.0f + (fontSize * selectedFont.MeasureString(options[i].Text).X);
            }
        }
    }
}
