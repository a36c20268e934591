/*
 * Runs work on the main thread, either fire-and-forget or awaited for actions, async functions and
 * value-returning functions, and exposes the main thread's synchronization context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IMainThreadDispatcher
    {
        bool IsMainThread { get; }

        void BeginInvokeOnMainThread(Action action);

        Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync();

        Task InvokeOnMainThreadAsync(Action action);

        Task InvokeOnMainThreadAsync(Func<Task> function);

        Task<T> InvokeOnMainThreadAsync<T>(Func<T> function);

        Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function);
    }
}
