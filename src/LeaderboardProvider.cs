/*
 * Wraps a Mogade leaderboard client for score ranking, listing, counting and submission.
 * Initialize configures device-based unique IDs and creates the client, so it must run before any
 * Begin method. Each Begin method returns without calling its callback when no network is
 * available; otherwise the request and callback go to the client. Submitting a score without a
 * user name first asks the player for one.
 */
using System;
using Microsoft.Xna.Framework;
using Mogade;
using Mogade.WindowsPhone;
using Microsoft.Xna.Framework.GamerServices;
using System.Net.NetworkInformation;

namespace ArcadeTowerDefense
{
    public class LeaderboardProvider : GameComponent
    {
        private IMogadeClient client;

        private static string key = "YOUR_MOGADE_GAME_KEY";
        private static string secret = "YOUR_MOGADE_SECRET";

        private static String leaderboard = "YOUR_MOGADE_LEADERBOARD_ID";

        public String UserName { get; set; }

        public LeaderboardProvider(Game g, string username) : base(g){ UserName = username; }

        /// <summary>
        /// The client is created regardless of connectivity; only the application-start log is
        /// skipped offline.
        /// </summary>
        public void Initialize()
        {
            MogadeConfiguration.Configuration(c => { c.UsingUniqueIdStrategy(UniqueIdStrategy.DeviceId); });
            this.client = MogadeClient.Initialize(key, secret);

            if (NetworkInterface.GetIsNetworkAvailable())
                client.LogApplicationStart();
        }
        
        public void BeginGetRank(int score, Action<Response<int>> callback)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return;

            client.GetRank(leaderboard, score, LeaderboardScope.Overall, callback);
        }

        public void BeginGetLeaderboard(Action<Response<LeaderboardScores>> callback)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return;

            client.GetLeaderboard(leaderboard, LeaderboardScope.Overall, UserName, 0, callback);
        }

        public void BeginGetLeaderboardCount(Action<Response<int>> callback)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return;

            client.GetLeaderboardCount(leaderboard, LeaderboardScope.Overall, callback);
        }

        public void BeginSubmitScore(int score, Action<Response<SavedScore>> callback)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return;

            // Deferred so the score is saved only once a name exists, either right away or from
            // the keyboard callback.
            Action saveScore = () =>
            {
                client.SaveScore(leaderboard, new Score { UserName = this.UserName, Points = score }, callback);
            };


            if (String.IsNullOrEmpty(UserName))
            {
                NameGenerator generator = new NameGenerator();
                string name = generator.Generate();
                generator.LoadContent(Game.Content);
                // The keyboard is pre-filled with a generated name. If the player cancels or
                // enters only whitespace, the score is not saved and callback is never invoked.
                // Names longer than 30 characters are cut to the first 30.
                Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One, "Submit your score!", "Providing a name will allow you to submit your high score! This name will be associated with your device.", generator.Generate(), ar =>
                {
                    name = Guide.EndShowKeyboardInput(ar);
                    if (name == null)
                        return;
                    name = name.Trim();
                    if (name.Length == 0)
                        return;
                    else if (name.Length > 30)
                        name = name.Substring(0, 30);
                    // UserName is set before saveScore runs, so the lambda sends the entered name.
                    UserName = name;

                    SaveName(name);
                    saveScore();
                }, null);
            }
            else
            {
                saveScore();
            }
                
        }


        /// <summary>
        /// Writes name.txt only if that file does not exist yet, so an existing stored name is kept
        /// even when UserName changes for this session.
        /// </summary>
        void SaveName(string name)
        {
            using var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists("name.txt"))
                return;
            using (var isoStream = store.OpenFile("name.txt", System.IO.FileMode.Create))
            using (var writer = new System.IO.StreamWriter(isoStream))
                writer.Write(name);
        }
    }
}
