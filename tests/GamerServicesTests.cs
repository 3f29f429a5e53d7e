/*
 * Drives the running game's message boxes, sign-in, purchase, tell-a-friend, avatar and trial
 * paths with key presses and queued answers, then checks the guide's visibility, the signed-in
 * gamers, the console output and the menu position. The tests share one game whose state carries
 * from one test to the next. C1 needs nobody signed in, C2 signs a profile in for C3 and C4 to
 * use, and Z stops the game, so it has to come last.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace WELNEVIK.Tests
{
    /// <summary>
    /// Message boxes, sign-in, purchase, tell a friend, avatars and the trial.
    /// </summary>
    public partial class GameTests
    {
        [Fact]
        public void B1_MessageBoxesShowNoticesAndRunTheChosenOrCancelHandler()
        {
            // An empty notice opens no box: two frames later the guide is still hidden.
            Messaging.Show(MessageBoxIcon.Warning, "");
            Frames(2);
            Assert.False(Guide.IsVisible);

            Messaging.Show(MessageBoxIcon.Warning, "A notice");
            // Answering 1 picks the single Okay row, and the notice then appears in the output
            // with its icon in brackets.
            Answer("1. Okay", "1");
            Assert.Contains("[Warning] A notice", Output());

            string chosen = null;
            bool cancelled = false;
            List<MessagingOption> options = new List<MessagingOption>();
            options.Add(new MessagingOption("First", () => chosen = "First"));
            options.Add(new MessagingOption("Second", () => chosen = "Second"));
            // Options are numbered from 1 in the shown text, so the answer 2 runs the second
            // option's handler; the test waits for it rather than asserting at once.
            Messaging.Show(MessageBoxIcon.None, "Choose one", options, () => cancelled = true);
            Answer("2. Second", "2");
            Wait(() => chosen == "Second");

            Messaging.Show(MessageBoxIcon.None, "Choose again", options, () => cancelled = true);
            // An empty answer picks no option and runs the cancel handler instead; chosen still
            // holds Second from the previous box, which shows no option handler ran.
            Answer("Choose again", "");
            Wait(() => cancelled);
            Assert.Equal("Second", chosen);
        }

        [Fact]
        public void C1_TellAFriendWithoutAProfileAsksToSignIn()
        {
            ToMainMenu();
            // Five Downs from row 0 reach the tell-a-friend row; with nobody signed in it asks for
            // a profile, and answering 2 leaves everyone signed out and writes no message.
            Press("Down", "Down", "Down", "Down", "Down", "a");
            Answer("No profile is signed in", "2");
            Assert.Empty(Gamer.SignedInGamers);
            Assert.DoesNotContain("Message from", Output());
        }

        [Fact]
        public void C2_PurchaseWithoutAProfileSignsInThenReachesTheMarketplace()
        {
            ToMainMenu();
            // Row 1 is the purchase row, and without a profile it opens a box.
            Press("Down", "a");
            // The menu still moves under the open box; the constructive prompt is not shown then,
            // and the open box keeps its own choices.
            Wait(() => Guide.IsVisible);
            Press("Up", "a", "Down", "a");
            // Answering 1 signs in the user's account name as player one, but the purchase is not
            // carried on, so neither the marketplace nor the demo notice is written.
            Answer("does not have a profile signed-in", "1");
            Wait(() => Gamer.SignedInGamers[PlayerIndex.One] != null);
            Assert.Equal(Environment.UserName, Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
            Assert.DoesNotContain("Marketplace", Output());
            Assert.DoesNotContain("isn't available in the demo version", Output());

            // b leaves the mode page for the main menu, and Down with a picks the purchase row
            // again; signed in now, it reaches the marketplace without clearing the trial flag.
            Press("b", "Down", "a");
            Wait(() => Output().Contains("Marketplace"));
            Assert.True(Guide.IsTrialMode);
            Assert.Equal(MenuState.Main, Page());
        }

        [Fact]
        public void C3_TellAFriendWhenSignedInWritesTheMessage()
        {
            ToMainMenu();
            Press("Down", "Down", "Down", "Down", "Down", "a");
            // Still signed in after C2, the same row writes the message under the gamertag and
            // opens no box.
            Wait(() => Output().Contains("Message from " + Environment.UserName + ": Please check out"));
            Assert.False(Guide.IsVisible);
        }

        [Fact]
        public void C4_SignedInPlayerGetsTheirAvatarAndGamertag()
        {
            ToMainMenu();
            StartGame(0);
            // Both the cname field and the avatar's owner take the signed-in gamertag.
            Assert.Equal(Environment.UserName, Field<string>(typeof(WELNEVIK), "cname"));
            Assert.Equal(Environment.UserName, AvatarOwner());
            Lose();
        }

        [Fact]
        public void C5_ConstructiveModeInTheTrialAsksForThePurchase()
        {
            ToMainMenu();
            // a opens the mode page, and Down with a picks the constructive row, which the trial
            // answers with a purchase prompt; answering 2 declines and leaves the cursor on row 1
            // of the mode page.
            Press("a", "Down", "a");
            Answer("isn't available in the demo version", "2");
            Assert.Equal(GameState.Menu, WELNEVIK.GameState);
            Assert.Equal(MenuState.Mode, Page());
            Assert.Equal(1, Row());
        }

        [Fact]
        public void F1_TrialStaysUntilTheFlagChangesAndTheMenuThenDropsItsTrialRows()
        {
            // The trial still holds after Gametime has passed 1000, and only the flag ends it.
            Assert.True(WELNEVIK.Gametime > 1000);
            Assert.True(Guide.IsTrialMode);
            ToMainMenu();
            Press("a", "Down");
            // The second entry of colors is true on the mode page while in the trial, and false
            // once it ends.
            Assert.True(Field<bool[]>(typeof(Menu), "colors")[1]);
            Press("b", "Up");
            // In the trial the main menu has seven rows, so Up from row 0 wraps to row 6.
            Assert.Equal(6, Row());

            try
            {
                Guide.IsTrialMode = false;
                // Clearing the flag puts the cursor back on row 0, and the menu then has six rows,
                // so Up wraps to row 5.
                Wait(() => Row() == 0);
                Press("Up");
                Assert.Equal(5, Row());
                Press("Down", "a", "Down");
                Assert.False(Field<bool[]>(typeof(Menu), "colors")[1]);
            }
            finally
            {
                // The flag is restored even when an assertion fails, because the later tests
                // expect the trial.
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void Z_ExitInTheTrialOffersThePurchaseThenSavesAndQuits()
        {
            ToMainMenu();
            // Up from row 0 wraps to the exit row; in the trial it first offers the purchase, and
            // answering 1 goes to the marketplace while the game keeps running.
            Press("Up", "a");
            Answer("unlock the full game", "1");
            Wait(() => Output().Contains("Marketplace"));
            Assert.True(game.Running);

            // A music level set directly is still written by the save made on exit.
            WELNEVIK.Music = 4;
            Press("a");
            Wait(() => Guide.IsVisible);
            // Exit opens the offer again; the queued 2 declines it, and the game then saves and
            // stops.
            game.Answers.Add("2");
            Wait(() => !game.Running);
            Assert.Contains("<music>4</music>", System.IO.File.ReadAllText(SaveFile()));
        }
    }
}
