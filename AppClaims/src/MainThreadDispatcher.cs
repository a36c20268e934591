using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
	/// <inheritdoc cref="IMainThreadDispatcher"/>
	internal sealed class MainThreadDispatcher : IMainThreadDispatcher
	{
		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public bool IsMainThread => MainThread.IsMainThread;

		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public void BeginInvokeOnMainThread(Action action) => MainThread.BeginInvokeOnMainThread(action);

		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync() => MainThread.GetMainThreadSynchronizationContextAsync();

		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public Task InvokeOnMainThreadAsync(Action action) => MainThread.InvokeOnMainThreadAsync(action);

		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public Task InvokeOnMainThreadAsync(Func<Task> function) => MainThread.InvokeOnMainThreadAsync(function);

		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public Task<T> InvokeOnMainThreadAsync<T>(Func<T> function) => MainThread.InvokeOnMainThreadAsync(function);

		/// <inheritdoc cref="IMainThreadDispatcher"/>
		public Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> function) => MainThread.InvokeOnMainThreadAsync(function);
	}
}
