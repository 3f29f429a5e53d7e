/*
 * Shows Guide message boxes asynchronously, titling each by its icon type and cutting the text to
 * 255 characters. The one-button overload only ends the box when it closes. The options overload
 * keeps its option list and cancel handler in static fields. MultiSelected reads those fields when
 * the box closes, running the chosen option's callback or, if no button was chosen, the cancel
 * handler. Null or empty text, or a Guide that is already visible, shows nothing, and exceptions
 * from showing are swallowed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace WELNEVIK
{
    public class Messaging
    {
        /// <summary>
        /// Shared by every multi-option box; they belong to the box that is open.
        /// </summary>
        private static Callback mcancel;
        /// <summary>
        /// Indexed by the button number the Guide returns, so its order must match the labels built
        /// from it.
        /// </summary>
        private static List<MessagingOption> moptions;
        public static void Show(MessageBoxIcon type, string message)
        {
            // Any exception while starting the box is caught and dropped, so a failed show returns
            // quietly.
            try {
                if (message != null && !message.Equals("") && Guide.IsVisible == false)
                {
                    // A 300-character message is shown as its first 255 characters.
                    if (message.Length > 255)
                    {
                        message = message.Substring(0, 255);
                    }
                    switch (type)
                    {
                        case MessageBoxIcon.Alert:
                            // One Okay button, focused by default at index 0; the chosen value is
                            // not used.
                            Guide.BeginShowMessageBox("Alert", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                        case MessageBoxIcon.Error:
                            Guide.BeginShowMessageBox("Error", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                        case MessageBoxIcon.None:
                            Guide.BeginShowMessageBox("Information", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                        case MessageBoxIcon.Warning:
                            Guide.BeginShowMessageBox("Warning", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                    }
                }
            }
            catch { }
        }
        private static void SingleSelected(IAsyncResult result)
        {
            // Completes the asynchronous call; the result is discarded because the single button
            // carries no action.
            Guide.EndShowMessageBox(result);
        }
        public static void Show(MessageBoxIcon type, string message, List<MessagingOption> options, Callback cancel = null)
        {
            try {
                // Same guards as the one-button overload, checked in two steps.
                if (message != null && !message.Equals(""))
                {
                    if (Guide.IsVisible == false)
                    {
                        // Stored only for a box that is shown, so a skipped box leaves the open
                        // box's options and cancel handler.
                        moptions = options;
                        mcancel = cancel;
                        if (message.Length > 255)
                        {
                            message = message.Substring(0, 255);
                        }
                        // Labels keep the options' order, so the returned index maps straight back
                        // into moptions.
                        string[] strs = new string[options.Count];
                        for (int i = 0; i < options.Count; i++)
                        {
                            strs[i] = options[i].Text;
                        }
                        switch (type)
                        {
                            case MessageBoxIcon.Alert:
                                // Default button 0 puts focus on the first option.
                                Guide.BeginShowMessageBox("Alert", message, strs, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                            case MessageBoxIcon.Error:
                                Guide.BeginShowMessageBox("Error", message, strs, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                            case MessageBoxIcon.None:
                                Guide.BeginShowMessageBox("Information", message, strs, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                            case MessageBoxIcon.Warning:
                                Guide.BeginShowMessageBox("Warning", message, strs, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                        }
                    }
                }
            }
            catch { }
        }
        private static void MultiSelected(IAsyncResult result)
        {
            // Null when the box closes without a button being chosen.
            int? chosen = Guide.EndShowMessageBox(result);
            if (chosen.HasValue)
            {
                // Choosing the second button returns 1 and runs options[1].Callback, if set.
                MessagingOption option = moptions[chosen.Value];
                if (option.Callback != null)
                {
                    option.Callback();
                }
            }
            else
            {
                // The cancel handler is optional, defaulting to null in Show.
                if (mcancel != null)
                {
                    mcancel();
                }
            }
        }
    }
}
