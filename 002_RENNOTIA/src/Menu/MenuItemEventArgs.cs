namespace RENNOTIA.Menu
{
    using System;

    /// <summary>
    /// MenuItemEventArgs is a custom EventArgs for use when subscribing to menu-related events.
    /// </summary>
    public class MenuItemEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// The value.
        /// </summary>
        private object value;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemEventArgs"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public MenuItemEventArgs(object value)
        {
            // Holds the chosen menu value for subscribers. It is read-only after construction and
            // may be any object, including null.
            this.value = value;
        }
    }
}
