using ArcadeTowerDefense.Components.Video;
using System.Linq;
using Xunit;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// One test a job, played on the running game as a player plays it.
    /// </summary>
    [Collection("game")]
    public class JobTests
    {
        private readonly GameRun run;

        public JobTests(GameRun run)
        {
            this.run = run;
            run.ToSplash();
        }

        [Fact]
        public void TapAwayFromRateStartsARound()
        {
            run.Tap(300, 300);

            Assert.True(run.OnGame(() => run.Game.InGame));
            Assert.True(run.OnGame(() => run.Game.SceneManager.Visible && run.Game.SceneManager.Enabled));
            Assert.True(run.OnGame(() => run.Game.Components.OfType<HudComponent>().Single().Visible));
        }
    }
}
