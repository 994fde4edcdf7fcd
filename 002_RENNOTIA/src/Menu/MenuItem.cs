/*
 * Is a menu entry holding display text, a visibility flag and a click event. Click raises the
 * event with null arguments, while SelectValue wraps a value in MenuItemEventArgs for value
 * pickers. GetSize measures the text scaled by the font size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RENNOTIA.Menu
{
    public class MenuItem
    {
        private string text;
        private bool visible = true;
        public delegate void OnClickEventHandler(object sender, MenuItemEventArgs e);
        public event OnClickEventHandler onClick;

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
        }

        public MenuItem(string text, object value, OnClickEventHandler onClick)
        {
            this.text = text;
            this.onClick += onClick;
        }

        /// <summary>
        /// Handlers must accept a null MenuItemEventArgs, which is what this path passes.
        /// </summary>
        public void Click()
        {
            if (onClick != null)
                onClick(this, null);
        }

        /// <summary>
        /// Used by value pickers to report the newly selected option's value through the same
        /// handler.
        /// </summary>
        public void SelectValue(object value)
        {
            if (onClick != null)
                onClick(this, new MenuItemEventArgs(value));
        }

        public virtual Vector2 GetSize(SpriteFont font, Vector2 itemSpacing, float fontSize)
        {
            return fontSize * font.MeasureString(Text);
        }        
    }
}
