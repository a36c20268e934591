/*
 * Hands out increasing request numbers from static counters: Dark draws from one starting at
 * 10000, any other style from one at 20000.
 */
namespace App.Claims {
    public class RequestCounter {
        private static int CounterPush = 10000;
        private static int CounterLiveChat = 20000;

        public static int IncrementCounter(ToolbarStyle type) {
            int count;
            if (type == ToolbarStyle.Dark) {
                // Pre-increment, so the first Dark call returns 10001.
                count = ++CounterPush;
            } else {
                count = ++CounterLiveChat;
            }

            return count;
        }
    }
}
