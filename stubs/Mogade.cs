// Stand-in for the Mogade leaderboard service and its phone client (Mogade, Mogade.WindowsPhone).
// There is no server here: scores are kept in a file under the user's local application-data
// folder (mogade-stand-in/<leaderboard>.txt, one "name<TAB>points" line a player), so a later run
// ranks against earlier ones. Each name keeps its best score. Callbacks run before the call
// returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Mogade
{
    public enum LeaderboardScope
    {
        Overall
    }

    public enum UniqueIdStrategy
    {
        DeviceId
    }

    public class Score
    {
        public string UserName { get; set; }
        public int Points { get; set; }
    }

    public class Ranks
    {
        public int Overall { get; set; }
    }

    public class SavedScore
    {
        public Ranks Ranks { get; set; }
    }

    public class LeaderboardScores
    {
        public List<Score> Scores { get; set; }
    }

    public class Response<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
    }

    public interface IMogadeClient
    {
        void LogApplicationStart();
        void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback);
        void GetRank(string leaderboardId, int score, LeaderboardScope scope, Action<Response<int>> callback);
        void GetLeaderboardCount(string leaderboardId, LeaderboardScope scope, Action<Response<int>> callback);
        void GetLeaderboard(string leaderboardId, LeaderboardScope scope, string userName, int page, Action<Response<LeaderboardScores>> callback);
    }

    public class MogadeConfiguration
    {
        private static readonly MogadeConfiguration configuration = new MogadeConfiguration();

        public static void Configuration(Action<MogadeConfiguration> action)
        {
            action(configuration);
        }

        /// <summary>
        /// Scores here are kept by name alone, so the device is not asked for its id.
        /// </summary>
        public MogadeConfiguration UsingUniqueIdStrategy(UniqueIdStrategy strategy)
        {
            return this;
        }
    }
}

namespace Mogade.WindowsPhone
{
    public class MogadeClient : IMogadeClient
    {
        private static readonly object fileLock = new object();

        private MogadeClient()
        {
        }

        public static IMogadeClient Initialize(string gameKey, string secret)
        {
            return new MogadeClient();
        }

        /// <summary>
        /// The service counts starts for its statistics; there are none to keep here.
        /// </summary>
        public void LogApplicationStart()
        {
        }

        public void SaveScore(string leaderboardId, Score score, Action<Response<SavedScore>> callback)
        {
            int rank;
            lock (fileLock)
            {
                Dictionary<string, int> best = Load(leaderboardId);
                if (!best.TryGetValue(score.UserName, out int old) || score.Points > old)
                    best[score.UserName] = score.Points;
                File.WriteAllLines(PathOf(leaderboardId), best.Select(e => e.Key + "\t" + e.Value));
                rank = RankOf(best, score.Points);
            }
            callback(new Response<SavedScore> { Success = true, Data = new SavedScore { Ranks = new Ranks { Overall = rank } } });
        }

        public void GetRank(string leaderboardId, int score, LeaderboardScope scope, Action<Response<int>> callback)
        {
            int rank;
            lock (fileLock)
                rank = RankOf(Load(leaderboardId), score);
            callback(new Response<int> { Success = true, Data = rank });
        }

        public void GetLeaderboardCount(string leaderboardId, LeaderboardScope scope, Action<Response<int>> callback)
        {
            int count;
            lock (fileLock)
                count = Load(leaderboardId).Count;
            callback(new Response<int> { Success = true, Data = count });
        }

        /// <summary>
        /// The named player's entry with up to five entries on each side, best first; the game asks
        /// for page 0 only, so no other page is kept. A name that is not on the board counts as first.
        /// </summary>
        public void GetLeaderboard(string leaderboardId, LeaderboardScope scope, string userName, int page, Action<Response<LeaderboardScores>> callback)
        {
            List<Score> ordered;
            lock (fileLock)
                ordered = Load(leaderboardId)
                    .Select(e => new Score { UserName = e.Key, Points = e.Value })
                    .OrderByDescending(s => s.Points).ThenBy(s => s.UserName, StringComparer.Ordinal)
                    .ToList();

            int centre = Math.Max(0, ordered.FindIndex(s => s.UserName == userName));
            int first = Math.Max(0, centre - 5);
            List<Score> around = ordered.Skip(first).Take(centre + 6 - first).ToList();
            callback(new Response<LeaderboardScores> { Success = true, Data = new LeaderboardScores { Scores = around } });
        }

        private static int RankOf(Dictionary<string, int> best, int points)
        {
            return 1 + best.Values.Count(p => p > points);
        }

        private static string PathOf(string leaderboardId)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "mogade-stand-in");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, leaderboardId + ".txt");
        }

        private static Dictionary<string, int> Load(string leaderboardId)
        {
            var best = new Dictionary<string, int>();
            string path = PathOf(leaderboardId);
            if (!File.Exists(path))
                return best;

            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                best[parts[0]] = int.Parse(parts[1]);
            }
            return best;
        }
    }
}
