namespace RENNOTIA.Menu
{
    /// <summary>
    /// MenuItemValue is used to store the value for an option of a MenuItemValuePicker that the menu will eventually return.
    /// </summary>
    public class MenuItemValue
    {
        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// The value of this menu value.
        /// </summary>
        private object value;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// The text to display in the item value window.
        /// </summary>
        private string text;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemValue"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        public MenuItemValue(string text, object value)
        {
            // Text is what the menu shows, and value is what the menu hands back. Either may be
            // null, and both are stored as given and never changed afterwards.
            this.text = text;
            this.value = value;
        }
    }
}
