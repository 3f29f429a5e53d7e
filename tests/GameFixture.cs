using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace WELNEVIK.Tests
{
    /// <summary>
    /// Runs the game once for the whole test run, the way Main does, on a thread of its own, with
    /// its saves in a temporary folder, its message boxes answered through standard input and its
    /// output captured.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public readonly string Saves = Path.Combine(Path.GetTempPath(), "welnevik-tests-" + Guid.NewGuid().ToString("N"));
        public readonly BlockingCollection<string> Answers = new BlockingCollection<string>();
        public readonly StringWriter Output = new StringWriter();
        public readonly TextWriter Out;
        public readonly string Window;
        readonly Thread thread;

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("WELNEVIK_STORAGE", Saves);
            Out = TextWriter.Synchronized(Output);
            Console.SetOut(Out);
            Console.SetIn(new AnswerReader(Answers));

            thread = new Thread(() => WELNEVIK.Main(new string[0]));
            thread.Start();
            GameTests.Wait(() => WELNEVIK.Gametime > 30, 60);

            // A frame here runs several updates back to back, all with the same input, and a slow
            // one up to 30; capped at 8, a key held over two frames stays within the menu's input
            // lock, which reads the pad again on the 17th update.
            WELNEVIK.Game.MaxElapsedTime = TimeSpan.FromTicks(WELNEVIK.Game.TargetElapsedTime.Ticks * 8);
            Window = Xdotool("search --sync --onlyvisible --pid " + Environment.ProcessId).Split('\n')[0];
        }

        public bool Running
        {
            get { return thread.IsAlive; }
        }

        public static string Xdotool(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true }))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text.Trim();
            }
        }

        public void Dispose()
        {
            if (thread.IsAlive)
            {
                WELNEVIK.Game.Exit();
                thread.Join(10000);
            }
        }

        class AnswerReader : TextReader
        {
            readonly BlockingCollection<string> lines;

            public AnswerReader(BlockingCollection<string> lines)
            {
                this.lines = lines;
            }

            public override string ReadLine()
            {
                return lines.Take();
            }
        }
    }

    /// <summary>
    /// Runs the tests in the order of their names: they share one running game.
    /// </summary>
    public class ByName : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// Helpers that play the running game as a player at this machine does.
    /// </summary>
    [TestCaseOrderer("WELNEVIK.Tests.ByName", "WELNEVIK.Tests")]
    public partial class GameTests : IClassFixture<GameFixture>
    {
        readonly GameFixture game;

        public GameTests(GameFixture game)
        {
            this.game = game;
            lock (game.Out)
            {
                game.Output.GetStringBuilder().Clear();
            }
        }

        internal static void Wait(Func<bool> condition, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out on " + WELNEVIK.GameState + ", " + Page() + ", " + Sequence() + ", frame " + WELNEVIK.Gametime);
                Thread.Sleep(5);
            }
        }

        static void Frames(int count)
        {
            int end = WELNEVIK.Gametime + count;
            Wait(() => WELNEVIK.Gametime >= end);
        }

        /// <summary>
        /// Holds each key only until the game has read the keyboard once, so the controller
        /// stand-in holds its button for one frame's updates, shorter than the menu's input lock;
        /// then waits the lock out.
        /// </summary>
        void Press(params string[] keys)
        {
            foreach (string key in keys)
            {
                GameFixture.Xdotool("windowfocus " + game.Window);
                GameFixture.Xdotool("keydown " + key);
                Wait(KeyHeld);
                GameFixture.Xdotool("keyup " + key);
                Frames(16);
            }
        }

        /// <summary>
        /// Whether the game's keyboard holds a key; the game thread may change it while it is read.
        /// </summary>
        static bool KeyHeld()
        {
            try
            {
                return Keyboard.GetState().GetPressedKeyCount() > 0;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// What the game wrote since the test began.
        /// </summary>
        string Output()
        {
            lock (game.Out)
            {
                return game.Output.ToString();
            }
        }

        /// <summary>
        /// Waits for a message box holding the text, then answers it with the line.
        /// </summary>
        void Answer(string text, string line)
        {
            Wait(() => Guide.IsVisible && Output().Contains(text));
            game.Answers.Add(line);
            Wait(() => !Guide.IsVisible);
            Frames(2);
        }

        static T Field<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        static MenuState Page()
        {
            return Field<MenuState>(typeof(Menu), "state");
        }

        static int Row()
        {
            return Field<int>(typeof(Menu), "cselection");
        }

        static SequenceState Sequence()
        {
            return Field<SequenceState>(typeof(WELNEVIK), "sequence_state");
        }

        /// <summary>
        /// From any menu page or the title, to the main menu's first row.
        /// </summary>
        void ToMainMenu()
        {
            while (WELNEVIK.GameState == GameState.Menu)
            {
                Press("b");
            }
            Press("Return");
            Assert.Equal(MenuState.Main, Page());
        }

        /// <summary>
        /// From the main menu's first row, starts a game in the mode on that row of the mode page.
        /// </summary>
        void StartGame(int modeRow)
        {
            Press("a");
            for (int i = 0; i < modeRow; i++)
            {
                Press("Down");
            }
            Press("a");
            Wait(() => WELNEVIK.GameState == GameState.Play);
        }

        /// <summary>
        /// Presses Start until the demonstration runs, sees it light the pads, and returns the
        /// sequence as the keys that answer it.
        /// </summary>
        List<string> Watch()
        {
            Wait(() => Sequence() == SequenceState.Start || Sequence() == SequenceState.Next);
            while (Sequence() == SequenceState.Start || Sequence() == SequenceState.Next)
            {
                Press("Return");
            }
            bool lit = false;
            Wait(() =>
            {
                lit |= WELNEVIK.Blue || WELNEVIK.Yellow || WELNEVIK.Red || WELNEVIK.Green;
                return Sequence() == SequenceState.Imitate;
            });
            Assert.True(lit);
            return Field<List<int>>(typeof(WELNEVIK), "queue").Select(color => new[] { "x", "y", "b", "a" }[color]).ToList();
        }

        /// <summary>
        /// Plays one round back correctly and returns the colours it showed.
        /// </summary>
        List<string> PlayRound()
        {
            List<string> seen = Watch();
            Press(seen.ToArray());
            Wait(() => Sequence() == SequenceState.Next);
            return seen;
        }

        /// <summary>
        /// Ends the game with a wrong button on a new round, waits for the high-score page and
        /// tells whether the screen flashed on the way.
        /// </summary>
        bool Lose()
        {
            List<string> seen = Watch();
            Press(new[] { "a", "b", "x", "y" }.First(k => k != seen[0]));
            bool flashed = false;
            Wait(() =>
            {
                flashed |= Field<bool>(typeof(WELNEVIK), "flashing");
                return WELNEVIK.GameState == GameState.Menu && Page() == MenuState.Highscore;
            });
            return flashed;
        }

        /// <summary>
        /// The gamer whose avatar the game loaded; null for a random one.
        /// </summary>
        static string AvatarOwner()
        {
            object description = Field<object>(typeof(WELNEVIK), "avatarDescription");
            return (string)description.GetType().GetField("gamertag", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(description);
        }

        string SaveFile()
        {
            return Directory.GetFiles(game.Saves, "Configuration", SearchOption.AllDirectories).Single();
        }
    }
}
