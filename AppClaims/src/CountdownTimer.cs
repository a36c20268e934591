/*
 * Wraps a System.Threading.Timer that runs the callback with the given state after dueTime and
 * then every period; Cancel stops further runs but keeps the timer, and Dispose releases it.
 */
namespace App.Claims
{
    using System;
    using System.Threading;

    public sealed class CountdownTimer : IDisposable
    {
        private readonly Timer timer;

        public CountdownTimer(TimerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
        {
            this.timer = new Timer(callback, state, dueTime, period);
        }

        public void Cancel()
        {
            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            this.timer.Dispose();
        }
    }
}
