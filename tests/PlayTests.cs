/*
 * Plays the one shared, running game from outside as a player would: each test returns to the
 * splash in its constructor, then taps, presses Back, tilts the phone or feeds the name prompt
 * through GameRun. Results are checked by reading game fields on the game's thread, by counting
 * white or coloured pixels of the last drawn frame, or by counting lines the game writes to
 * standard output. Since every test drives the same game, whatever a test changes (tilt, the
 * random source, the director, trial mode, standard input) is put back in a finally block. The
 * test that exits the game sits in its own collection, which ExitLast orders after all others.
 */
using System;
using System.IO;
using System.Linq;
using ArcadeTowerDefense.Components.Video;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Mogade;
using Xunit;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// One test for each thing a player does, played on the running game as a player plays it:
    /// taps, Back, tilt and the name typed at the prompt. Each starts from the splash.
    /// </summary>
    [Collection("game")]
    public class PlayTests
    {
        /// <summary>
        /// Text area of the splash: 400 × 35 px is 14000 pixels, so 1500 to 8000 white ones means
        /// text is drawn there without the whole area being white.
        /// </summary>
        private static readonly Rectangle TapToStart = new Rectangle(205, 200, 400, 35);

        /// <summary>
        /// Every test instance gets the same GameRun, so the game carries over whatever state the
        /// previous test left.
        /// </summary>
        private readonly GameRun run = GameRun.Shared;

        public PlayTests()
        {
            // ToSplash presses Back until the game is no longer in play, so each test starts from
            // the splash.
            run.ToSplash();
        }

        [Fact]
        public void SplashShowsItsTextsAndTheRateButton()
        {
            run.Frames(2);

            // On the splash the scene manager is neither drawn nor updated.
            Assert.False(run.OnGame(() => run.Game.SceneManager.Visible || run.Game.SceneManager.Enabled));
            Assert.InRange(run.Pixels(TapToStart, GameRun.White), 1500, 8000);
            // The other texts and the rate button are each checked by a white-pixel count in their
            // own area.
            Assert.InRange(run.Pixels(new Rectangle(670, 150, 125, 45), GameRun.White), 500, 3000);
            Assert.InRange(run.Pixels(new Rectangle(650, 370, 90, 35), GameRun.White), 300, 2000);
        }

        [Fact]
        public void RateOpensTheReviewPageAndKeepsTheSplash()
        {
            string output = GameRun.Output(() =>
            {
                // Both taps count as rate: the first inside the 90 × 35 area checked on the
                // splash, the second at (760, 420), right of and below it. Each must print one
                // "review:" line, and neither may start a round.
                run.Tap(650, 390);
                run.Tap(760, 420);
            });

            Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("review:")));
            Assert.False(run.OnGame(() => run.Game.InGame));
        }

        [Fact]
        public void TapAwayFromRateStartsARoundFromTheSavedBestAndTheRestingTilt()
        {
            // The stored best of 1234 must become CurrentHighScore, and the tilt held when the
            // round starts must count as level, so it gives the ship no movement direction.
            GameRun.WriteStore("score.txt", "1234");
            run.Phone.SetTilt(new Vector3(0.3f, -0.2f, -0.9f));
            try
            {
                run.Tap(300, 300);
                run.Frames(2);

                Assert.True(run.OnGame(() => run.Game.InGame));
                Assert.True(run.OnGame(() => run.Game.SceneManager.Visible && run.Game.SceneManager.Enabled));
                Assert.True(run.OnGame(() => run.Game.Components.OfType<HudComponent>().Single().Visible));
                Assert.Equal(1234, run.OnGame(() => run.State.CurrentHighScore));
                Assert.Equal(MediaState.Playing, run.OnGame(() => MediaPlayer.State));
                // A new round's clock starts at 180 s.
                Assert.Equal(TimeSpan.FromSeconds(180), run.OnGame(() => run.Game.SceneManager.GameDuration));
                Assert.Equal(Vector2.Zero, run.OnGame(() => run.State.Player.ProposedMovementDirection));
            }
            finally
            {
                run.Phone.SetTilt(null);
            }
        }

        [Fact]
        public void TiltSteersTheShipAndTheHintShowsForFiveSeconds()
        {
            // Area of the tilt hint shown at the start of a round.
            var hint = new Rectangle(270, 75, 250, 30);
            run.Start();
            // The director is stopped so that no enemy hits the ship while it moves.
            run.OnGame(() => run.State.LevelDirector.IsActive = false);
            try
            {
                Assert.InRange(run.Pixels(hint, GameRun.White), 500, 5000);

                Vector2 start = run.OnGame(() => run.State.Player.Position);
                // Tilt with Y at -0.5 moves the ship right, and tilt with X at 0.5 moves it up,
                // each by more than 20 px in 10 frames.
                run.Phone.SetTilt(new Vector3(0, -0.5f, -1));
                run.Frames(10);
                Vector2 right = run.OnGame(() => run.State.Player.Position);
                run.Phone.SetTilt(new Vector3(0.5f, 0, -1));
                run.Frames(10);
                Vector2 up = run.OnGame(() => run.State.Player.Position);
                run.Phone.SetTilt(null);

                Assert.True(right.X > start.X + 20, "right tilt moves the ship right");
                Assert.True(up.Y < right.Y - 20, "forward tilt moves the ship up");

                // Past 5 s on the round clock by more than the half second of updates MonoGame
                // runs at most before it draws again.
                run.Until(() => run.Scene<TimeSpan>("currentGameDuration") > TimeSpan.FromSeconds(5.5));
                // At most 100 white pixels left means the hint is gone.
                Assert.InRange(run.Pixels(hint, GameRun.White), 0, 100);
            }
            finally
            {
                run.Phone.SetTilt(null);
                run.OnGame(() => run.State.LevelDirector.IsActive = true);
            }
        }

        [Fact]
        public void TheShipShootsEnemiesForTheirPointsTimesTheMultiplier()
        {
            run.Start();
            // The state's own Random is kept so that the finally block can restore it for later
            // tests.
            Random random = run.OnGame(() => run.State.Random);
            try
            {
                // Waits up to 15 s for the director to bring out an enemy.
                run.Until(() => run.State.Entities.OfType<Enemy>().Any(e => e.IsActive), 15);

                // With the director's enemy seen, the field is cleared and rolls fixed, so each
                // kill below scores alone and drops nothing.
                run.OnGame(() =>
                {
                    run.State.LevelDirector.IsActive = false;
                    run.State.Entities.ForEach(e => e.IsActive = false);
                    // With 0.99, every NextDouble is 0.99 and Next(n) is (int)(n × 0.99); for
                    // example, Next(100) gives 99.
                    run.State.Random = new FixedRandom(0.99);
                });
                int score = run.OnGame(() => run.State.Player.Score);
                int kills = run.OnGame(() => run.Game.SceneManager.KillCount);

                // Two enemies 150 px either side of the ship: the pair must add 20, and the later
                // single kill at multiplier 2 another 20, which fits 10 points a kill times 1 and
                // then times 2.
                Spawn(new Vector2(-150, 0), new Vector2(150, 0));
                run.Until(() => run.Game.SceneManager.KillCount == kills + 2);
                Assert.Equal(score + 20, run.OnGame(() => run.State.Player.Score));

                run.OnGame(() =>
                {
                    // Money dropped on the ship with no velocity is picked up within frames,
                    // raising the multiplier to 2.
                    Money money = run.State.GetMoney();
                    money.Position = run.State.Player.Position;
                    money.Velocity = Vector2.Zero;
                });
                run.Until(() => run.State.Player.Multiplier == 2);

                Spawn(new Vector2(0, 150));
                run.Until(() => run.Game.SceneManager.KillCount == kills + 3);
                Assert.Equal(score + 40, run.OnGame(() => run.State.Player.Score));
            }
            finally
            {
                run.OnGame(() =>
                {
                    run.State.Random = random;
                    run.State.LevelDirector.IsActive = true;
                });
            }
        }

        /// <summary>
        /// Places one enemy of LevelOne's third enemy type at each offset from the ship, all within
        /// one game frame, and activates it directly instead of through the director.
        /// </summary>
        private void Spawn(params Vector2[] offsets)
        {
            run.OnGame(() =>
            {
                foreach (Vector2 offset in offsets)
                {
                    Enemy enemy = run.State.GetEnemyFromDefinition(Level.LevelOne.EnemyTypes[2]);
                    enemy.Position = run.State.Player.Position + offset;
                    enemy.IsActive = true;
                }
            });
        }

        [Fact]
        public void AHitClearsTheFieldAndTheShipReturnsShieldedThreeSecondsLater()
        {
            run.Start();
            // A multiplier of 2 lets the test show that the hit keeps it.
            run.OnGame(() => run.State.Player.Multiplier = 2);
            // The enemy at zero offset sits on the ship, so the hit comes at once; the one 400 px
            // away must be cleared along with it.
            Spawn(new Vector2(400, 0), Vector2.Zero);
            // The round clock when the hit came, and when the ship was last seen away and first
            // seen back, each read on the game's thread.
            TimeSpan hit = TimeSpan.Zero, away = TimeSpan.Zero, back = TimeSpan.Zero;
            run.Until(() =>
            {
                // Recomputed each frame as the round clock minus the time since death, so the
                // value kept is from the first frame that sees the ship down.
                hit = run.Scene<TimeSpan>("currentGameDuration") - run.Scene<TimeSpan>("timeSincePlayerDeath");
                return !run.State.Player.IsActive;
            });

            Assert.DoesNotContain(run.OnGame(() => run.State.Entities.ToList()), e => e.IsActive);
            Assert.Equal(2, run.OnGame(() => run.State.Player.Multiplier));

            run.Until(() =>
            {
                // Each frame stores the clock as away while the ship is down, and as back on the
                // first frame it is up, so the two readings bracket the 3 s return.
                bool active = run.State.Player.IsActive;
                if (active)
                    back = run.Scene<TimeSpan>("currentGameDuration");
                else
                    away = run.Scene<TimeSpan>("currentGameDuration");
                return active;
            });
            Assert.True(away - hit < TimeSpan.FromSeconds(3), "away until " + (away - hit));
            Assert.True(back - hit >= TimeSpan.FromSeconds(3), "back at " + (back - hit));
            // The ship comes back at the centre of the level's boundary with its shield on.
            Point centre = run.OnGame(() => run.State.ActiveScene.Boundary.Center);
            Assert.Equal(new Vector2(centre.X, centre.Y), run.OnGame(() => run.State.Player.Position));
            Assert.True(run.OnGame(() => run.State.Player.Shield.IsActive));
        }

        [Fact]
        public void BackPausesTheRoundAndItsMusicAndATapResumes()
        {
            run.Start();
            for (int i = 0; i < 2; i++)
            {
                // The second press comes in a frame that runs late, as on a slow phone: MonoGame
                // then runs several updates before it polls the input again.
                if (i == 1)
                    run.Phone.Invoke(() => System.Threading.Thread.Sleep(200));
                // Back pauses while staying in the game: the round, its music and the Exploder all
                // stop, and a tap at the screen centre, (400, 240), restarts all three.
                run.Back();
                Assert.True(run.OnGame(() => run.Game.InGame));
                Assert.True(run.OnGame(() => run.State.IsPaused));
                Assert.Equal(MediaState.Paused, run.OnGame(() => MediaPlayer.State));
                Assert.False(run.OnGame(() => run.Game.Exploder.Enabled));

                run.Tap(400, 240);
                Assert.False(run.OnGame(() => run.State.IsPaused));
                Assert.Equal(MediaState.Playing, run.OnGame(() => MediaPlayer.State));
                Assert.True(run.OnGame(() => run.Game.Exploder.Enabled));
            }
        }

        [Fact]
        public void BackWhilePausedQuitsToTheSplashAndTheNextRoundStartsAfresh()
        {
            run.Start();
            // A score of 90 lets the test show that quitting resets it to 0.
            run.OnGame(() => run.State.Player.Score = 90);
            // Letting over 1 s of round clock pass lets the next round show a fresh clock under 1
            // s.
            run.Until(() => run.Scene<TimeSpan>("currentGameDuration") > TimeSpan.FromSeconds(1));
            // The first Back pauses and the second quits to the splash.
            run.Back();
            run.Back();

            Assert.False(run.OnGame(() => run.Game.InGame));
            Assert.False(run.OnGame(() => run.Game.SceneManager.Visible || run.Game.SceneManager.Enabled));
            Assert.Equal(0, run.OnGame(() => run.State.Player.Score));

            run.Tap(300, 300);
            Assert.True(run.Playing);
            Assert.True(run.OnGame(() => run.Scene<TimeSpan>("currentGameDuration") < TimeSpan.FromSeconds(1)));
        }

        [Fact]
        public void RoundEndKeepsTheBestAndSubmitsTheScoreUnderTheNameAsked()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GameRun.LeaderboardFile));
            // Twelve tab-separated rows, p1 to p12, scoring 105, 205 up to 1205; the store starts
            // with no name and a best of 100.
            File.WriteAllLines(GameRun.LeaderboardFile, Enumerable.Range(1, 12).Select(i => "p" + i + "\t" + (i * 100 + 5)));
            GameRun.WriteStore("name.txt", null);
            GameRun.WriteStore("score.txt", "100");
            try
            {
                run.FullVersion(() =>
                {
                    // A blank name drops the submission and saves no name.
                    Console.SetIn(new StringReader("   \n"));
                    run.Start();
                    // 650 beats the stored 100, so it becomes the saved best.
                    run.EndRound(650);
                    // Waits until the prompt has read the blank line.
                    run.Until(() => Console.In.Peek() < 0);
                    Assert.Equal("650", GameRun.ReadStore("score.txt"));
                    Assert.Equal(650, run.OnGame(() => run.State.CurrentHighScore));
                    Assert.Null(GameRun.ReadStore("name.txt"));
                    // Still twelve rows: the blank name submitted nothing.
                    Assert.Equal(12, File.ReadAllLines(GameRun.LeaderboardFile).Length);

                    Console.SetIn(new StringReader("Tester\n"));
                    run.Start();
                    run.EndRound(700);
                    // Waits until ten leaderboard rows have loaded.
                    run.Until(() => run.Scene<System.Collections.Generic.List<Score>>("scores").Count == 10);

                    Assert.Equal("Tester", GameRun.ReadStore("name.txt"));
                    Assert.Equal("700", GameRun.ReadStore("score.txt"));
                    Assert.Contains("Tester\t700", File.ReadAllLines(GameRun.LeaderboardFile));
                    // Six rows, 705 to 1205, beat 700, so Tester ranks 7th of 12 + 1 = 13 entries;
                    // among the ten rows held, Tester is at index 5.
                    Assert.Equal(7, run.OnGame(() => run.Scene<int>("playerRank")));
                    Assert.Equal(13, run.OnGame(() => run.Scene<int>("numberOfLeaderboardEntries")));
                    Assert.Equal("Tester", run.OnGame(() => run.Scene<System.Collections.Generic.List<Score>>("scores")[5].UserName));
                    // The player's row is drawn in orange-red, the others in white.
                    run.Frames(2);
                    // The band at y 290 to 310 must hold orange-red pixels, and the band above
                    // must hold white ones.
                    Assert.InRange(run.Pixels(new Rectangle(255, 290, 400, 20), c => c.R > 200 && c.G < 120 && c.B < 60), 100, 3000);
                    Assert.InRange(run.Pixels(new Rectangle(255, 190, 400, 100), GameRun.White), 500, 10000);
                });
            }
            finally
            {
                // Empty input again, so any later name prompt reads nothing.
                Console.SetIn(new StringReader(string.Empty));
            }
        }

        [Fact]
        public void TrialGameOverShowsTheAdAndTheMarketplaceForFifteenSecondsThenRestarts()
        {
            // Outside FullVersion the round ends as the trial, with the banner ad and its white
            // text.
            run.Start();
            run.EndRound(0);
            Assert.True(run.OnGame(() => run.Game.SceneManager.BannerAd.Visible));
            Assert.InRange(run.Pixels(new Rectangle(195, 200, 250, 20), GameRun.White), 200, 3000);

            string output = GameRun.Output(() =>
            {
                // Of the three taps, two must print a "marketplace:" line, and none may restart
                // the round.
                run.Tap(300, 200);
                run.Tap(500, 300);
                run.Tap(300, 440);
            });
            Assert.Equal(2, output.Split('\n').Count(l => l.StartsWith("marketplace:")));
            Assert.False(run.Playing);

            // Waits up to 40 s until the ad has shown for more than 15 s; only then does a tap
            // start a new round, which hides the ad.
            run.Until(() => run.Scene<TimeSpan>("adShownFor") > TimeSpan.FromSeconds(15), 40);
            run.Tap(300, 200);
            Assert.True(run.Playing);
            Assert.False(run.OnGame(() => run.Game.SceneManager.BannerAd.Visible));
        }

        [Fact]
        public void ATapOnTheGameOverScreenRestartsTheFullVersion()
        {
            run.FullVersion(() =>
            {
                run.Start();
                for (int i = 0; i < 2; i++)
                {
                    // Twice over, a tap on the game over screen starts a new round with a score of
                    // 0 and the full game duration, so a second restart must work like the first.
                    run.EndRound(300);
                    run.Tap(300, 200);

                    Assert.True(run.Playing);
                    Assert.Equal(0, run.OnGame(() => run.State.Player.Score));
                    Assert.Equal(SceneManagerComponent.FullGameDuration, run.OnGame(() => run.Game.SceneManager.GameDuration));
                }
            });
        }

        [Fact]
        public void BackOnTheGameOverScreenReturnsToTheSplash()
        {
            run.Start();
            run.EndRound(0);
            // Back on the game over screen leads to the splash, from which a tap starts a round.
            run.Back();

            Assert.False(run.OnGame(() => run.Game.InGame));
            Assert.False(run.OnGame(() => run.Game.SceneManager.Visible));

            run.Tap(300, 300);
            Assert.True(run.Playing);
        }
    }

    /// <summary>
    /// In the "exit" collection, which ExitLast orders last, because once this test has run, the
    /// game thread is over for every test.
    /// </summary>
    [Collection("exit")]
    public class BackOnTheSplashTests
    {
        [Fact]
        public void BackOnTheSplashExitsTheGame()
        {
            GameRun run = GameRun.Shared;
            run.ToSplash();
            // PressBack instead of Back, since Back then waits for frames that an exited game no
            // longer runs.
            run.Phone.PressBack();

            SpinWaitFor(() => run.Exited);
            Assert.True(run.Exited);
        }

        private static void SpinWaitFor(Func<bool> condition)
        {
            // Returns after 20 s even if the thread is still alive, so the assertion that follows
            // decides the result.
            System.Threading.SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(20));
        }
    }
}
