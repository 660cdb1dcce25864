// Stand-in for the phone's Microsoft.Xna.Framework.GamerServices.Guide: the trial flag, the
// marketplace and the on-screen keyboard. Nothing is sold here: the game always runs as an unpaid
// trial, and only a test's own call may change that. The keyboard is the terminal: the prompt is
// printed and one line is read from standard input.
using System;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Unpaid: true unless a test sets it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("marketplace: the game's buy page would open here (stand-in, nothing is bought)");
        }

        /// <summary>
        /// Prints the prompt and reads one line on a background thread. An empty line keeps the
        /// suggested text; the end of input is Cancel, which gives null.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            Console.WriteLine(title);
            Console.WriteLine(description);
            Console.WriteLine("type a name and press Enter [" + defaultText + "]:");

            Task<string> input = Task.Factory.StartNew(s =>
            {
                string line = Console.In.ReadLine();
                return line == string.Empty ? defaultText : line;
            }, state, TaskCreationOptions.LongRunning);

            if (callback != null)
                input.ContinueWith(t => callback(t));
            return input;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }
    }
}
