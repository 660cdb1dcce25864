using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Stubs;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ArcadeTowerDefense.Tests.ExitLast", "ArcadeTowerDefense.Tests")]

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// The one game of the test process (MonoGame runs one Game a process), started as
    /// Program.Main starts it, on a thread of its own. Its files (score.txt, name.txt, the
    /// leaderboard) go under a folder of the run's own, apart from a player's.
    /// </summary>
    public class GameRun
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "atd-tests-" + Environment.ProcessId);

        public static readonly string LeaderboardFile = Path.Combine(DataFolder, "mogade-stand-in", "YOUR_MOGADE_LEADERBOARD_ID.txt");

        private static readonly Lazy<GameRun> shared = new Lazy<GameRun>(() => new GameRun());

        public static GameRun Shared => shared.Value;

        private readonly Thread thread;
        private Exception crash;

        private GameRun()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            // The name prompt reads standard input: nothing typed is Cancel unless a test types.
            Console.SetIn(new StringReader(string.Empty));
            thread = new Thread(() =>
            {
                try
                {
                    typeof(ArcadeTowerDefenseGame).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                }
                catch (Exception e)
                {
                    crash = e;
                }
            }) { IsBackground = true };
            thread.Start();
            SpinWait.SpinUntil(() => PhoneInput.Current != null || crash != null, TimeSpan.FromSeconds(60));
            Frames(2);
        }

        public PhoneInput Phone => PhoneInput.Current;

        public ArcadeTowerDefenseGame Game => (ArcadeTowerDefenseGame)Phone.Game;

        public GameState State => Game.SceneManager.GameState;

        public bool Exited => !thread.IsAlive;

        /// <summary>
        /// The scene's own flag: false once the round is over.
        /// </summary>
        public bool Playing => OnGame(() => Scene<bool>("isGamePlaying"));

        /// <summary>
        /// Runs the function inside the game's next Update and gives back its result.
        /// </summary>
        public T OnGame<T>(Func<T> function)
        {
            var result = new TaskCompletionSource<T>();
            Phone.Invoke(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            if (!result.Task.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("the game ran no frame in 30 s", crash);
            return result.Task.Result;
        }

        public void OnGame(Action action)
        {
            OnGame(() => { action(); return 0; });
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                OnGame(() => 0);
        }

        /// <summary>
        /// Waits frame by frame until the condition holds on the game's thread.
        /// </summary>
        public void Until(Func<bool> condition, double seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!OnGame(condition))
                Assert.True(DateTime.Now < end, "the game did not get there in " + seconds + " s");
        }

        public void Tap(float x, float y)
        {
            Phone.Tap(new Vector2(x, y));
            Frames(4);
        }

        public void Back()
        {
            Phone.PressBack();
            Frames(3);
        }

        /// <summary>
        /// Back until the splash shows: from play it pauses first, then quits.
        /// </summary>
        public void ToSplash()
        {
            while (OnGame(() => Game.InGame))
                Back();
        }

        /// <summary>
        /// From the splash, a tap away from "rate" starts a round.
        /// </summary>
        public void Start()
        {
            ToSplash();
            Tap(300, 300);
            Assert.True(OnGame(() => Game.InGame));
        }

        public void EndRound(int score)
        {
            OnGame(() =>
            {
                State.Player.Score = score;
                Game.SceneManager.GameDuration = TimeSpan.Zero;
            });
            Until(() => !Scene<bool>("isGamePlaying"));
        }

        /// <summary>
        /// Plays the action as the bought game, then puts the trial back, in the scene too, which
        /// keeps what it read at the end of a round.
        /// </summary>
        public void FullVersion(Action action)
        {
            Guide.IsTrialMode = false;
            try
            {
                action();
            }
            finally
            {
                Guide.IsTrialMode = true;
                OnGame(() => Game.SceneManager.IsTrial = true);
            }
        }

        public T Scene<T>(string field)
        {
            return (T)typeof(Screens.SceneManagerComponent).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.SceneManager);
        }

        /// <summary>
        /// How many pixels of the last frame in the area pass the test.
        /// </summary>
        public int Pixels(Rectangle area, Func<Color, bool> test)
        {
            Color[] frame = OnGame(() =>
            {
                var data = new Color[800 * 480];
                Game.GraphicsDevice.GetBackBufferData(data);
                return data;
            });
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
                for (int x = area.Left; x < area.Right; x++)
                    if (test(frame[y * 800 + x]))
                        count++;
            return count;
        }

        public static bool White(Color c) => c.R > 200 && c.G > 200 && c.B > 200;

        public static string ReadStore(string file)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(file))
                return null;
            using (var reader = new StreamReader(store.OpenFile(file, FileMode.Open)))
                return reader.ReadToEnd();
        }

        public static void WriteStore(string file, string text)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (text == null)
            {
                store.DeleteFile(file);
                return;
            }
            using (var writer = new StreamWriter(store.OpenFile(file, FileMode.Create)))
                writer.Write(text);
        }

        /// <summary>
        /// What the game writes to standard output while the action runs.
        /// </summary>
        public static string Output(Action action)
        {
            TextWriter original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }

    public static class Step
    {
        public static GameTime Of(double milliseconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }
    }

    /// <summary>
    /// A Random whose every roll is the same value, so chances either all pass or all fail.
    /// </summary>
    public class FixedRandom : Random
    {
        private readonly double value;

        public FixedRandom(double value)
        {
            this.value = value;
        }

        protected override double Sample() => value;

        public override double NextDouble() => value;

        public override int Next(int minValue, int maxValue) => minValue + (int)((maxValue - minValue) * value);

        public override int Next(int maxValue) => (int)(maxValue * value);
    }

    /// <summary>
    /// The test that ends the game runs after all others.
    /// </summary>
    public class ExitLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName == "exit").ToList();
        }
    }
}
