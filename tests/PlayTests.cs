/*
 * Plays whole games in both modes, repeating each round's sequence and then pressing a wrong
 * button, and reads the score, sequence lengths, high score tables and title music afterwards. All
 * tests run in one game, so a test picks up where the one before it ended. Any test that changes
 * the speed or the trial flag sets it back in a finally block.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace WELNEVIK.Tests
{
    /// <summary>
    /// Playing the two modes, the game over, the trial's end and the title music.
    /// </summary>
    public partial class GameTests
    {
        [Fact]
        public void E1_RandomModeScoresFiftyAPadAndAddsAPadEverySecondRound()
        {
            ToMainMenu();
            StartGame(0);
            int[] counts = new int[3];
            int[] points = new int[3];
            for (int round = 0; round < 3; round++)
            {
                // Rounds one and two each have three pads and round three has four, because a pad
                // is added after every second round.
                counts[round] = PlayRound().Count;
                points[round] = Field<int>(typeof(WELNEVIK), "points");
                Frames(30);
                Assert.Equal(SequenceState.Next, Sequence());
            }
            Assert.Equal(new[] { 3, 3, 4 }, counts);
            // Each pad is worth fifty: 3×50 is 150, another 3×50 makes 300, and 4×50 more makes
            // 500.
            Assert.Equal(new[] { 150, 300, 500 }, points);

            // A new best score plays the fanfare instead of flashing.
            Assert.False(Lose());
            // The high score page opens on tab 0, the random table, with 500 as its first entry.
            Assert.Equal(0, Field<int>(typeof(Menu), "tab"));
            Assert.Equal(500, WELNEVIK.High_Random[0].points);
        }

        [Fact]
        public void E2_AWrongButtonEndsTheGameWithFlashesBelowTheBestAndOpensItsModesTable()
        {
            // The last game ended after an odd number of rounds: this one still adds its pad after
            // its second round.
            ToMainMenu();
            StartGame(0);
            Assert.Equal(3, PlayRound().Count);
            Assert.Equal(3, PlayRound().Count);
            // Lose gives true here because 300 is below the best of 500; the random table then
            // reads 500, 300 and an empty 0.
            Assert.True(Lose());
            Assert.Equal(0, Field<int>(typeof(Menu), "tab"));
            Assert.Equal(new[] { 500, 300, 0 }, WELNEVIK.High_Random.Take(3).Select(h => h.points));
        }

        [Fact]
        public void E3_ConstructiveModeAddsOneColourEachRoundInTheFullGame()
        {
            try
            {
                // The trial refuses the constructive mode, so the flag is cleared first.
                Guide.IsTrialMode = false;
                ToMainMenu();
                StartGame(1);
                Assert.Equal(GameMode.Constructive, WELNEVIK.GameMode);
                var first = PlayRound();
                var second = PlayRound();
                Assert.Equal(3, first.Count);
                // The second round repeats the first round's three colours and adds one more.
                Assert.Equal(first, second.Take(3));
                Assert.Equal(4, second.Count);
                Lose();
                Assert.Equal(1, Field<int>(typeof(Menu), "tab"));
                // Three pads and then four at fifty each give 350, the top of the constructive
                // table on tab 1.
                Assert.Equal(350, WELNEVIK.High_Constructive[0].points);
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void E4_TheTrialEndsARandomRoundFromLevelSevenAndItsNextGamePlaysAnew()
        {
            WELNEVIK.GameSpeed = 10;
            try
            {
                ToMainMenu();
                StartGame(0);
                for (int round = 1; round <= 7; round++)
                {
                    Assert.False(Guide.IsVisible);
                    PlayRound();
                }
                // After the seventh round the trial's end box names the evaluation period, and
                // answering 2 returns to the main menu.
                Answer("evaluation period", "2");
                Wait(() => WELNEVIK.GameState == GameState.Menu);
                Assert.Equal(MenuState.Main, Page());

                Press("b");
                ToMainMenu();
                StartGame(0);
                // The next game starts over: its first round has three pads and scores 150.
                Assert.Equal(3, PlayRound().Count);
                Assert.Equal(150, Field<int>(typeof(WELNEVIK), "points"));
                Lose();
            }
            finally
            {
                WELNEVIK.GameSpeed = 5;
            }
        }

        [Fact]
        public void E5_TitleMusicFadesOutInPlayAndComesBackOnTheMenus()
        {
            // The title sound is three seconds long: the music loops past its end.
            ToMainMenu();
            // Four seconds outlast the three-second sound, yet it still plays at music level 7,
            // which is volume 0.7.
            Thread.Sleep(4000);
            Assert.True(WELNEVIK.TitleMusic.Playing);
            Assert.Equal(0.7f, WELNEVIK.TitleMusic.Volume, 3);
            StartGame(0);
            // In play the volume fades to 0 and the sound stops; losing starts it again at 0.7.
            Wait(() => !WELNEVIK.TitleMusic.Playing && WELNEVIK.TitleMusic.Volume == 0f);
            Lose();
            Assert.True(WELNEVIK.TitleMusic.Playing);
            Assert.Equal(0.7f, WELNEVIK.TitleMusic.Volume, 3);
        }
    }
}
