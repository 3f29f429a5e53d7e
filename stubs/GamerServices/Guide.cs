// Stand-in for the Xbox 360 Guide (Xbox Live's billing, sign-in, messaging and message boxes).
// Nothing is bought or sent: message boxes are answered on the console, and the game stays a trial.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Icon shown with a message box.
    /// </summary>
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert,
    }

    /// <summary>
    /// Thrown when the player on a controller may not do what was asked, such as sending a message
    /// without a signed-in profile.
    /// </summary>
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The Guide: trial flag, message boxes on standard input and output, sign-in, marketplace and
    /// messages.
    /// </summary>
    public static class Guide
    {
        static volatile bool visible;

        /// <summary>
        /// The billing stand-in answers unpaid. Only a test sets it.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// True while a message box waits for its answer.
        /// </summary>
        public static bool IsVisible
        {
            get { return visible; }
        }

        /// <summary>
        /// Writes the box to standard output and reads the chosen button's number as a line from
        /// standard input on a worker thread. An empty line, anything else or the end of input
        /// dismisses it. The box is closed before the callback runs.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            string[] names = buttons.ToArray();
            visible = true;
            Console.WriteLine("[" + title + "] " + text);
            for (int i = 0; i < names.Length; i++)
            {
                Console.WriteLine("  " + (i + 1) + ". " + names[i]);
            }
            Console.WriteLine("Type a number and Enter; an empty line dismisses the box.");

            Task<int?> task = Task.Factory.StartNew(s =>
            {
                string line = Console.In.ReadLine();
                int chosen;
                visible = false;
                if (int.TryParse(line, out chosen) && chosen >= 1 && chosen <= names.Length)
                {
                    return chosen - 1;
                }
                return (int?)null;
            }, state, TaskCreationOptions.LongRunning);

            if (callback != null)
            {
                task.ContinueWith(t => callback(t));
            }
            return task;
        }

        /// <summary>
        /// The chosen button's index, or null for a dismissed box.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        /// <summary>
        /// Signs a local profile in on the first controller, named after this system's user.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Gamer.SignedInGamers.SignIn(PlayerIndex.One, Environment.UserName);
        }

        /// <summary>
        /// The billing stand-in: nothing can be bought here.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: the full game cannot be bought here. The game stays in trial mode.");
        }

        /// <summary>
        /// Writes out the message a signed-in profile would send.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer == null)
            {
                throw new GamerPrivilegeException("No profile is signed in on this controller. Sign in to send a message.");
            }
            Console.WriteLine("Message from " + gamer.Gamertag + ": " + text);
        }
    }
}
