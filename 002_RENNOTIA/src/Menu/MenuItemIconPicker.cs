/*
 * Draws a picker's options as a row of icons instead of text. The constructor adds one option per
 * texture, with the texture's index as its value, so option i always maps to icons[i]. GetSize and
 * DrawOptions lay the icons out left to right after optionsOffset, drawing the text "N/A" where a
 * texture is null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA.Menu
{
    public class MenuItemIconPicker : MenuItemValuePicker
    {
        Texture2D[] icons;
        /// <summary>
        /// Every icon is drawn at this 64 x 64 size. A null entry also advances by this width.
        /// </summary>
        int iconWidth = 64;
        int iconHeight = 64;

        public MenuItemIconPicker(string text, object value, OnClickEventHandler onClick, Texture2D[] icons)
            : base(text, value, onClick)
        {
            for (int i = 0; i < icons.Length; ++i)
                Options.Add(new MenuItemValue("test", i));
            this.icons = icons;
        }

        public override Vector2 GetSize(SpriteFont font, Vector2 itemSpacing, float fontSize)
        {
            Vector2 size = fontSize * font.MeasureString(Text);
            // Height is two text lines plus spacing. For example, text 30 high with spacing 10
            // gives 70.
            size.Y += size.Y + itemSpacing.Y;
            size.X = optionsOffset;

            for (int i = 0; i < icons.Length; ++i)
            {
                // The advance uses the texture's own width even though it is drawn at 64 wide. For
                // example, a 128-wide texture advances 188.
                if (icons[i] != null)
                    size.X += 60 + icons[i].Width;
                else
                    size.X += 60 + iconWidth;
            }

            return size;
        }

        public override void DrawOptions(Vector2 itemPosition, Texture2D cursor, SpriteFont font, SpriteFont selectedFont, SpriteBatch spriteBatch, float fontSize)
        {
            itemPosition.X += optionsOffset;

            for (int i = 0; i < Options.Count; ++i)
            {
                if (i == SelectedIndex)
                {
                    // The cursor sits 20 left and 15 below the selected icon, at 75% of its size,
                    // rotated about its centre.
                    Vector2 cursorPosition = itemPosition;

                    cursorPosition.X -= 20;
                    cursorPosition.Y += 15;

                    Rectangle rec = new Rectangle((int)cursorPosition.X, (int)cursorPosition.Y, (int)(cursor.Width * 0.75f), (int)(cursor.Height * 0.75f));
                    spriteBatch.Draw(cursor, rec, null, Color.White, cursorRotation, new Vector2(cursor.Width / 2, cursor.Height / 2), SpriteEffects.None, 0.0f);
                }

                if (icons[i] != null)
                {
                    spriteBatch.Draw(icons[i], new Rectangle((int)itemPosition.X, (int)itemPosition.Y, iconWidth, iconHeight), Color.White);
                    itemPosition.X += 60 + (icons[i].Width);
                }
                else
                {
                    spriteBatch.DrawString(font, "N/A", itemPosition, Color.White);
                    itemPosition.X += 60 + iconWidth;
                }
            }
        }
    }
}
