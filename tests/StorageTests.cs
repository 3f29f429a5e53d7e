/*
 * Checks that settings and high scores go through the storage folder and come back. Changes made
 * in the menus or through SetHighscore are saved, LoadGameData reads them back, and an unusable
 * folder or an unreadable file falls back to the defaults. Each test leaves the save holding the
 * defaults or empty tables for the tests that follow.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WELNEVIK.Tests
{
    /// <summary>
    /// Settings and high scores saved to and loaded from the storage folder.
    /// </summary>
    public partial class GameTests
    {
        [Fact]
        public void D1_OptionsLeftWithMainMenuOrBAreSavedAndLoadedByTheNextStart()
        {
            ToMainMenu();
            // Music goes up to 8 and sound down to 6, and the page is left by its main menu row;
            // setting Music to 1 before reloading shows the values come from the file.
            Press("Down", "Down", "Down", "Down", "a", "Right", "Down", "Left", "Down", "Down", "a");
            Assert.Equal(MenuState.Main, Page());
            WELNEVIK.Music = 1;
            WELNEVIK.Storage.LoadGameData();
            Assert.Equal((8, 6, 5), (WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed));

            // Undoing both changes and leaving with b saves 7, 7 and 5 again.
            Press("Down", "Down", "Down", "Down", "a", "Left", "Down", "Right", "b");
            Assert.Equal(MenuState.Main, Page());
            WELNEVIK.Music = 1;
            WELNEVIK.Storage.LoadGameData();
            Assert.Equal((7, 7, 5), (WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed));
        }

        [Fact]
        public void D2_ScoresGoIntoTheirTableHighestFirstTenKeptAndAreSaved()
        {
            int[] scores = { 300, 50, 1100, 700, 250, 900, 100, 500, 1000, 150, 200 };
            foreach (int score in scores)
            {
                WELNEVIK.SetHighscore(GameMode.Random, score);
            }
            // The table keeps the ten highest scores, largest first, so 50 drops out, and a score
            // of 0 changes nothing.
            WELNEVIK.SetHighscore(GameMode.Random, 0);
            int[] expected = scores.OrderByDescending(s => s).Take(10).ToArray();
            Assert.Equal(expected, WELNEVIK.High_Random.Select(h => h.points));
            Assert.All(WELNEVIK.High_Constructive, h => Assert.Equal(0, h.points));

            // A fresh Gamedata's random table is empty, so reloading shows the scores came from
            // the save.
            WELNEVIK.High_Random = new Gamedata().random;
            WELNEVIK.Storage.LoadGameData();
            Assert.Equal(expected, WELNEVIK.High_Random.Select(h => h.points));

            // The empty table is saved back so that later tests start without these scores.
            WELNEVIK.High_Random = new Gamedata().random;
            WELNEVIK.Storage.SaveGameData(WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
        }

        [Fact]
        public void D3_AnUnusableFolderWarnsRetriesAndGoesOnWithDefaultsWritingNothing()
        {
            string file = SaveFile();
            string saved = File.ReadAllText(file);
            WELNEVIK.Music = 3;
            try
            {
                // A path under the save file cannot be a folder; the first answer retries and the
                // second gives up.
                Environment.SetEnvironmentVariable("WELNEVIK_STORAGE", Path.Combine(file, "folder"));
                WELNEVIK.Storage.Status = Storage.State.None;
                WELNEVIK.Storage.SelectDevice();
                Answer("You did not select a valid title storage device", "1");
                Answer("You did not select a valid title storage device", "2");
                Wait(() => WELNEVIK.Storage.Status == Storage.State.Invalid);
                // Giving up leaves the default music, not the 3 set before.
                Assert.Equal(7, WELNEVIK.Music);

                WELNEVIK.Storage.SaveGameData(9, 9, 9, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
                // With no usable device the save writes nothing, and the old file is unchanged.
                Assert.Equal(saved, File.ReadAllText(file));
            }
            finally
            {
                // The real folder is set back and selected again for the tests that follow.
                Environment.SetEnvironmentVariable("WELNEVIK_STORAGE", game.Saves);
                WELNEVIK.Storage.Status = Storage.State.None;
                WELNEVIK.Storage.SelectDevice();
                Wait(() => WELNEVIK.Storage.Status == Storage.State.Valid);
            }
        }

        [Fact]
        public void D4_AnUnreadableSaveFileGivesTheDefaults()
        {
            WELNEVIK.Storage.SaveGameData(2, 3, 4, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
            // The unreadable file loads as 7, 7 and 5 rather than the saved 2, 3 and 4, and saving
            // those defaults then replaces it.
            File.WriteAllText(SaveFile(), "not a save");
            WELNEVIK.Storage.LoadGameData();
            Assert.Equal((7, 7, 5), (WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed));
            WELNEVIK.Storage.SaveGameData(WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
        }
    }
}
