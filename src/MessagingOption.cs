namespace WELNEVIK
{    
    /// <summary>
    /// A single option to show with a message.
    /// </summary>
    public class MessagingOption
    {
        string text;        // Text to display.
        /// <summary>
        /// May be null, as the "Cancel" and "Continue" options in Tools pass it.
        /// </summary>
        Callback callback;  // What to do with it when this option is selected.

        public MessagingOption(string text, Callback callback)
        {
            this.text = text;
            this.callback = callback;
        }

        public string Text { get { return text; } }
        public Callback Callback { get { return callback; } }
    }
}
