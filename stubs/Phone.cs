// Stand-ins for the phone's Microsoft.Phone.Shell and Microsoft.Phone.Tasks: the members the game
// calls. There is no screen lock to hold off, and the review task only writes a line.
using System;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        public IdleDetectionMode UserIdleDetectionMode { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("review: the game's review page would open here (stand-in)");
        }
    }
}
