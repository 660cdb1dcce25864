/*
 * Tests the name generator, the vector, angle, random, key and rectangle extensions, and how
 * LeaderboardProvider handles typed names. Word lists come from an in-memory ContentManager. The
 * leaderboard tests feed typed input through Console.SetIn and run the submission on the shared
 * game through GameRun.Shared.OnGame. Because they are in the "game" collection, xUnit does not
 * run them in parallel with other tests in that collection, which matters since the console reader
 * is process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ArcadeTowerDefense.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// Suggested names, the extensions, and LeaderboardProvider's name rules.
    /// </summary>
    [Collection("game")]
    public class RuleTests
    {
        /// <summary>
        /// Serves the two word lists from memory under the asset names "adjectives" and "nouns".
        /// Load casts through object, so any T other than string makes the cast throw.
        /// </summary>
        private class Words : ContentManager
        {
            private readonly Dictionary<string, string> lists;

            public Words(string adjectives, string nouns) : base(new GameServiceContainer())
            {
                lists = new Dictionary<string, string> { { "adjectives", adjectives }, { "nouns", nouns } };
            }

            public override T Load<T>(string assetName) => (T)(object)lists[assetName];
        }

        [Fact]
        public void NamesJoinACapitalisedAdjectiveAndNoun()
        {
            var generator = new NameGenerator();
            Assert.Equal("TrialNoob", generator.Generate());

            // Words are split by "\r\n" here, and both allowed results lack the carriage return.
            // The 20 draws only check that each result is allowed, not that both appear.
            generator.LoadContent(new Words("brave\r\nswift", "comet"));
            for (int i = 0; i < 20; i++)
                Assert.Contains(generator.Generate(), new[] { "BraveComet", "SwiftComet" });

            // A list holding only a newline gives no usable adjective, and Generate is expected to
            // throw rather than return a partial name.
            generator.LoadContent(new Words("\n", "comet"));
            Assert.Throws<IndexOutOfRangeException>(() => generator.Generate());
        }

        [Fact]
        public void TheShippedWordListsHoldNoEmptyWord()
        {
            // Loads the real assets from the Content folder. Splitting on '\n' means a trailing
            // newline or a stray "\r" line would produce a blank entry and fail.
            var content = new ContentManager(new GameServiceContainer(), "Content");
            foreach (string list in new[] { "adjectives", "nouns" })
                Assert.All(content.Load<string>(list).Split('\n'), word => Assert.False(string.IsNullOrWhiteSpace(word)));
        }

        [Fact]
        public void AnglesAndVectorsConvertBothWays()
        {
            // The mapping is turned half a circle from atan2: (1,0) gives pi and angle 0 gives X =
            // -1. The round trip below still returns the original vector.
            Assert.Equal(MathHelper.Pi, new Vector2(1, 0).ToRadians(), 5);
            // The zero vector must give exactly 0 rather than NaN.
            Assert.Equal(0, Vector2.Zero.ToRadians());
            Assert.Equal(-1, 0f.ToVector2().X, 5);
            foreach (Vector2 v in new[] { new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(0.6f, -0.8f) })
            {
                Vector2 back = v.ToRadians().ToVector2();
                Assert.Equal(v.X, back.X, 4);
                Assert.Equal(v.Y, back.Y, 4);
            }
        }

        [Fact]
        public void RandomVectorsAndFloatsStayWithinOne()
        {
            // Seed 7 makes the 500 draws repeatable. The two quadrant checks prove that the
            // components can be negative.
            var random = new Random(7);
            var vectors = Enumerable.Range(0, 500).Select(i => random.NextVector2()).ToList();
            Assert.All(vectors, v => Assert.True(Math.Abs(v.X) < 1 && Math.Abs(v.Y) < 1));
            Assert.Contains(vectors, v => v.X < 0 && v.Y > 0);
            Assert.Contains(vectors, v => v.X > 0 && v.Y < 0);
            Assert.All(Enumerable.Range(0, 500), i => Assert.InRange(random.NextFloat(), 0, 0.99999f));
        }

        [Fact]
        public void ModifierKeysAreAltShiftControlAndWindowsOnEitherSide()
        {
            Assert.True(Keys.LeftShift.IsModifierKey());
            Assert.True(Keys.RightWindows.IsModifierKey());
            Assert.False(Keys.A.IsModifierKey());
            Assert.False(Keys.Escape.IsModifierKey());
        }

        [Fact]
        public void RectangleContainsRoundsThePointDown()
        {
            var area = new Rectangle(0, 0, 10, 10);
            // (0.5, 9.9) floors to (0, 9), which is inside. -0.5 floors to -1, which is outside;
            // truncation would give 0. X = 10 is the exclusive right edge.
            Assert.True(RectangleExtensions.Contains(area, new Vector2(0.5f, 9.9f)));
            Assert.False(RectangleExtensions.Contains(area, new Vector2(-0.5f, 9.9f)));
            Assert.False(RectangleExtensions.Contains(area, new Vector2(10f, 5)));
        }

        private static string Submit(LeaderboardProvider provider, string typed)
        {
            Console.SetIn(new StringReader(typed));
            var done = new ManualResetEventSlim();
            try
            {
                // The callback releases the wait. The 10-second limit turns a hang into a failure.
                GameRun.Shared.OnGame(() => provider.BeginSubmitScore(10, r => done.Set()));
                Assert.True(done.Wait(TimeSpan.FromSeconds(10)), "the score was not submitted");
            }
            finally
            {
                // Resets the reader so later console reads do not see leftover text.
                Console.SetIn(new StringReader(string.Empty));
            }
            return provider.UserName;
        }

        [Fact]
        public void ANameIsCutToThirtyCharactersAndOnlyTheFirstIsSaved()
        {
            // Clears the stored name so the first submission is the one saved.
            GameRun.WriteStore("name.txt", null);
            string name = new string('n', 40);

            var first = new LeaderboardProvider(GameRun.Shared.Game, string.Empty);
            first.Initialize();
            // The two leading spaces are dropped, and the 40 characters are cut to 30.
            Assert.Equal(name.Substring(0, 30), Submit(first, "  " + name + "\n"));
            Assert.Equal(name.Substring(0, 30), GameRun.ReadStore("name.txt"));

            var second = new LeaderboardProvider(GameRun.Shared.Game, string.Empty);
            second.Initialize();
            // The second provider uses its own typed name, but the stored file keeps the first
            // name.
            Assert.Equal("Other", Submit(second, "Other\n"));
            Assert.Equal(name.Substring(0, 30), GameRun.ReadStore("name.txt"));
        }
    }
}
