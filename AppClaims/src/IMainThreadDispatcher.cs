using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Marshals work to the UI thread. Check IsMainThread before dispatching so code already on
    /// that thread can run inline. BeginInvokeOnMainThread queues the action and returns straight
    /// away. The InvokeOnMainThreadAsync overloads return a task that can be awaited. The
    /// Func&lt;Task&gt; and Func&lt;Task&lt;T&gt;&gt; overloads take async delegates, so the
    /// returned task covers the asynchronous body, not just its start. Passing an async lambda to
    /// the Action overload instead would make it async void, so its completion and exceptions would
    /// not be observed.
    /// </summary>
    public interface IMainThreadDispatcher
    {
        /// <summary>
        /// Gets a value indicating whether the current thread is the main thread.
        /// </summary>
        bool IsMainThread { get; }

        /// <summary>
        /// Invokes an <see cref="System.Action"/> on the main thread.
        /// </summary>
        /// <param name="action">The action.</param>
        void BeginInvokeOnMainThread(Action action);

        /// <summary>
        /// Gets the synchronization context of the main thread.
        /// </summary>
        /// <returns>The main thread synchronization context.</returns>
        Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync();

        /// <summary>
        /// Invokes an <see cref="Action"/> on the main thread asynchronously.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>An awaitable task.</returns>
        Task InvokeOnMainThreadAsync(Action action);

        /// <summary>
        /// Invokes an <see cref="Action"/> on the main thread asynchronously.
        /// </summary>
        Task InvokeOnMainThreadAsync(Func<Task> action);

        /// <summary>
        /// Invokes an <see cref="Func{TResult}"/> on the main thread asynchronously.
        /// </summary>
        Task<T> InvokeOnMainThreadAsync<T>(Func<T> action);

        /// <summary>
        /// Invokes an <see cref="Func{TResult}"/> on the main thread asynchronously.
        /// </summary>
        Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> action);
    }
}
