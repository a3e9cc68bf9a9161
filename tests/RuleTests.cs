/*
 * Tests the round's rules by reaching into a GameplayScreen through reflection, each test body
 * running on the game thread via Run. NewRound builds a fresh round, joins its players and zeroes
 * its board p. Row and Column then lay out blocks, private methods such as checkmatch, dropblocks,
 * removeblanks, thawblock and moveup are called by name, and the tests read back p, score and
 * other per-seat arrays. round and p are shared by the helpers, so NewRound must run before any of
 * them in a test. The options, layout and buy tests instead drive the menus through Restart and
 * Press, turning trial mode off and restoring it in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Puzzle_Pandemonium;
using Xunit;
using static Tests.GameHost;

namespace Tests
{
    /// <summary>
    /// The rules that the features rest on, on the boards of a two-player human round.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// The screen under test. NewRound replaces it, and the layout test sets it to the screen
        /// on top once a game has started.
        /// </summary>
        GameplayScreen round;
        /// <summary>
        /// The round's own board array, indexed seat, column, row, so writes here change the round
        /// directly.
        /// </summary>
        int[,,] p;

        /// <summary>
        /// A round with no sounds and empty boards, its players joined by B.
        /// </summary>
        void NewRound()
        {
            FeatureTests.StartOptions();
            // Set after StartOptions so these values override whatever it left.
            GameOptions.playerType = 0;
            GameOptions.currentTaunt = 0;
            round = new GameplayScreen();
            var join = new InputState();
            join.CurrentKeyboardStates[0] = new KeyboardState(Keys.B);
            round.HandleInput(join);
            // Fetched only after the joining frame, then zeroed so every test starts from empty
            // cells whatever the round laid out on joining.
            p = Field<int[,,]>(round, "p");
            Array.Clear(p);
        }

        /// <summary>
        /// Sets row j of seat s from column 0 on.
        /// </summary>
        void Row(int s, int j, params int[] cells)
        {
            // Only the first cells.Length columns are written; the rest keep their value, so
            // Row(0, 1, 6, 6, 6) fills columns 0 to 2 only.
            for (int i = 0; i < cells.Length; i++)
                p[s, i, j] = cells[i];
        }

        /// <summary>
        /// Column 0 of seat 0: colour 2 in row 0, then length blocks of colour 1.
        /// </summary>
        void Column(int length)
        {
            // Runs length + 1 times: Column(3) writes rows 0 to 3 as 2, 1, 1, 1, so the run of
            // colour 1 sits on a block it cannot match.
            for (int j = 0; j <= length; j++)
                p[0, 0, j] = j == 0 ? 2 : 1;
        }

        int Count(int s, int j, int value)
        {
            // Looks at columns 0 to 5 only, so the extra slot at column 6 is never counted.
            return Enumerable.Range(0, 6).Count(i => p[s, i, j] == value);
        }

        int Score()
        {
            return Field<int[]>(round, "score")[0];
        }

        [Fact]
        public void Matching_ColumnsRowsWildcardsAndSteel()
        {
            Run(game =>
            {
                // A column of three over a different colour.
                NewRound();
                Column(3);
                // Bit 16 marks the three cells in rows 1 to 3, while the colour 2 under them in
                // row 0 stays unmarked.
                Call(round, "checkmatch", 0);
                Assert.Equal(3, p[0, 6, 0]);
                Assert.All(new[] { 1, 2, 3 }, j => Assert.Equal(16, p[0, 0, j] & 16));
                Assert.Equal(0, p[0, 0, 0] & 16);

                // Two of a colour apart make no row; a wildcard starts a row of the next colour.
                NewRound();
                Row(0, 0, 1, 2, 1, 2, 1, 2);
                // The 1s and 2s of row 0 alternate, so they match nothing. In row 1 the 3s at
                // columns 0 and 2 are split by a 4 and make no row, while the 12 at column 3 joins
                // the two 4s after it.
                Row(0, 1, 3, 4, 3, 12, 4, 4);
                Call(round, "checkmatch", 0);
                Assert.Equal(3, p[0, 6, 0]);
                Assert.Equal(new[] { 0, 0, 0, 16, 16, 16 }, Enumerable.Range(0, 6).Select(i => p[0, i, 1] & 16));

                // Three steel blocks send one steel row to the rival and score 200 beside the match.
                NewRound();
                Row(0, 0, 1, 2, 1, 2, 1, 2);
                Row(0, 1, 6, 6, 6);
                // Seat 1 gets six 169 cells in row 19 and none in row 18, and 250 is the 50 of a
                // three-match plus 200.
                Call(round, "checkmatch", 0);
                Assert.Equal(6, Count(1, 19, 169));
                Assert.Equal(0, Count(1, 18, 169));
                Assert.Equal(250, Score());
            });
        }

        [Fact]
        public void Score_FollowsTheMatchSize()
        {
            Run(game =>
            {
                // Match size to score; Column(size.Key) builds a run of exactly that many blocks
                // of colour 1.
                var scores = new Dictionary<int, int> { { 3, 50 }, { 4, 100 }, { 5, 200 }, { 6, 400 }, { 7, 600 }, { 8, 800 }, { 11, 1000 } };
                foreach (var size in scores)
                {
                    NewRound();
                    Column(size.Key);
                    Call(round, "checkmatch", 0);
                    Assert.Equal(size.Value, Score());
                }
            });
        }

        [Fact]
        public void Garbage_WidthsFollowTheMatchSize()
        {
            Run(game =>
            {
                // Cells in the rival's rows 19 and 18 for a match of 4, 5, 6, 7, 8 and 9.
                var widths = new[] { (3, 0), (4, 0), (6, 0), (6, 2), (6, 4), (6, 6) };
                for (int matched = 4; matched <= 9; matched++)
                {
                    NewRound();
                    // Looked up by matched - 4: a match of 7 gives (6, 2), a full row 19 and two
                    // cells of row 18 on seat 1, while seat 0's own row 19 holds none.
                    Call(round, "dropblocks", 0, matched, 0, Vector2.Zero);
                    Assert.Equal(widths[matched - 4], (Count(1, 19, 167), Count(1, 18, 167)));
                    Assert.Equal(0, Count(0, 19, 167));
                }
            });
        }

        [Fact]
        public void Chain_IsPaidOnlyOnceTheBoardSettles()
        {
            Run(game =>
            {
                NewRound();
                // A falling block lands on two of its colour.
                Column(3);
                // Marks the top block of the run with bit 0x80. The first checkmatch counts a
                // chain of 1 and pays only the 50 of the match, sending no 168 row yet.
                p[0, 0, 3] |= 0x80;
                Call(round, "checkmatch", 0);
                Assert.Equal(1, Field<int[]>(round, "chaincount")[0]);
                Assert.Equal(0, Count(1, 19, 168));
                Assert.Equal(50, Score());

                // Emptying column 0 leaves nothing to match. The next checkmatch drops chaincount
                // to 0, sends six 168 cells to seat 1 and adds 500, giving 550.
                for (int j = 0; j < 4; j++)
                    p[0, 0, j] = 0;
                Call(round, "checkmatch", 0);
                Assert.Equal(0, Field<int[]>(round, "chaincount")[0]);
                Assert.Equal(6, Count(1, 19, 168));
                Assert.Equal(550, Score());
            });
        }

        [Fact]
        public void Garbage_FreezesOnAClearThenThawsAndIsReleased()
        {
            Run(game =>
            {
                NewRound();
                Row(0, 0, 2, 3, 2, 3, 2, 3);
                Row(0, 1, 1, 1, 1, 3, 2, 3);
                // Rows 2 and 3 are full runs of 39 and 40 resting on the match of three 1s in row
                // 1; after checkmatch every cell of both rows reads 0x47.
                Row(0, 2, 39, 39, 39, 39, 39, 39);
                Row(0, 3, 40, 40, 40, 40, 40, 40);
                Call(round, "checkmatch", 0);
                Assert.Equal(6, Count(0, 2, 0x47));
                Assert.Equal(6, Count(0, 3, 0x47));

                int thawed = 0, result = 0;
                // Capped at 1000 calls so the test ends even if thawblock never returns a
                // negative; each result of 1 counts one cell, and 12 is both rows of six.
                for (int call = 0; call < 1000 && result >= 0; call++)
                {
                    result = (int)Call(round, "thawblock", 0);
                    thawed += result == 1 ? 1 : 0;
                }
                Assert.Equal(-1, result);
                Assert.Equal(12, thawed);
                // A cell XOR 0x60 falling in 1 to 5 means the cell is a colour 1 to 5 with both
                // bits 0x60 set, since those colours are below 0x20.
                Assert.All(Enumerable.Range(0, 6), i => Assert.InRange(p[0, i, 2] ^ 0x60, 1, 5));

                Call(round, "releaseblocks", 0);
                // After release row 2 holds a colour with 0x80 set, and row 3 has 0x80 set with
                // 0x40 and 0x20 clear.
                Assert.All(Enumerable.Range(0, 6), i => Assert.InRange(p[0, i, 2] ^ 0x80, 1, 5));
                Assert.All(Enumerable.Range(0, 6), i => Assert.Equal(0x80, p[0, i, 3] & 0xe0));
            });
        }

        [Fact]
        public void Falling_GarbageRunsFallWholeOrNotAtAll()
        {
            Run(game =>
            {
                NewRound();
                Row(0, 0, 1, 2, 1, 2, 1, 2);
                // Row 1 is empty, so the whole of row 2 moves down to it, the lone 1 at column 5
                // included, leaving no 39 behind.
                Row(0, 2, 39, 39, 39, 0, 0, 1);
                Call(round, "removeblanks", 0);
                Assert.Equal(new[] { 39, 39, 39, 0, 0, 1 }, Enumerable.Range(0, 6).Select(i => p[0, i, 1]));
                Assert.Equal(0, Count(0, 2, 39));

                // One block under the run holds all of it up.
                NewRound();
                Row(0, 0, 1, 2, 1, 2, 1, 2);
                // The 3 at column 1 of row 1 sits under the run, and all three 39s stay in row 2.
                Row(0, 1, 0, 3);
                Row(0, 2, 39, 39, 39);
                Call(round, "removeblanks", 0);
                Assert.Equal(3, Count(0, 2, 39));
                Assert.Equal(0, Count(0, 1, 39));
            });
        }

        [Fact]
        public void Rise_ShiftsTheBoardPausesOnAClearAndCarriesTheCursor()
        {
            Run(game =>
            {
                NewRound();
                // These are the round's own arrays, so the writes below reach the screen.
                int[] movecount = Field<int[]>(round, "movecount");
                int[] movecountinit = Field<int[]>(round, "movecountinit");
                int[] matchhalt = Field<int[]>(round, "matchhalt");
                int[] cursory = Field<int[]>(round, "cursory");
                Row(0, 0, 1, 2, 3, 4, 5, 1);

                // A clear's pause holds the rise back.
                movecount[0] = 0;
                // With movecount at 0 and a pause of 2, moveup only lowers the pause to 1; row 0
                // keeps its 1, so the board has not shifted.
                matchhalt[0] = 2;
                Call(round, "moveup", 0);
                Assert.Equal(1, matchhalt[0]);
                Assert.Equal(1, p[0, 0, 0]);

                matchhalt[0] = 0;
                // Unpaused, row 0 moves up to row 1, a new full row 0 appears, the cursor goes
                // from 5 to 6, movecount ends at 600 and movecountinit at 599.
                cursory[0] = 5;
                Call(round, "moveup", 0);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 1 }, Enumerable.Range(0, 6).Select(i => p[0, i, 1]));
                Assert.All(Enumerable.Range(0, 6), i => Assert.NotEqual(0, p[0, i, 0]));
                Assert.Equal(6, cursory[0]);
                Assert.Equal(599, movecountinit[0]);
                Assert.Equal(600, movecount[0]);

                // The wait shortens to a floor of a fifth of the start.
                movecountinit[0] = 120;
                movecount[0] = 0;
                Call(round, "moveup", 0);
                // At 120 the wait no longer shrinks.
                Assert.Equal(120, movecountinit[0]);

                // Y raises the board at once; the cursor rises with it to row 11 at most.
                Array.Clear(p);
                Row(0, 0, 1, 2, 3, 4, 5, 1);
                var input = new InputState();
                input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Y);
                // Starting at 12, the rise with Y leaves the cursor at 11.
                cursory[0] = 12;
                round.HandleInput(input);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 1 }, Enumerable.Range(0, 6).Select(i => p[0, i, 1]));
                Assert.Equal(11, cursory[0]);
            });
        }

        [Fact]
        public void GameOver_AfterTheRedBarAndOneWinARound()
        {
            Run(game =>
            {
                NewRound();
                for (int j = 0; j < 13; j++)
                    p[0, 0, j] = j % 2 + 1;
                int[] overtimer = Field<int[]>(round, "overtimer");
                int[] gameover = Field<int[]>(round, "gameover");
                int[] wins = Field<int[]>(round, "wins");
                var none = new InputState();

                for (int frame = 0; frame < 200; frame++)
                    round.HandleInput(none);
                Assert.Equal(200, overtimer[0]);

                // The bar empties once row 12 clears.
                p[0, 0, 12] = 0;
                round.HandleInput(none);
                Assert.Equal(0, overtimer[0]);

                p[0, 0, 12] = 1;
                // After the refill 255 frames leave seat 0 in play and the 256th ends it,
                // crediting seat 1 one win; ten more frames show the win is not counted again.
                for (int frame = 0; frame < 255; frame++)
                    round.HandleInput(none);
                Assert.Equal(0, gameover[0]);
                round.HandleInput(none);
                Assert.Equal(1, gameover[0]);
                Assert.Equal(1, wins[1]);

                for (int frame = 0; frame < 10; frame++)
                    round.HandleInput(none);
                Assert.Equal(new[] { 0, 1, 0, 0 }, wins);
            });
        }

        [Fact]
        public void Options_PlayerTypeKeepsToItsGroupAndTrialHoldsTwoPlayers()
        {
            Run(game =>
            {
                FeatureTests.StartOptions();
                ScreenManager manager = Restart(game);
                // Down then Enter opens the second main menu entry, which the presses below treat
                // as the options.
                Press(manager, Keys.Down);
                Press(manager, Keys.Enter);
                // The finally restores trial mode so later tests see it on.
                Guide.SetTrialMode(false);
                try
                {
                    // Right on the player count: 3, 4, 1 then 2, each with a type of its group.
                    var types = new[] { (3, 4), (4, 8), (1, 9), (2, 0) };
                    foreach (var (players, type) in types)
                    {
                        Press(manager, Keys.Right);
                        Assert.Equal((players, type), (GameOptions.numberOfPlayers, GameOptions.playerType));
                    }
                    Press(manager, Keys.Left);
                    Press(manager, Keys.Left);
                    Assert.Equal((4, 5), (GameOptions.numberOfPlayers, GameOptions.playerType));
                    Press(manager, Keys.Left);
                    Assert.Equal((3, 2), (GameOptions.numberOfPlayers, GameOptions.playerType));

                    // The type wraps within the three-player group both ways.
                    Press(manager, Keys.Down);
                    Press(manager, Keys.Left);
                    Assert.Equal(4, GameOptions.playerType);
                    Press(manager, Keys.Right);
                    Assert.Equal(2, GameOptions.playerType);
                }
                finally
                {
                    Guide.SetTrialMode(true);
                }
                Press(manager, Keys.Up);
                Press(manager, Keys.Left);
                Assert.Equal(2, GameOptions.numberOfPlayers);
            });
        }

        [Fact]
        public void Layout_OneThreeAndFourPlayerRoundsRunSideBySide()
        {
            Run(game =>
            {
                FeatureTests.StartOptions();
                Guide.SetTrialMode(false);
                try
                {
                    // GameOptions is static and kept across Restart, so one Right per pass steps
                    // the count 2 to 3, 3 to 4 and 4 to 1, matching this order.
                    foreach (int players in new[] { 3, 4, 1 })
                    {
                        ScreenManager manager = Restart(game);
                        Press(manager, Keys.Down);
                        Press(manager, Keys.Enter);
                        Press(manager, Keys.Right);
                        Press(manager, Keys.Escape);
                        Settle(manager);
                        Press(manager, Keys.Up);
                        // Up then Enter starts a round; B joins it, 100 empty frames and one Draw
                        // run before posx is read.
                        Press(manager, Keys.Enter);
                        Settle(manager);
                        round = (GameplayScreen)Top(manager);
                        Press(manager, Keys.B);
                        for (int frame = 0; frame < 100; frame++)
                            round.HandleInput(new InputState());
                        round.Draw(new GameTime());

                        Assert.Equal(players, Field<int>(round, "numplayers"));
                        float scale = Field<Vector2>(round, "dspcnvfactor").X;
                        int[] posx = Field<int[]>(round, "posx");
                        for (int s = 0; s < players; s++)
                        {
                            // Each board, 300 units wide before scaling by dspcnvfactor.X, must
                            // fit within 1280, and neighbours must start at least 300 apart.
                            Assert.InRange(posx[s] * scale, 0, 1280 - 300 * scale);
                            if (s > 0)
                                Assert.True(posx[s] - posx[s - 1] >= 300);
                        }
                    }
                }
                finally
                {
                    Guide.SetTrialMode(true);
                }
            });
        }

        [Fact]
        public void Buy_InFullModeThanksAndAsksNothing()
        {
            Run(game =>
            {
                ScreenManager manager = Restart(game);
                // Taken before the buy screen loads so the test can show no sign-in was asked for.
                int requests = Guide.SignInRequests;
                Guide.SetTrialMode(false);
                try
                {
                    LoadingScreen.Load(manager, false, PlayerIndex.One, new BuyScreen());
                    Settle(manager);
                    // The buy screen reached the top of the stack and BuyRan stayed 0.
                    Assert.Equal(0, Field<int>(Top(manager), "BuyRan"));
                    Assert.Equal(requests, Guide.SignInRequests);
                }
                finally
                {
                    Guide.SetTrialMode(true);
                }
            });
        }

        [Fact]
        public void SFXInstance_OverlapsUpToItsCountAndTakesAnyVolume()
        {
            Run(game =>
            {
                // Two instances: volumes just outside 0 to 1 come out as 1 and 0, and the third
                // Play, with both still playing, changes neither.
                var pop = new SFXInstance(game.Content.Load<SoundEffect>("Audio/Waves/pop"), 2);
                var instances = Field<SoundEffectInstance[]>(pop, "instances");
                pop.Play(1.0000001f, 0);
                pop.Play(-0.0000001f, 0);
                pop.Play(1, 0);
                Assert.All(instances, i => Assert.Equal(SoundState.Playing, i.State));
                Assert.Equal(new[] { 1f, 0f }, instances.Select(i => i.Volume));

                // Stopping instance 0 frees it, so the next Play reuses it at volume 0.5.
                instances[0].Stop();
                pop.Play(0.5f, 0);
                Assert.Equal(0.5f, instances[0].Volume);
            });
        }
    }
}
