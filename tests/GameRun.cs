using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ArcadeTowerDefense;
using Stubs;
using Xunit;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// The one game of the test process, started as Program.Main starts it, on a thread of its
    /// own. Its files (score.txt, name.txt, the leaderboard) go under a folder of the run's own.
    /// </summary>
    public class GameRun : IDisposable
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "atd-tests-" + Environment.ProcessId);

        private readonly Thread thread;
        private Exception crash;

        public GameRun()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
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
            });
            thread.Start();
            SpinWait.SpinUntil(() => PhoneInput.Current != null || crash != null, TimeSpan.FromSeconds(60));
            Frames(2);
        }

        public PhoneInput Phone => PhoneInput.Current;

        public ArcadeTowerDefenseGame Game => (ArcadeTowerDefenseGame)Phone.Game;

        public bool Exited => !thread.IsAlive;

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
            Phone.Tap(new Microsoft.Xna.Framework.Vector2(x, y));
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

        public void Dispose()
        {
            if (!Exited)
                Phone.Invoke(() => Game.Exit());
            thread.Join(TimeSpan.FromSeconds(30));
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameRun>
    {
    }
}
