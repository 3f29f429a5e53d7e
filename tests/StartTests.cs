/*
 * Checks the game as it starts, before any other test changes it: default settings, two empty
 * score tables of ten entries, nothing written to storage, and the title screen's keys.
 */
using System.IO;
using Xunit;

namespace WELNEVIK.Tests
{
    /// <summary>
    /// The game starts on its title screen with its settings loaded.
    /// </summary>
    public partial class GameTests
    {
        [Fact]
        public void A1_FirstStartWithAnEmptyFolderHasTheDefaults()
        {
            Assert.Equal(7, WELNEVIK.Music);
            Assert.Equal(7, WELNEVIK.SoundFX);
            Assert.Equal(5, WELNEVIK.GameSpeed);
            foreach (Highscore[] table in new[] { WELNEVIK.High_Random, WELNEVIK.High_Constructive })
            {
                Assert.Equal(10, table.Length);
                Assert.All(table, entry => Assert.Equal(("Empty", 0), (entry.name, entry.points)));
            }
            // Loading the defaults from an empty folder writes no file anywhere under it.
            Assert.Empty(Directory.GetFiles(game.Saves, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void A2_TitleEnterOpensTheMainMenuAndBGoesBack()
        {
            Assert.Equal(GameState.Title, WELNEVIK.GameState);
            Press("Return");
            Assert.Equal(GameState.Menu, WELNEVIK.GameState);
            Assert.Equal(MenuState.Main, Page());
            Press("b");
            Assert.Equal(GameState.Title, WELNEVIK.GameState);
        }
    }
}
