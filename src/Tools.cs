using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace WELNEVIK 
{
    /// <summary>
    /// Some useful methods for general usage.
    /// </summary>
    public class Tools
    {
        private static Random random = new Random(); // System-Random as random Generator.

        /// <summary>
        /// Generates an integer between min and max.
        /// </summary>
        /// <param name="min">Minimum integer.</param>
        /// <param name="max">Maximum integer.</param>
        /// <returns>Integer.</returns>
        public static int RandomBetween(int min, int max)
        {
            // The upper bound is exclusive: RandomBetween(0, 2) yields only 0 or 1.
            return random.Next(min, max);
        }

        /// <summary>
        /// Generates a float between min and max.
        /// </summary>
        /// <param name="min">Minimum float.</param>
        /// <param name="max">Maximum float.</param>
        /// <returns>Float.</returns>
        public static float RandomBetween(float min, float max)
        {
            // NextDouble is in [0, 1), so the result lies in [min, max); e.g. min 2, max 4, draw
            // 0.25 gives 2.5.
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// Random Sign generator.
        /// </summary>
        /// <returns>-1 or 1</returns>
        public static int RandomSign()
        {
            // The exclusive upper bound makes the two outcomes equally likely.
            if (Tools.RandomBetween(0, 2) == 0)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Calculates the distance between two points.
        /// </summary>
        /// <param name="p1">Point 1.</param>
        /// <param name="p2">Point 2.</param>
        /// <returns>Distance.</returns>
        public static float Distance2D(Vector2 p1, Vector2 p2)
        {
           // Math.Pow works in double and the result is narrowed back to float.
           return (float)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }
        
        /// <summary>
        /// Copies the full Content from a float-array to another.
        /// </summary>
        /// <param name="root">Root array.</param>
        /// <param name="copy">Copy-Destination.</param>
        public static bool CopyFloatArray(ref float[] root, ref float[] copy)
        {
            // Nothing is copied unless both arrays exist and have the same length; the caller
            // learns this from the false result.
            if (root != null && copy != null && root.Length == copy.Length)
            {
                for (int i = 0; i < root.Length; i++)
                {
                    copy[i] = root[i];
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares one Direction-Vector with another and delivers the completed direction with rotation triggered from the first.
        /// Example Direction1 = (-1, 0)
        ///         Direction2 = (0, 1)
        ///         
        /// since both horizontal equal 1, they are both the same, we now invert the vertical of 2
        /// so that the originative "clock-wise" rotation is kept within the array, and return:
        ///         (0, -1)
        /// </summary>
        /// <param name="direction1">Direction to take as root.</param>
        /// <param name="direction2">Direction to compare.</param>
        /// <returns>Completed Direction.</returns>
        public static Vector2 ValidateDirection(ref Vector2 direction1, ref Vector2 direction2, bool horizontal)
        {
            // Only the sign of the compared component counts, so a zero component matches only
            // another zero.
            if (horizontal == true)
            {
                if (Math.Sign(direction1.Y) == Math.Sign(direction2.Y))
                {
                    // When the vertical signs agree, the vertical of direction2 is flipped and its
                    // horizontal kept.
                    return new Vector2(direction2.X, -direction2.Y);
                }

                return direction2;
            }
            else
            {
                // Same rule on the other axis: equal horizontal signs flip the horizontal of
                // direction2.
                if (Math.Sign(direction1.X) == Math.Sign(direction2.X))
                {
                    return new Vector2(-direction2.X, direction2.Y);
                }

                return direction2;
            }

        }

        /// <summary>
        /// Shifts all array contents by one into a new array of eight entries
        /// and puts the given position into the last entry.
        /// </summary>
        /// <param name="array">Array to insert into.</param>
        /// <param name="position">Value.</param>
        public static void InsertArray(ref Vector2[] array, ref Vector2 position)
        {
            // The result always has eight entries, whatever the length of the incoming array.
            Vector2[] copy = new Vector2[8];

            for (int i = array.Length - 1; i > 0; i--)
            {
                // Shift everything one down.
                if (array[i-1] != null)
                {
                    copy[i-1] = array[i];
                    array[i] = position;
                }          
            }

            // The new position always lands in the last slot of the returned array.
            copy[7] = position;
            // Because the array is passed by ref, the caller's variable is replaced by the new
            // copy.
            array = copy;
        }

        /// <summary>
        /// Utility Function for gradients (3 things are possible).
        /// </summary>
        /// <param name="amount">Amount of Squares, 1-7</param>
        /// <returns>String, representing requested squares. 0 Squares = ""</returns>
        public static string GetSquares(int amount)
        {
            // Values outside 0 to 7, negative ones included, give an empty string rather than an
            // error.
            switch (amount)
            {
                case 0: return "";
                case 1: return "~";
                case 2: return "~ ~";
                case 3: return "~ ~ ~";
                case 4: return "~ ~ ~ ~";
                case 5: return "~ ~ ~ ~ ~";
                case 6: return "~ ~ ~ ~ ~ ~";
                case 7: return "~ ~ ~ ~ ~ ~ ~";
                default: return "";
            }
        }

        /// <summary>
        /// Utility Function for visuals (15 levels).
        /// </summary>
        /// <param name="amount">Amount of Lines, 1-15.</param>
        /// <returns>String, representing requested squares. 0 Squares = ""</returns>
        public static string GetLines(int amount)
        {
            // Values outside 0 to 15 give an empty string, the same as 0.
            switch (amount)
            {
                case 0: return "";
                case 1: return "|";
                case 2: return "| |";
                case 3: return "| | |";
                case 4: return "| | | |";
                case 5: return "| | | | |";
                case 6: return "| | | | | |";
                case 7: return "| | | | | | |";
                case 8: return "| | | | | | | |";
                case 9: return "| | | | | | | | |";
                case 10: return "| | | | | | | | | |";
                case 11: return "| | | | | | | | | | |";
                case 12: return "| | | | | | | | | | | |";
                case 13: return "| | | | | | | | | | | | |";
                case 14: return "| | | | | | | | | | | | | |";
                case 15: return "| | | | | | | | | | | | | | |";
                default: return "";
            }
        }

        /// <summary>
        /// Shows the marketplace.
        /// </summary>
        /// <param name="cindex">PlayerIndex</param>
        public static void Purchase(PlayerIndex cindex)
        {
            try
            {
                // Outside trial mode nothing happens, so a full version is never sent to the
                // marketplace.
                if (Guide.IsTrialMode == true)
                {
                    try
                    {
                        // Make sure the selected controller is allowed to purchase.
                        if (HasPurchasePrivileges(cindex) == true)
                        {
                            try
                            {
                                // This busy-waits until the Guide closes, since Guide calls throw
                                // while it is still showing.
                                do { } while (Guide.IsVisible);
                                // Show the marketplace.
                                Guide.ShowMarketplace(cindex);
                            }
                            catch (Exception t)
                            {
                                // Guide failures are shown to the player as a warning instead of
                                // ending the game.
                                Messaging.Show(MessageBoxIcon.Warning, t.Message);
                            }
                        }
                        else
                        {
                            // Else we cannot do anything.
                            try
                            {
                                do { } while (Guide.IsVisible);
                                Microsoft.Xna.Framework.GamerServices.MessageBoxIcon icon = Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.None;
                                // This path is taken both when no profile is signed in on the
                                // controller and when the profile lacks purchase rights.
                                string message = "Your controller does not have a profile signed-in or the signed-in profile is not allowed to purchase online content. Try to sign-in a valid live profile.";
                                List<MessagingOption> options = new List<MessagingOption>();
                                options.Add(new MessagingOption("Sign-In", new Callback(ShowSignIn)));
                                // A null callback means choosing this option only closes the
                                // message.
                                options.Add(new MessagingOption("Cancel", null));
                                Messaging.Show(icon, message, options, null);
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }         
       
        /// <summary>
        /// Determines whether the controller provided has privileges 
        /// to purchase the game.
        /// </summary>
        /// <returns> True if naturally allowed / False if not.</returns>
        private static bool HasPurchasePrivileges(PlayerIndex index)
        {
            try
            {
                // Only a gamer signed in on the same controller counts; another signed-in profile
                // cannot buy for it.
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == index &&
                        gamer.Privileges.AllowPurchaseContent)
                        return true;
                }
            }
            catch { }

            // Any failure while reading profiles is taken as having no privilege.
            return false;
        }

        /// <summary>
        /// Shows the sign in.
        /// </summary>
        private static void ShowSignIn()
        {
            try
            {
                do { } while (Guide.IsVisible);
                // Asks for one pane and allows local profiles as well as online ones.
                Guide.ShowSignIn(1, false);
            }
            catch (Exception f)
            {
                Messaging.Show(MessageBoxIcon.Warning, f.Message);
            }
        }      

        /// <summary>
        /// Trial expired. Show a message to ask for purchase.
        /// </summary>
        public static void Expired()
        {
            try
            {
                do { } while (Guide.IsVisible);
                try
                {
                    Microsoft.Xna.Framework.GamerServices.MessageBoxIcon icon = Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.None;
                    // The price in this text and in TellFriend must be changed together.
                    string message = "The evaluation period of Color Sense expired. Do you want to purchase the full version for 80 MP ?";
                    List<MessagingOption> options = new List<MessagingOption>();
                    options.Add(new MessagingOption("Purchase", new Callback(WELNEVIK.Purchase)));
                    options.Add(new MessagingOption("Main Menu", new Callback(Menu.ShowMainMenuNow)));
                    Messaging.Show(icon, message, options, null);
                }
                catch (Exception ex)
                {
                    Messaging.Show(MessageBoxIcon.Warning, ex.Message);
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Asks the user if he wants to push something to friend e.g. in a message.
        /// </summary>
        public static void TellFriend(PlayerIndex index)
        {
            try
            {
                do { } while (Guide.IsVisible);
                try
                {
                    // Composing a message needs online privileges; a missing privilege raises
                    // GamerPrivilegeException, handled next.
                    Guide.ShowComposeMessage(index, "Please check out Color Sense on Xbox Live Indie Games (XBLIG). It's an addictive and effective mind game to train your brain for only 80 MP.", null);
                }
                catch (GamerPrivilegeException ex)
                {
                    // The privilege case offers a sign-in, while any other error only shows its
                    // message.
                    MessageBoxIcon icon = MessageBoxIcon.None;
                    string message = ex.Message;
                    List<MessagingOption> options = new List<MessagingOption>();
                    options.Add(new MessagingOption("Sign-In", new Callback(ShowSignIn)));
                    options.Add(new MessagingOption("Continue", null));
                    Messaging.Show(icon, message, options, null);
                }
                catch (Exception ex)
                {
                    Messaging.Show(MessageBoxIcon.Warning, ex.Message);
                }
            }
            catch { }
        }    
    }
}
