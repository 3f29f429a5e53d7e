/*
 * Walks the menu pages of the running game with key presses and checks the page, the cursor row
 * and private fields after each step. Each test first returns to the main menu, where the cursor
 * starts on row 0. From the top, the rows lead to the mode page, the purchase, high scores, how to
 * play, the options and tell a friend, and in the trial the last row is exit.
 */
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace WELNEVIK.Tests
{
    /// <summary>
    /// The menu pages, driven with the keys.
    /// </summary>
    public partial class GameTests
    {
        [Fact]
        public void B2_MainMenuCursorWrapsOverTheSevenTrialRowsAndAOpensTheRowsPage()
        {
            ToMainMenu();
            Press("Up");
            // Up from row 0 wraps to row 6, and Down from row 6 wraps back to 0.
            Assert.Equal(6, Row());
            Press("Down");
            Assert.Equal(0, Row());

            // pages[row] is the page the row opens; row 1, the purchase, leaves the page on Main
            // and is skipped.
            MenuState[] pages = { MenuState.Mode, MenuState.Main, MenuState.Highscore, MenuState.Howto, MenuState.Options };
            for (int row = 0; row < pages.Length; row++)
            {
                if (row == 1)
                {
                    continue;
                }
                ToMainMenu();
                for (int i = 0; i < row; i++)
                {
                    Press("Down");
                }
                Press("a");
                Assert.Equal(pages[row], Page());
            }
        }

        [Fact]
        public void B3_HowToPlayReturnsWithAOrB()
        {
            foreach (string key in new[] { "a", "b" })
            {
                ToMainMenu();
                Press("Down", "Down", "Down", "a");
                Assert.Equal(MenuState.Howto, Page());
                Press(key);
                Assert.Equal(MenuState.Main, Page());
            }
        }

        [Fact]
        public void B4_HighscoreTabsSwitchWithLeftAndRightAndBReturns()
        {
            ToMainMenu();
            Press("Down", "Down", "a");
            Assert.Equal(MenuState.Highscore, Page());
            int[] tabs = new int[4];
            string[] keys = { "Right", "Right", "Left", "Left" };
            // tab is 0 for the random table and 1 for the constructive one, as E1 and E3 show;
            // either key moves to the other tab and wraps, so four presses give 1, 0, 1, 0.
            Assert.Equal(0, Field<int>(typeof(Menu), "tab"));
            for (int i = 0; i < keys.Length; i++)
            {
                Press(keys[i]);
                tabs[i] = Field<int>(typeof(Menu), "tab");
            }
            Assert.Equal(new[] { 1, 0, 1, 0 }, tabs);
            Press("b");
            Assert.Equal(MenuState.Main, Page());
        }

        [Fact]
        public void B5_OptionsChangeWithinTheirBoundsAndTheMusicAtOnce()
        {
            ToMainMenu();
            Press("Down", "Down", "Down", "Down", "a");
            Assert.Equal(MenuState.Options, Page());
            // The page opens on the music row at 7; each step is one unit and sets the title music
            // volume to a tenth of the level at once, so 8 gives 0.8.
            Press("Right");
            Assert.Equal(8, WELNEVIK.Music);
            Assert.Equal(0.8f, WELNEVIK.TitleMusic.Volume, 3);
            Press("Left");
            Assert.Equal(7, WELNEVIK.Music);
            Assert.Equal(0.7f, WELNEVIK.TitleMusic.Volume, 3);

            // A step past a bound changes nothing: music and sound run 0 to 10, speed 1 to 10.
            WELNEVIK.Music = 10;
            Press("Right");
            Assert.Equal(10, WELNEVIK.Music);
            WELNEVIK.Music = 0;
            Press("Left");
            Assert.Equal(0, WELNEVIK.Music);
            // Down moves to the sound row, and the next Down moves to the speed row.
            Press("Down");
            WELNEVIK.SoundFX = 10;
            Press("Right");
            Assert.Equal(10, WELNEVIK.SoundFX);
            WELNEVIK.SoundFX = 0;
            Press("Left");
            Assert.Equal(0, WELNEVIK.SoundFX);
            Press("Down");
            WELNEVIK.GameSpeed = 10;
            Press("Right");
            Assert.Equal(10, WELNEVIK.GameSpeed);
            WELNEVIK.GameSpeed = 1;
            Press("Left");
            Assert.Equal(1, WELNEVIK.GameSpeed);

            // The defaults 7, 7 and 5 are put back before leaving, so the save made by the main
            // menu row holds them for later tests; that row sits one Down below speed.
            WELNEVIK.Music = 7;
            WELNEVIK.SoundFX = 7;
            WELNEVIK.GameSpeed = 5;
            Press("Down", "a");
            Assert.Equal(MenuState.Main, Page());
        }

        [Fact]
        public void B7_InGameMenuRowsDoWhatTheySay()
        {
            // Nothing in the game opens this page; it is shown from the title as ShowMainMenuNow
            // shows a page.
            void Open()
            {
                ToMainMenu();
                // b goes from the main menu back to the title, and the in-game page is shown from
                // there.
                Press("b");
                Menu.SetMenuState(MenuState.Game);
                WELNEVIK.GameState = GameState.Menu;
            }

            Open();
            // In the trial, row 1 keeps the in-game menu and row 4 returns to the main menu.
            Press("Down", "a");
            Assert.Equal(MenuState.Game, Page());
            Press("Down", "Down", "Down", "a");
            Assert.Equal(MenuState.Main, Page());
            try
            {
                Guide.IsTrialMode = false;
                Open();
                // With the trial over, row 2 opens the high scores and Up from row 0 wraps to a
                // row that returns to the main menu.
                Press("Down", "Down", "a");
                Assert.Equal(MenuState.Highscore, Page());
                Open();
                Press("Up", "a");
                Assert.Equal(MenuState.Main, Page());
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void B6_NewGameOpensTheModePageWhoseRandomRowStartsAGuestGame()
        {
            ToMainMenu();
            Press("a");
            Assert.Equal(MenuState.Mode, Page());
            Press("b");
            Assert.Equal(MenuState.Main, Page());
            // The mode page's third row returns to the main menu.
            Press("a", "Down", "Down", "a");
            Assert.Equal(MenuState.Main, Page());

            // No profile is signed in yet, so the random game's player is Guest and has no avatar.
            StartGame(0);
            Assert.Equal(GameMode.Random, WELNEVIK.GameMode);
            Assert.Equal("Guest", Field<string>(typeof(WELNEVIK), "cname"));
            Assert.Null(AvatarOwner());
            Lose();
        }
    }
}
