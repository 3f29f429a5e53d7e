/*
 * Runs the menu screens of a gamepad-driven game as one DrawableGameComponent that draws and reads
 * input only while WELNEVIK.GameState is Menu. All page data is static. SetMenuState picks the
 * page, rebuilds the row labels in texts and the grey flags in colors, and puts the cursor back on
 * row 0. Update then moves the cursor, changes settings, switches pages or starts a game, and Draw
 * lays the rows out in a fixed coordinate space scaled by WELNEVIK.Scale. Every accepted press
 * calls Lock, and input is ignored until WELNEVIK.Gametime has moved more than 14 past it. Row
 * order in SetMenuState and the A-button cases in Update are matched by index, so the two must
 * change together, separately for trial and full mode.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace WELNEVIK
{
    /// <summary>
    /// Only one instance exists. The constructor is private, so other code gets the instance
    /// through Create, while the static members (SetMenuState, Lock, the Show methods) can be
    /// called without it.
    /// </summary>
    public class Menu : DrawableGameComponent
    {
        /// <summary>
        /// Created in LoadContent; Draw uses it without a null check, so content must be loaded
        /// before the first menu frame is drawn.
        /// </summary>
        SpriteBatch batch;
        /// <summary>
        /// Background title art, the empty slider frame, one slider segment, and the full-screen
        /// high score board, all loaded in LoadContent.
        /// </summary>
        Texture2D
             gfxtitle,
             gfxbar,
             gfxfill,
             gfxhighscore;

        /// <summary>
        /// Holds the single instance that Create hands out.
        /// </summary>
        static Menu
            menu;

        /// <summary>
        /// Current page; SetMenuState writes it in the same call that rebuilds texts, and both Draw
        /// and Update branch on it.
        /// </summary>
        static MenuState
            state;

        /// <summary>
        /// Trial flag as seen at the end of the previous Update, so Update can detect the moment
        /// trial mode turns off and rebuild the current page.
        /// </summary>
        static bool
            wastrial;

        /// <summary>
        /// cselection indexes texts; SetMenuState resets it to 0 and Up/Down wrap it within
        /// texts.Length. tab picks the high score table: 0 shows High_Random and any other value
        /// shows High_Constructive.
        /// </summary>
        static int
            cselection, tab;

        /// <summary>
        /// texts holds the selectable rows of the current page and starts null, so SetMenuState
        /// must run before the first menu Draw or Update. howto holds the fixed help lines for the
        /// Howto page.
        /// </summary>
        static String[]
            howto, texts;

        /// <summary>
        /// A true entry draws that row grey unless it is selected. The Highscore page does not
        /// allocate this array, and its Draw branch never reads it.
        /// </summary>
        static bool[]
            colors;

        /// <summary>
        /// WELNEVIK.Gametime recorded by the last Lock; Update compares against it to decide when
        /// to unlock.
        /// </summary>
        static int
            timer;

        /// <summary>
        /// While true, Update skips all input handling, so one press cannot act on several frames
        /// in a row.
        /// </summary>
        static bool
            locked;

        /// <summary>
        /// Registers with WELNEVIK.Game through the base constructor and builds the help text once.
        /// The trial flag is sampled here so the first Update has a baseline to compare against.
        /// </summary>
        Menu()
            : base(WELNEVIK.Game)
        {
            InitHowto();
            wastrial = Guide.IsTrialMode;
        }

        /// <summary>
        /// Lazily creates the single instance on the first call and returns the same object on
        /// every later call.
        /// </summary>
        public static Menu Create()
        {
            if (menu == null)
            {
                menu = new Menu();
            }

            return menu;
        }

        /// <summary>
        /// Builds the sprite batch and loads the four textures through the shared content manager
        /// of WELNEVIK.Game; Draw depends on all of them.
        /// </summary>
        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxtitle = WELNEVIK.Game.Content.Load<Texture2D>("images/title_menu");
            gfxbar = WELNEVIK.Game.Content.Load<Texture2D>("images/bar");
            gfxfill = WELNEVIK.Game.Content.Load<Texture2D>("images/bar_fill");
            gfxhighscore = WELNEVIK.Game.Content.Load<Texture2D>("images/highscore_board");
        }

        /// <summary>
        /// Fills the seven help lines. It runs only from the constructor, so howto is never rebuilt
        /// when trial mode ends. Both branches currently produce the same lines.
        /// </summary>
        private void InitHowto()
        {
            if (Guide.IsTrialMode)
            {
                howto = new string[7];
                howto[0] = "HOW TO PLAY";
                howto[1] = "";
                howto[2] = "COLOR SENSE TESTS AND IMPROVES YOUR MEMORY SKILLS.";
                howto[3] = "THE DEVICE IS LIGHTING VARIOUS BUTTONS IN A RANDOM";
                howto[4] = "OR CONSTRUCTIVE ORDER. YOUR GOAL IS TO REPRODUCE";
                howto[5] = "THE PATTERNS BY PRESSING THE COLORED BUTTONS ON";
                howto[6] = "YOUR CONTROLLER.";
            }
            else
            {
                howto = new string[7];
                howto[0] = "HOW TO PLAY";
                howto[1] = "";
                howto[2] = "COLOR SENSE TESTS AND IMPROVES YOUR MEMORY SKILLS.";
                howto[3] = "THE DEVICE IS LIGHTING VARIOUS BUTTONS IN A RANDOM";
                howto[4] = "OR CONSTRUCTIVE ORDER. YOUR GOAL IS TO REPRODUCE";
                howto[5] = "THE PATTERNS BY PRESSING THE COLORED BUTTONS ON";
                howto[6] = "YOUR CONTROLLER.";
            }
        }

        /// <summary>
        /// Draws only while the game is in the Menu state. The title image goes first, then the
        /// rows of the current page, each row centred horizontally with a fixed offset per page.
        /// </summary>
        public override void Draw(GameTime time)
        {
            if (WELNEVIK.GameState == GameState.Menu)
            {
                // Draw
                batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(WELNEVIK.Scale));

                batch.Draw(gfxtitle, Vector2.Zero, Color.White);

                if (WELNEVIK.GameState == GameState.Menu)
                {
                    // The Howto page shows its texts rows (only MAIN MENU) plus the help block
                    // above them.
                    if (state == MenuState.Howto)
                    {
                        for (int i = 0; i < texts.Length; i++)
                        {
                            if (i == cselection)
                            {
                                // Vertical centring: y = 790 - (n - 1) * 30 + i * 60. With the
                                // single MAIN MENU row, n = 1 and the row sits at y 790. x centres
                                // the string on half of WELNEVIK.Resolution.X.
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f), (790 - (texts.Length - 1) * 30) + i * 60), Color.Yellow);
                            }
                            else
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f), (790 - (texts.Length - 1) * 30) + i * 60), Color.White);
                            }
                        }

                        for (int i = 0; i < howto.Length; i++)
                        {
                            if (howto[i] != null)
                            {
                                if (i == 0)
                                {
                                    batch.DrawString(WELNEVIK.FontAirline45,  howto[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString( howto[i]).X * 0.5f), (650 - (howto.Length - 1) * 30) + i * 38), Color.White);
                                }
                                else
                                {
                                    batch.DrawString(WELNEVIK.FontAirline30,  howto[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline30.MeasureString( howto[i]).X * 0.5f), (650 - (howto.Length - 1) * 30) + i * 38), Color.LightGray);
                                }
                            }
                        }
                    }
                    else if (state == MenuState.Options)
                    {
                        // Options rows are shifted 404 left of centre and spaced 135 apart from
                        // 545 - 3 * 30 = 455, giving y 455, 590, 725 and 860 for the four rows.
                        for (int i = 0; i < texts.Length; i++)
                        {
                            if (i == cselection)
                            {
                                // The selection check comes first, so a selected row is yellow
                                // even if its colors flag would make it grey.
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f)-404, (545 - (texts.Length - 1) * 30) + i * 135), Color.Yellow);
                            }
                            else if (colors[i])
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f) - 404, (545 - (texts.Length - 1) * 30) + i * 135), Color.Gray);
                            }
                            else
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f) - 404, (545 - (texts.Length - 1) * 30) + i * 135), Color.White);
                            }

                            // Rows 0 to 2 each get a slider. The frame is drawn at x 343, and the
                            // segments start 3 units further in on both axes.
                            if (i == 0)
                            {
                                batch.Draw(gfxbar, new Vector2(343, 518), Color.White);
                                // One segment per volume step, 44 apart. At the maximum value of
                                // 10, the last segment sits at x 346 + 9 * 44 = 742.
                                for (int j = 0; j < WELNEVIK.Music; j++)
                                {
                                    batch.Draw(gfxfill, new Vector2(346 + j * 44, 521), Color.White);
                                }
                            }
                            else if (i == 1)
                            {
                                batch.Draw(gfxbar, new Vector2(343, 658), Color.White);
                                for (int j = 0; j < WELNEVIK.SoundFX; j++)
                                {
                                    batch.Draw(gfxfill, new Vector2(346 + j * 44, 661), Color.White);
                                }
                            }
                            else if (i == 2)
                            {
                                batch.Draw(gfxbar, new Vector2(343, 798), Color.White);
                                // Same slider as music and sound, but its value never drops below
                                // 1 because of the lower bound kept in Update.
                                for (int j = 0; j < WELNEVIK.GameSpeed; j++)
                                {
                                    batch.Draw(gfxfill, new Vector2(346 + j * 44, 801), Color.White);
                                }
                            }
                        }
                    }
                    else if (state == MenuState.Highscore)
                    {
                        // The board image covers the whole screen over the title. The header shows
                        // texts[tab], so tab doubles as the index of the header row.
                        batch.Draw(gfxhighscore, Vector2.Zero, Color.White);
                        batch.DrawString(WELNEVIK.FontAirline45, texts[tab], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[tab]).X * 0.5f), 102), Color.Yellow);
                        // Always draws exactly 10 entries, so both high score tables need at least
                        // 10 elements. Rows start at y 196 and step 72, so row 9 lands at 844.
                        for (int i = 0; i < 10; i++)
                        {
                            if (tab == 0)
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, WELNEVIK.High_Random[i].name, new Vector2(295, 196 + i * 72), Color.White);
                                // Scores are right-aligned: subtracting the measured width from
                                // 1627 makes every number end at x 1627.
                                batch.DrawString(WELNEVIK.FontAirline45, WELNEVIK.High_Random[i].points.ToString(), new Vector2(1627 - WELNEVIK.FontAirline45.MeasureString(WELNEVIK.High_Random[i].points.ToString()).X, 196 + i * 72), Color.White);
                            }
                            else
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, WELNEVIK.High_Constructive[i].name, new Vector2(295, 196 + i * 72), Color.White);
                                batch.DrawString(WELNEVIK.FontAirline45, WELNEVIK.High_Constructive[i].points.ToString(), new Vector2(1627 - WELNEVIK.FontAirline45.MeasureString(WELNEVIK.High_Constructive[i].points.ToString()).X, 196 + i * 72), Color.White);
                            }
                        }
                    }
                    else
                    {
                        // Main, Mode, Game and Ended share this layout: 382 left of centre, spaced
                        // 65 apart. The trial main menu has 7 rows and starts at 630 - 6 * 30 =
                        // 450. The full menu has 6 rows and starts at 480.
                        for (int i = 0; i < texts.Length; i++)
                        {
                            if (i == cselection)
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f) -382, (630 - (texts.Length - 1) * 30) + i * 65), Color.Yellow);
                            }
                            else if (colors[i])
                            {
                                // Only the Mode page in trial sets a flag (on CONSTRUCTIVE MODE),
                                // so that row is drawn grey to show it is unavailable.
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f) -382, (630 - (texts.Length - 1) * 30) + i * 65), Color.Gray);
                            }
                            else
                            {
                                batch.DrawString(WELNEVIK.FontAirline45, texts[i], new Vector2((WELNEVIK.Resolution.X / 2 - WELNEVIK.FontAirline45.MeasureString(texts[i]).X * 0.5f) -382, (630 - (texts.Length - 1) * 30) + i * 65), Color.White);
                            }
                        }
                    }

                    batch.End();
                }

                // Called inside the Menu check, so child drawing also stops outside the menu.
                base.Draw(time);
            }
        }

        /// <summary>
        /// Handles at most one menu action per frame, then manages the unlock timer and the
        /// trial-to-full switch. All of this happens only in the Menu state, but base.Update always
        /// runs.
        /// </summary>
        public override void Update(GameTime time)
        {
            if (WELNEVIK.GameState == GameState.Menu)
            {
                // Input
                if (WELNEVIK.GameState == GameState.Menu && !locked)
                {
                    // All six directions are polled every frame, but the else-if chain below acts
                    // on only one, in this priority: up, down, right, left, A, B. Holding Up and A
                    // together only moves the cursor.
                    PlayerIndex? up = Up();
                    PlayerIndex? down = Down();
                    PlayerIndex? right = Right();
                    PlayerIndex? left = Left();
                    PlayerIndex? a = A();
                    PlayerIndex? b = B();
                    if (up.HasValue)
                    {
                        // Wraps around: pressing Up on row 0 of the 6-row full main menu moves the
                        // cursor to row 5.
                        if (cselection > 0)
                        {
                            cselection--;

                        }
                        else
                        {
                            cselection = texts.Length - 1;
                        }

                        // The lock is set on every page, even though the click sound below plays
                        // only on some pages.
                        Lock();
                        // Howto, Highscore, Game and Ended move the cursor silently.
                        if (state == MenuState.Main || state == MenuState.Mode || state == MenuState.Options)
                        {

                            Soundbox.Play("click");
                        }
                    }
                    else if (down.HasValue)
                    {
                        // Wraps around: pressing Down on the last row returns the cursor to row 0.
                        if (cselection < texts.Length - 1)
                        {
                            cselection++;
                        }
                        else
                        {
                            cselection = 0;
                        }

                        Lock();
                        if (state == MenuState.Main || state == MenuState.Mode || state == MenuState.Options)
                        {

                            Soundbox.Play("click");
                        }
                    }
                    else if (right.HasValue)
                    {
                        // Right raises the setting under the cursor on the Options page and flips
                        // the table tab on the Highscore page; other pages ignore it.
                        switch (state)
                        {
                            case MenuState.Options:
                                {
                                    switch (cselection)
                                    {
                                        case 0:
                                            // Settings stop at 10, which matches the ten slider
                                            // segments Draw can show. At the cap nothing happens
                                            // and no lock is set, so the next frame polls again.
                                            if (WELNEVIK.Music < 10)
                                            {
                                                WELNEVIK.Music += 1;
                                                // Only music is pushed to the player immediately;
                                                // sound effect volume and game speed are just stored
                                                // here.
                                                WELNEVIK.SetMusicVolume(WELNEVIK.Music);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                            }
                                            break;
                                        case 1:
                                            if (WELNEVIK.SoundFX < 10)
                                            {
                                                WELNEVIK.SoundFX += 1;
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                            }
                                            break;
                                        case 2:
                                            if (WELNEVIK.GameSpeed < 10)
                                            {
                                                WELNEVIK.GameSpeed += 1;
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                            }
                                            break;
                                    }
                                }
                                break;
                            case MenuState.Highscore:
                                {
                                    // With only two tables, Right and Left both simply swap tab
                                    // between 0 and 1.
                                    if (tab == 0)
                                    {
                                        tab = 1;
                                        Soundbox.Play("click", -1f);
                                        Lock();
                                    }
                                    else
                                    {
                                        tab = 0;
                                        Soundbox.Play("click", -1f);
                                        Lock();
                                    }
                                }
                                break;
                            default: break;
                        }
                    }
                    else if (left.HasValue)
                    {
                        switch (state)
                        {
                            case MenuState.Options:
                                {
                                    switch (cselection)
                                    {
                                        case 0:
                                            // Music and sound effects can reach 0. Game speed
                                            // stops at 1 in case 2 below.
                                            if (WELNEVIK.Music > 0)
                                            {
                                                WELNEVIK.Music -= 1;
                                                WELNEVIK.SetMusicVolume(WELNEVIK.Music);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                            }
                                            break;
                                        case 1:
                                            if (WELNEVIK.SoundFX > 0)
                                            {
                                                WELNEVIK.SoundFX -= 1;
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                            }
                                            break;
                                        case 2:
                                            if (WELNEVIK.GameSpeed > 1)
                                            {
                                                WELNEVIK.GameSpeed -= 1;
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                            }
                                            break;
                                    }
                                }
                                break;
                            case MenuState.Highscore:
                                {
                                    if (tab == 1)
                                    {
                                        tab = 0;
                                        Soundbox.Play("click", -1f);
                                        Lock();
                                    }
                                    else
                                    {
                                        tab = 1;
                                        Soundbox.Play("click", -1f);
                                        Lock();
                                    }
                                }
                                break;
                            default: break;
                        }
                    }
                    else if (a.HasValue)
                    {
                        // The pad that pressed A becomes the current player before any action
                        // runs, so a game started from here belongs to that pad.
                        WELNEVIK.CurrentPlayerIndex = a.Value;
                        switch (state)
                        {
                            case MenuState.Main:
                                {
                                    // Case numbers follow the trial main menu rows built in
                                    // SetMenuState: NEW GAME, PURCHASE, HIGHSCORE, HOW TO PLAY,
                                    // OPTIONS, TELL A FRIEND, EXIT.
                                    if (Guide.IsTrialMode)
                                    {
                                        switch (cselection)
                                        {
                                            case 0:
                                                SetMenuState(MenuState.Mode);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 1:
                                                Tools.Purchase(a.Value);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 2:
                                                SetMenuState(MenuState.Highscore);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 3:
                                                SetMenuState(MenuState.Howto);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 4:
                                                SetMenuState(MenuState.Options);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 5:
                                                Tools.TellFriend(a.Value);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            // In trial, EXIT does not quit straight away. It shows
                                            // a two-choice message whose options carry
                                            // WELNEVIK.Purchase and ExitGame as their actions.
                                            case 6:
                                                MessageBoxIcon msgictrial = MessageBoxIcon.None;
                                                string msgcon = "Would you like to unlock the full game for only 80 MP now ?";

                                                List<MessagingOption> opttrial = new List<MessagingOption>();
                                                opttrial.Add(new MessagingOption("Yes. Unlock the full game.", WELNEVIK.Purchase));
                                                opttrial.Add(new MessagingOption("No. Exit the demo game.", ExitGame));
                                                Messaging.Show(msgictrial, msgcon, opttrial);

                                                Lock();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Full-mode rows have no PURCHASE, so every option after
                                        // NEW GAME sits one index lower than in trial.
                                        switch (cselection)
                                        {
                                            case 0:
                                                SetMenuState(MenuState.Mode);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 1:
                                                SetMenuState(MenuState.Highscore);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 2:
                                                SetMenuState(MenuState.Howto);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 3:
                                                SetMenuState(MenuState.Options);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 4:
                                                Tools.TellFriend(a.Value);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 5:
                                                // Settings and high scores are saved inside ExitGame
                                                // before the game exits; the click and lock after it
                                                // still run in this frame.
                                                ExitGame();
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                        }
                                    }
                                }
                                break;
                            case MenuState.Mode:
                                {
                                    if (Guide.IsTrialMode)
                                    {
                                        switch (cselection)
                                        {
                                            // Starting a game plays no click. The title music fade
                                            // flag is set after WELNEVIK.Start has been called.
                                            case 0:
                                                WELNEVIK.Start(a.Value, GameMode.Random);
                                                Lock();
                                                WELNEVIK.TitleMusicFadeOut = true;
                                                break;
                                            case 1:
                                                // CONSTRUCTIVE MODE is shown grey in trial and
                                                // answers with a purchase prompt instead of
                                                // starting. Any exception while building or showing
                                                // the prompt is swallowed, and the menu still locks.
                                                try
                                                {
                                                    MessageBoxIcon msgictrial = MessageBoxIcon.None;
                                                    string msgcon = "This mode isn't available in the demo version. Do you like to purchase the game (only 80 MP) ?";

                                                    List<MessagingOption> opttrial = new List<MessagingOption>();
                                                    opttrial.Add(new MessagingOption("Purchase", WELNEVIK.Purchase));
                                                    opttrial.Add(new MessagingOption("Continue", null));
                                                    Messaging.Show(msgictrial, msgcon, opttrial);
                                                }
                                                catch { }
                                                Lock();
                                                break;
                                            case 2:
                                                SetMenuState(MenuState.Main);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (cselection)
                                        {
                                            case 0:
                                                WELNEVIK.Start(a.Value, GameMode.Random);
                                                Lock();
                                                WELNEVIK.TitleMusicFadeOut = true;
                                                break;
                                            case 1:
                                                WELNEVIK.Start(a.Value, GameMode.Constructive);
                                                Lock();
                                                WELNEVIK.TitleMusicFadeOut = true;
                                                break;
                                            case 2:
                                                SetMenuState(MenuState.Main);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                        }
                                    }
                                }
                                break;
                            case MenuState.Options:
                                {
                                    // On the Options page, A acts only on MAIN MENU (row 3). The
                                    // slider rows react to Left and Right instead.
                                    if (cselection == 3)
                                    {

                                        SetMenuState(MenuState.Main);
                                        Soundbox.Play("click", -1f);
                                        // Leaving Options writes the current music, sound, speed
                                        // and both high score tables to storage. The B path below
                                        // does the same, so both ways out keep the settings.
                                        WELNEVIK.Storage.SaveGameData(WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
                                        Lock();
                                    }
                                }
                                break;
                            case MenuState.Howto:
                                {
                                    SetMenuState(MenuState.Main);
                                    Soundbox.Play("click", -1f);
                                    Lock();
                                }
                                break;
                            // The Game and Ended pages build their rows in SetMenuState. The A
                            // cases here follow those rows; CONTINUE and RESTART only click.
                            case MenuState.Game:
                                {
                                    // In trial, PURCHASE is row 3 and MAIN MENU is row 4. LEAVE
                                    // (row 2) opens the Highscore page in both modes.
                                    if (Guide.IsTrialMode)
                                    {
                                        switch (cselection)
                                        {
                                            case 0:
                                            case 1:
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 3:
                                                Tools.Purchase(a.Value);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 2:
                                                SetMenuState(MenuState.Highscore);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 4:
                                                SetMenuState(MenuState.Main);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        switch (cselection)
                                        {
                                            case 0:
                                            case 1:
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 2:
                                                SetMenuState(MenuState.Highscore);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                            case 3:
                                                SetMenuState(MenuState.Main);
                                                Soundbox.Play("click", -1f);
                                                Lock();
                                                break;
                                        }
                                    }
                                }
                                break;
                            // Rows follow the Ended page: RESTART plays a click only, and MAIN
                            // MENU returns to the main page.
                            case MenuState.Ended:
                                {
                                    switch (cselection)
                                    {
                                        case 0:
                                            Soundbox.Play("click", -1f);
                                            Lock();
                                            break;
                                        case 1:
                                            SetMenuState(MenuState.Main);
                                            Soundbox.Play("click", -1f);
                                            Lock();
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    else if (b.HasValue)
                    {
                        // B steps back one level. From the main page it leaves the menu for the
                        // Title state. Ended has no B case, so B does nothing there.
                        switch (state)
                        {
                            case MenuState.Main:
                                {
                                    // Changes only the game state; the menu page stays Main, so
                                    // coming back shows the main page with the old cursor
                                    // position.
                                    WELNEVIK.GameState = GameState.Title;
                                    Soundbox.Play("click", -1f);
                                    Lock();
                                }
                                break;
                            case MenuState.Options:
                                {
                                    SetMenuState(MenuState.Main);
                                    Soundbox.Play("click", -1f);
                                    WELNEVIK.Storage.SaveGameData(WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
                                    Lock();
                                }
                                break;
                            case MenuState.Mode:
                                {
                                    SetMenuState(MenuState.Main);
                                    Soundbox.Play("click", -1f);
                                    Lock();
                                }
                                break;
                            case MenuState.Howto:
                                {
                                    SetMenuState(MenuState.Main);
                                    Soundbox.Play("click", -1f);
                                    Lock();
                                }
                                break;
                            case MenuState.Highscore:
                                {
                                    SetMenuState(MenuState.Main);
                                    Soundbox.Play("click", -1f);
                                    Lock();
                                }
                                break;
                            case MenuState.Game:
                                {
                                    // On the Game page, B just clicks and locks without changing
                                    // page.
                                    Soundbox.Play("click", -1f);
                                    Lock();
                                }
                                break;
                        }
                    }
                }

                // Unlock
                if (WELNEVIK.Gametime - timer > 14)
                {
                    // Unlocks once more than 14 WELNEVIK.Gametime units have passed since Lock.
                    // For example, a lock at 100 lasts until Gametime reaches 115. The check runs
                    // even while already unlocked, which has no effect.
                    Unlock();
                }

                // Menu Update
                if (WELNEVIK.GameState == GameState.Menu)
                {
                    // When a purchase turns trial mode off while the menu is open, the current
                    // page is rebuilt without its trial rows. The cursor goes back to row 0,
                    // because the old index may no longer exist.
                    if (wastrial == true && !Guide.IsTrialMode)
                    {
                        SetMenuState(state);
                    }
                }

                // Updated every menu frame so the switch is detected only once.
                wastrial = Guide.IsTrialMode;
            }

            base.Update(time);
        }

        /// <summary>
        /// Public so other screens can also block menu input for a moment after opening the menu,
        /// as the Show methods do.
        /// </summary>
        public static void Lock()
        {
            locked = true;

            timer = WELNEVIK.Gametime;
        }

        static void Unlock()
        {
            locked = false;
        }

        /// <summary>
        /// Lets other code check whether the menu is still ignoring input.
        /// </summary>
        public static bool Locked
        {
            get
            {
                return locked;
            }
        }

        /// <summary>
        /// Starts the music and resets to the main page, but leaves WELNEVIK.GameState unchanged,
        /// so the caller decides when the menu becomes active.
        /// </summary>
        public static void ShowMainMenu()
        {
            WELNEVIK.PlayMusic();
            SetMenuState(MenuState.Main);
            Lock();
        }

        /// <summary>
        /// Same as ShowMainMenu, but also switches the game state to Menu, so the menu takes over
        /// at once.
        /// </summary>
        public static void ShowMainMenuNow()
        {
           WELNEVIK.PlayMusic();
            SetMenuState(MenuState.Main);
            WELNEVIK.GameState = GameState.Menu;
            Lock();
        }

        /// <summary>
        /// The tab comes from casting WELNEVIK.GameMode. Draw shows High_Random when the result is
        /// 0 and High_Constructive otherwise. tab is set before SetMenuState, which does not reset
        /// it.
        /// </summary>
        public static void ShowHighscoreMenu()
        {
            WELNEVIK.PlayMusic();
            tab = (int)WELNEVIK.GameMode;
            SetMenuState(MenuState.Highscore);
            Lock();
        }

        /// <summary>
        /// Rebuilds texts and colors for the requested page. Any page not listed keeps the previous
        /// arrays. Update's A cases depend on the row order built here.
        /// </summary>
        public static void SetMenuState(MenuState pstate)
        {
            state = pstate;
            // Every page change, including the rebuild after a purchase, puts the cursor back on
            // row 0.
            cselection = 0;

            switch (state)
            {
                case MenuState.Main:
                    {
                        // Trial adds PURCHASE as row 1, which shifts every later row by one
                        // compared with the full menu.
                        if (Guide.IsTrialMode)
                        {
                            texts = new string[7];
                            colors = new bool[7];
                            texts[0] = "NEW GAME";
                            texts[1] = "PURCHASE";
                            texts[2] = "HIGHSCORE";
                            texts[3] = "HOW TO PLAY";
                            texts[4] = "OPTIONS";
                            texts[5] = "TELL A FRIEND";
                            texts[6] = "EXIT";
                        }
                        else
                        {
                            texts = new string[6];
                            colors = new bool[6];
                            texts[0] = "NEW GAME";
                            texts[1] = "HIGHSCORE";
                            texts[2] = "HOW TO PLAY";
                            texts[3] = "OPTIONS";
                            texts[4] = "TELL A FRIEND";
                            texts[5] = "EXIT";
                        }
                    }
                    break;
                case MenuState.Mode:
                    {
                        texts = new string[3];
                        colors = new bool[3];
                        texts[0] = "RANDOM MODE";
                        texts[1] = "CONSTRUCTIVE MODE";
                        texts[2] = "MAIN MENU";

                        // Marks CONSTRUCTIVE MODE as unavailable in trial; Draw greys it, and
                        // Update answers it with a purchase prompt.
                        if (Guide.IsTrialMode)
                        {
                            colors[1] = true;
                        }
                    }
                    break;
                case MenuState.Options:
                    {
                        texts = new string[4];
                        colors = new bool[4];
                        texts[0] = "MUSIC";
                        texts[1] = "SOUND-FX";
                        texts[2] = "GAME SPEED";
                        texts[3] = "MAIN MENU";
                    }
                    break;
                case MenuState.Howto:
                    {
                        texts = new string[1];
                        colors = new bool[1];
                        texts[0] = "MAIN MENU";
                    }
                    break;
                case MenuState.Game:
                    {
                        // Trial inserts PURCHASE before MAIN MENU, which moves MAIN MENU from row
                        // 3 to row 4.
                        if (Guide.IsTrialMode)
                        {
                            texts = new string[5];
                            colors = new bool[5];
                            texts[0] = "CONTINUE";
                            texts[1] = "RESTART";
                            texts[2] = "LEAVE";
                            texts[3] = "PURCHASE";
                            texts[4] = "MAIN MENU";
                        }
                        else
                        {
                            texts = new string[4];
                            colors = new bool[4];
                            texts[0] = "CONTINUE";
                            texts[1] = "RESTART";
                            texts[2] = "LEAVE";
                            texts[3] = "MAIN MENU";
                        }
                    }
                    break;
                case MenuState.Highscore:
                    {
                        // Only the header labels are built, indexed by tab rather than by the
                        // cursor. colors is left as it was.
                        texts = new string[2];
                        texts[0] = "HIGHSCORE (RANDOM MODE)";
                        texts[1] = "HIGHSCORE (CONSTRUCTIVE MODE)";
                    }
                    break;
                case MenuState.Ended:
                    {
                        texts = new string[2];
                        colors = new bool[2];
                        texts[0] = "RESTART";
                        texts[1] = "MAIN MENU";
                    }
                    break;
            }

        }

        /// <summary>
        /// Saves settings and both high score tables before asking the game to exit. It is used
        /// directly by the full-mode EXIT row and as the action of the trial exit prompt.
        /// </summary>
        void ExitGame()
        {
            WELNEVIK.Storage.SaveGameData(WELNEVIK.Music, WELNEVIK.SoundFX, WELNEVIK.GameSpeed, WELNEVIK.High_Random, WELNEVIK.High_Constructive);
            WELNEVIK.Game.Exit();
        }

        /// <summary>
        /// Checks pads One to Four in order and returns the first one holding A, or null if none
        /// is. When two pads press together, the lower index wins.
        /// </summary>
        static PlayerIndex? A()
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed)
            {
                return PlayerIndex.One;
            }
            else if (GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed)
            {
                return PlayerIndex.Two;
            }
            else if (GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed)
            {
                return PlayerIndex.Three;
            }
            else if (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed)
            {
                return PlayerIndex.Four;
            }

            return null;
        }

        /// <summary>
        /// Same scan as A, for the B button.
        /// </summary>
        static PlayerIndex? B()
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.B == ButtonState.Pressed)
            {
                return PlayerIndex.One;
            }
            else if (GamePad.GetState(PlayerIndex.Two).Buttons.B == ButtonState.Pressed)
            {
                return PlayerIndex.Two;
            }
            else if (GamePad.GetState(PlayerIndex.Three).Buttons.B == ButtonState.Pressed)
            {
                return PlayerIndex.Three;
            }
            else if (GamePad.GetState(PlayerIndex.Four).Buttons.B == ButtonState.Pressed)
            {
                return PlayerIndex.Four;
            }

            return null;
        }
        /// <summary>
        /// Up counts either the D-pad or the left stick pushed past 0.75 upward; positive Y is up
        /// in the gamepad API. The pads are checked in order from One to Four.
        /// </summary>
        static PlayerIndex? Up()
        {
            if (GamePad.GetState(PlayerIndex.One).DPad.Up == ButtonState.Pressed || GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0.75f)
            {
                return PlayerIndex.One;
            }
            else if (GamePad.GetState(PlayerIndex.Two).DPad.Up == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y > 0.75f)
            {
                return PlayerIndex.Two;
            }
            else if (GamePad.GetState(PlayerIndex.Three).DPad.Up == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y > 0.75f)
            {
                return PlayerIndex.Three;
            }
            else if (GamePad.GetState(PlayerIndex.Four).DPad.Up == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y > 0.75f)
            {
                return PlayerIndex.Four;
            }

            return null;
        }

        /// <summary>
        /// Mirrors Up: the D-pad down or the left stick below -0.75.
        /// </summary>
        static PlayerIndex? Down()
        {
            if (GamePad.GetState(PlayerIndex.One).DPad.Down == ButtonState.Pressed || GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < -0.75f)
            {
                return PlayerIndex.One;
            }
            else if (GamePad.GetState(PlayerIndex.Two).DPad.Down == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y < -0.75f)
            {
                return PlayerIndex.Two;
            }
            else if (GamePad.GetState(PlayerIndex.Three).DPad.Down == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y < -0.75f)
            {
                return PlayerIndex.Three;
            }
            else if (GamePad.GetState(PlayerIndex.Four).DPad.Down == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y < -0.75f)
            {
                return PlayerIndex.Four;
            }

            return null;
        }

        /// <summary>
        /// The D-pad right or the left stick past 0.75 on X, with the same pad order.
        /// </summary>
        static PlayerIndex? Right()
        {
            if (GamePad.GetState(PlayerIndex.One).DPad.Right == ButtonState.Pressed || GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X > 0.75f)
            {
                return PlayerIndex.One;
            }
            else if (GamePad.GetState(PlayerIndex.Two).DPad.Right == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.X > 0.75f)
            {
                return PlayerIndex.Two;
            }
            else if (GamePad.GetState(PlayerIndex.Three).DPad.Right == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.X > 0.75f)
            {
                return PlayerIndex.Three;
            }
            else if (GamePad.GetState(PlayerIndex.Four).DPad.Right == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.X > 0.75f)
            {
                return PlayerIndex.Four;
            }

            return null;
        }

        /// <summary>
        /// The D-pad left or the left stick below -0.75 on X; returns null when no pad qualifies.
        /// </summary>
        static PlayerIndex? Left()
        {
            if (GamePad.GetState(PlayerIndex.One).DPad.Left == ButtonState.Pressed || GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X < -0.75f)
            {
                return PlayerIndex.One;
            }
            else if (GamePad.GetState(PlayerIndex.Two).DPad.Left == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.X < -0.75f)
            {
                return PlayerIndex.Two;
            }
            else if (GamePad.GetState(PlayerIndex.Three).DPad.Left == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.X < -0.75f)
            {
                return PlayerIndex.Three;
            }
            else if (GamePad.GetState(PlayerIndex.Four).DPad.Left == ButtonState.Pressed || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.X < -0.75f)
            {
                return PlayerIndex.Four;
            }

            return null;
        }
    }
}
