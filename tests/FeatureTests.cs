/*
 * Drives the whole game through its real screen stack, one feature per test. A test restarts the
 * game, presses keys, calls Settle and then checks the top screen or a GameplayScreen's private
 * state, read by field name. GameOptions is static and outlives a test, so StartOptions pins it
 * first. OpenRound and StartRound reach a round from the main menu, Step feeds a screen empty
 * input frames, and TopOut forces a seat to lose. The assertions depend on the exact menu order,
 * labels and key bindings, so changing any of those means changing these tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Puzzle_Pandemonium;
using Xunit;
using static Tests.GameHost;

namespace Tests
{
    /// <summary>
    /// One test for each feature of the game, driven through the screens as the game joins them.
    /// </summary>
    public class FeatureTests
    {
        /// <summary>
        /// A ten-second step, longer than the puzzle rows' six-second maximum lifetime, run on a
        /// particle system before counting its live particles so that ones left from earlier tests
        /// no longer count.
        /// </summary>
        static readonly GameTime Long = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(10));

        /// <summary>
        /// Player type 1 is Human-AI, as the options labels below show, and background 0 is All,
        /// which cycles the backgrounds round by round.
        /// </summary>
        internal static void StartOptions()
        {
            GameOptions.numberOfPlayers = 2;
            GameOptions.playerType = 1;
            GameOptions.currentMusic = 0;
            GameOptions.currentTaunt = 2;
            GameOptions.level = 1;
            GameOptions.backgroundtype = 0;
            GameOptions.volume = GameOptions.soundvolume = GameOptions.tauntvolume = 1;
        }

        /// <summary>
        /// Play Game from the main menu.
        /// </summary>
        static GameplayScreen OpenRound(Game1 game, out ScreenManager manager)
        {
            manager = Restart(game);
            // Enter on the first entry, Play Game; Settle then lets the menus give way to the
            // round.
            Press(manager, Keys.Enter);
            Settle(manager);
            return (GameplayScreen)Top(manager);
        }

        /// <summary>
        /// Play Game from the main menu, then B to join.
        /// </summary>
        static GameplayScreen StartRound(Game1 game, out ScreenManager manager)
        {
            GameplayScreen round = OpenRound(game, out manager);
            // B is the join key: gamepadsel goes from 0 to 1 once it is pressed.
            Press(manager, Keys.B);
            return round;
        }

        /// <summary>
        /// The round's play advances in HandleInput, so each call with an empty InputState acts as
        /// one frame with no key held; Update only feeds the clock and the backgrounds.
        /// </summary>
        static void Step(GameScreen screen, int frames)
        {
            for (int i = 0; i < frames; i++)
                screen.HandleInput(new InputState());
        }

        /// <summary>
        /// Fills seat s up to row 12 with colours that never match, and runs the round until its
        /// red bar has run out.
        /// </summary>
        static void TopOut(GameplayScreen round, int s)
        {
            // (i + j) % 2 + 1 alternates 1 and 2 along rows and columns, a checkerboard with no
            // three alike: cell (0,0) is 1, (1,0) is 2, (0,1) is 2, and so on through row 12.
            int[,,] p = Field<int[,,]>(round, "p");
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < 13; j++)
                    p[s, i, j] = (i + j) % 2 + 1;
            int[] gameover = Field<int[]>(round, "gameover");
            // Capped at 1000 frames, so a seat that never tops out fails the assertion instead of
            // hanging the test.
            for (int frame = 0; frame < 1000 && gameover[s] == 0; frame++)
                Step(round, 1);
            Assert.Equal(1, gameover[s]);
        }

        [Fact]
        public void Start_ShowsTheBackgroundUnderTheMainMenuIn1280x720()
        {
            Run(game =>
            {
                Assert.Equal(new[] { "BackgroundScreen", "MainMenuScreen" }, StartScreens);
                Assert.Equal(1280, game.GraphicsDevice.Viewport.Width);
                Assert.Equal(720, game.GraphicsDevice.Viewport.Height);

                ScreenManager manager = Restart(game);
                // Lets particles from earlier tests run out, so the count below sees only the one
                // started here.
                game.block.Update(Long);
                var background = (BackgroundScreen)manager.GetScreens()[0];
                // A 600 ms update followed by one draw is expected to start exactly one particle
                // in this system.
                background.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(600)), true, true);
                background.Draw(new GameTime());
                Assert.Equal(1, game.block.particles.Count(p => p.Active));
            });
        }

        [Fact]
        public void MainMenu_ReachesEachScreenAndExitAsksFirst()
        {
            Run(game =>
            {
                StartOptions();
                ScreenManager manager = Restart(game);
                // Down from Play Game reaches Options, two Downs reach Buy, and Up from Play Game
                // wraps round to Exit.
                Assert.Equal(new[] { "Play Game", "Options", "Buy", "Exit" },
                             Field<List<MenuEntry>>(Top(manager), "menuEntries").Select(e => e.Text));

                Press(manager, Keys.Down);
                Press(manager, Keys.Enter);
                Assert.IsType<OptionsMenuScreen>(Top(manager));
                Press(manager, Keys.Escape);
                Settle(manager);
                Assert.IsType<MainMenuScreen>(Top(manager));

                Press(manager, Keys.Down);
                Press(manager, Keys.Enter);
                Settle(manager);
                // Buy and Play Game each replace the whole stack, so each ends up as the only
                // screen.
                Assert.IsType<BuyScreen>(Assert.Single(manager.GetScreens()));

                manager = Restart(game);
                Press(manager, Keys.Enter);
                Settle(manager);
                Assert.IsType<GameplayScreen>(Assert.Single(manager.GetScreens()));

                manager = Restart(game);
                Press(manager, Keys.Up);
                Press(manager, Keys.Enter);
                Assert.IsType<MessageBoxScreen>(Top(manager));
                // _shouldExit shows that Exit was requested only after the confirmation box was
                // accepted; it and _suppressDraw are put back so that the game goes on for what
                // follows.
                Assert.False(Field<bool>(game, "_shouldExit"));
                Press(manager, Keys.Enter);
                Assert.True(Field<bool>(game, "_shouldExit"));
                SetField(game, "_shouldExit", false);
                SetField(game, "_suppressDraw", false);
            });
        }

        [Fact]
        public void Options_StepEachSettingBothWaysWithWrapAndLabels()
        {
            Run(game =>
            {
                StartOptions();
                // Music and taunts start at their first values, so the expected labels below hold.
                GameOptions.currentMusic = 0;
                GameOptions.currentTaunt = 0;
                ScreenManager manager = Restart(game);
                Press(manager, Keys.Down);
                Press(manager, Keys.Enter);
                var entries = Field<List<MenuEntry>>(Top(manager), "menuEntries");

                // For each entry: its label after Right, then after Left.
                var expected = new[]
                {
                    new[] { "Number of players : 2 (limit 2 trial mode, 4 normal)", "Number of players : 2 (limit 2 trial mode, 4 normal)" },
                    new[] { "Player Type : Human-Human", "Player Type : Human-AI" },
                    new[] { "Music : Disco Night at the Orrery", "Music : All" },
                    new[] { "Taunts : Tones", "Taunts : No Taunts" },
                    new[] { "Volume : 0", "Volume : 10" },
                    new[] { "Taunt Volume : 0", "Taunt Volume : 10" },
                    new[] { "Effect Volume : 0", "Effect Volume : 10" },
                    new[] { "Level : 2", "Level : 1" },
                    new[] { "Background : Notes", "Background : All" },
                };
                // Each entry is stepped Right then Left. Players stays 2 both ways because trial
                // mode caps it. Volumes shown as 10 wrap to 0 on Right and come back on Left.
                for (int i = 0; i < expected.Length; i++)
                {
                    Press(manager, Keys.Right);
                    Assert.Equal(expected[i][0], entries[i].Text);
                    Press(manager, Keys.Left);
                    Assert.Equal(expected[i][1], entries[i].Text);
                    // Only music and level are checked for wrapping: Left from level 1 reaches 10
                    // and Enter steps round to 1; Left from All reaches No Music and Enter returns
                    // to All.
                    if (i == 2 || i == 7)
                    {
                        // Left again wraps to the far end, and select steps forward.
                        Press(manager, Keys.Left);
                        Assert.Equal(i == 2 ? "Music : No Music" : "Level : 10", entries[i].Text);
                        Press(manager, Keys.Enter);
                        Assert.Equal(i == 2 ? "Music : All" : "Level : 1", entries[i].Text);
                    }
                    Press(manager, Keys.Down);
                }
                // Despite the presses on its entry, the player count is still the trial-mode
                // limit.
                Assert.Equal(2, GameOptions.numberOfPlayers);

                // With the cursor on the entry after the nine settings, Enter leaves the options
                // screen for the main menu.
                Press(manager, Keys.Enter);
                Settle(manager);
                Assert.IsType<MainMenuScreen>(Top(manager));
            });
        }

        [Fact]
        public void Buy_InTrialModeWithNobodySignedInAsksForSignInAndReturns()
        {
            Run(game =>
            {
                ScreenManager manager = Restart(game);
                // SignInRequests keeps counting across tests, so it is compared with its value
                // from just before.
                int requests = Guide.SignInRequests;
                Press(manager, Keys.Down);
                Press(manager, Keys.Down);
                Press(manager, Keys.Enter);
                Settle(manager);

                var buy = (BuyScreen)Top(manager);
                // BuyRan 1 with validplayer 0: the purchase check ran but found no player, since
                // the signed-in gamer collection has no members.
                Assert.Equal(1, Field<int>(buy, "BuyRan"));
                Assert.Equal(0, Field<int>(buy, "validplayer"));
                Assert.Equal(requests + 1, Guide.SignInRequests);

                // Enter leaves the buy screen and rebuilds the background and main menu.
                Press(manager, Keys.Enter);
                Settle(manager);
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                             manager.GetScreens().Select(s => s.GetType()));
            });
        }

        [Fact]
        public void Round_JoinSwapClearTopOutWinAndNextRound()
        {
            Run(game =>
            {
                StartOptions();
                // Clears explosion particles left from earlier tests, so the count after the clear
                // comes from this round alone.
                game.explosion.Update(Long);
                ScreenManager manager;
                GameplayScreen round = OpenRound(game, out manager);
                Assert.Equal(0, Field<int>(round, "gamepadsel"));
                Press(manager, Keys.B);
                Assert.Equal(1, Field<int>(round, "gamepadsel"));

                // The clock runs.
                round.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100)), false, false);
                // playtime is kept in milliseconds: a 100 ms update adds exactly 100.
                Assert.Equal(100, Field<double>(round, "playtime"));

                // The AI seat plays by itself.
                int[,,] p = Field<int[,,]>(round, "p");
                // Snapshot of seat 1's first 20 rows, with cell c at column c % 6 and row c / 6,
                // taken before 100 idle frames.
                int[] before = Enumerable.Range(0, 6 * 20).Select(c => p[1, c % 6, c / 6]).ToArray();
                Step(round, 100);
                int[] cursorx = Field<int[]>(round, "cursorx"), cursory = Field<int[]>(round, "cursory");
                // The AI counts as having played if its cursor has left (3, 6) or its cells have
                // changed.
                Assert.True(cursorx[1] != 3 || cursory[1] != 6 ||
                            !before.SequenceEqual(Enumerable.Range(0, 6 * 20).Select(c => p[1, c % 6, c / 6])));

                // Swap the first two cells of row 1 into a run of three.
                for (int i = 0; i < 6; i++)
                    for (int j = 0; j < 20; j++)
                        p[0, i, j] = 0;
                // Row 1 reads 1 2 1 1 3 4; swapping columns 0 and 1 gives 2 1 1 1 3 4, a run of
                // three 1s in columns 1 to 3. Row 0's 3 4 5 pattern never matches.
                int[] row0 = { 3, 4, 5, 3, 4, 5 }, row1 = { 1, 2, 1, 1, 3, 4 };
                for (int i = 0; i < 6; i++)
                {
                    p[0, i, 0] = row0[i];
                    p[0, i, 1] = row1[i];
                }
                // These moves are expected to land the cursor on column 0, row 1, the left cell of
                // the swap.
                for (int i = 0; i < 5; i++)
                    Press(manager, Keys.Down);
                for (int i = 0; i < 3; i++)
                    Press(manager, Keys.Left);
                Assert.Equal(0, cursorx[0]);
                Assert.Equal(1, cursory[0]);
                int[] score = Field<int[]>(round, "score");
                Press(manager, Keys.Space);
                Assert.Equal(2, p[0, 0, 1]);
                // Bit 16 marks a matched cell waiting to clear. Columns 1 to 3 each carry it, and
                // column 0 now holds the swapped-in 2.
                Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(16, p[0, i, 1] & 16));
                // A clear of three blocks scores 50.
                Assert.Equal(50, score[0]);
                // After 150 frames the three cells are empty, with at least six live explosion
                // particles per cleared block.
                Step(round, 150);
                Assert.All(new[] { 1, 2, 3 }, i => Assert.Equal(0, p[0, i, 1]));
                Assert.True(game.explosion.particles.Count(e => e.Active) >= 3 * 6);

                TopOut(round, 0);
                // Seat 0 topping out hands the win to seat 1, the only other player of the four
                // seats.
                Assert.Equal(new[] { 0, 1, 0, 0 }, Field<int[]>(round, "wins"));
                round.Draw(new GameTime());
                // Drawing after the win marks seat 1 as ready.
                Assert.Equal(1, Field<int[]>(round, "gameready")[1]);

                // B readies the last seat; the new round moves "All" to the next track.
                Press(manager, Keys.B);
                // The new round resets seat 0: its game over is cleared and row 12, which TopOut
                // filled, is empty again. With music set to All, the track has moved on to 2.
                Assert.Equal(0, Field<int[]>(round, "gameover")[0]);
                Assert.Equal(0, p[0, 0, 12]);
                Assert.Equal(2, Field<int>(round, "currentMusic"));
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            });
        }

        [Fact]
        public void BackgroundsAndSound_FollowTheOptions()
        {
            Run(game =>
            {
                StartOptions();
                // Track 6 leaves the media player stopped, as asserted once the round starts.
                GameOptions.currentMusic = 6;
                ScreenManager manager;
                var half = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(600));

                // Notes: each note takes its colour from the music level when it starts.
                GameOptions.backgroundtype = 1;
                GameplayScreen round = StartRound(game, out manager);
                game.note.Update(Long);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                round.Update(half, false, false);
                round.Draw(half);
                // The music level is sampled between the two notes. A further half-second raises
                // it by 0.005, so the second note starts at another level and takes another
                // colour.
                float level = game.ap;
                round.Update(half, false, false);
                round.Draw(half);
                Particle[] notes = game.note.particles.Where(n => n.Active).ToArray();
                Assert.Equal(2, notes.Length);
                Assert.Equal(level + 0.005f, game.ap, 5);
                Assert.NotEqual(notes[0].ColorParm, notes[1].ColorParm);

                GameOptions.backgroundtype = 2;
                round = StartRound(game, out manager);
                game.block.Update(Long);
                round.Update(half, false, false);
                round.Draw(half);
                Assert.Equal(1, game.block.particles.Count(b => b.Active));

                GameOptions.backgroundtype = 3;
                GameOptions.currentMusic = 3;
                round = StartRound(game, out manager);
                game.puzzle.Update(Long);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                // Four half-second updates, 2.4 s in all, leave exactly one live row. Its MiscParm
                // comes from Random.Next(3) in AddParticles2, so it is 0, 1 or 2.
                for (int i = 0; i < 4; i++)
                    round.Update(half, false, false);
                round.Draw(half);
                Particle row = Assert.Single(game.puzzle.particles, r => r.Active);
                Assert.Contains(row.MiscParm, new[] { 0f, 1f, 2f });

                // All: one background after another, a round each.
                GameOptions.backgroundtype = 0;
                round = StartRound(game, out manager);
                var seen = new List<int>();
                for (int i = 0; i < 4; i++)
                {
                    seen.Add(Field<int>(round, "backgroundtype"));
                    Call(round, "initialize_game");
                }
                // With All, the first round is already on background 1, and each initialize_game
                // moves on in turn: 1, 2, 3, then back to 1.
                Assert.Equal(new[] { 1, 2, 3, 1 }, seen);

                // Each taunt mode loads its sounds, and a four-block match plays them.
                for (int taunt = 0; taunt < 3; taunt++)
                {
                    GameOptions.currentTaunt = taunt;
                    round = StartRound(game, out manager);
                    // Taunt mode 0 loads no sounds; 1 loads explosion and dropOne; 2 loads
                    // explosion and the tcombo set.
                    Assert.Equal(taunt != 0, Field<object>(round, "explosion") != null);
                    Assert.Equal(taunt == 1, Field<object>(round, "dropOne") != null);
                    Assert.Equal(taunt == 2, Field<object[]>(round, "tcombo")[0] != null);
                    int[,,] p = Field<int[,,]>(round, "p");
                    Array.Clear(p);
                    for (int j = 0; j < 5; j++)
                        p[0, 0, j] = j == 0 ? 2 : 1;
                    Step(round, 1);
                    // Column index 6 lies past the six board columns; after one frame it is
                    // expected to hold 4, the size of this match.
                    Assert.Equal(4, p[0, 6, 0]);
                }
            });
        }

        [Fact]
        public void Pause_EscapeOpensThePauseMenuThatResumesOrQuits()
        {
            Run(game =>
            {
                StartOptions();
                ScreenManager manager;
                GameplayScreen round = StartRound(game, out manager);

                // Escape pushes exactly one pause popup over the round.
                Press(manager, Keys.Escape);
                Assert.Single(manager.GetScreens(), s => s is PauseMenuScreen);
                Assert.IsType<PauseMenuScreen>(Top(manager));
                // Enter on the first entry, Resume Game, closes the popup and leaves the same
                // round on top.
                Press(manager, Keys.Enter);
                Settle(manager);
                Assert.Same(round, Top(manager));

                Press(manager, Keys.Escape);
                // Down to Quit Game, whose confirmation box, once accepted, rebuilds the
                // background and main menu.
                Press(manager, Keys.Down);
                Press(manager, Keys.Enter);
                Assert.IsType<MessageBoxScreen>(Top(manager));
                Press(manager, Keys.Enter);
                Settle(manager);
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                             manager.GetScreens().Select(s => s.GetType()));
            });
        }

        [Fact]
        public void Quit_XAfterARoundAsksThenReturnsToTheMainMenu()
        {
            Run(game =>
            {
                StartOptions();
                ScreenManager manager;
                GameplayScreen round = StartRound(game, out manager);
                // X does nothing while the round is still being played.
                Press(manager, Keys.X);
                Assert.Same(round, Top(manager));

                TopOut(round, 0);
                // Once a seat has topped out, X asks before quitting, and Enter confirms.
                Press(manager, Keys.X);
                Assert.IsType<MessageBoxScreen>(Top(manager));
                Press(manager, Keys.Enter);
                Settle(manager);
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                             manager.GetScreens().Select(s => s.GetType()));
            });
        }
    }
}
