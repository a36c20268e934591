/*
 * Adapts a Java callback into a .NET task. An error completes the task with false, and success
 * completes it with true. The supplied onFailure action runs on error, and also on success when
 * the result does not parse as true. That action is started but not awaited.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;

using Java.Lang;

using Xamarin.LivePerson.Infra;

namespace App.Claims
{
    public class ActionCallback : Java.Lang.Object, ICallback
    {
        private readonly TaskCompletionSource<bool> taskCompletionSource;
        private readonly Func<Task> onFailure;

        public ActionCallback(TaskCompletionSource<bool> taskCompletionSource, Func<Task> onFailure)
        {
            this.taskCompletionSource = taskCompletionSource;
            this.onFailure = onFailure;
        }

        public ActionCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public void OnError(Java.Lang.Object error)
        {
            this.onFailure();
            // SetResult, unlike TrySetResult, throws if the task is already completed, so each
            // instance must get at most one callback.
            this.taskCompletionSource.SetResult(false);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            // TryParse accepts only "true" or "false" in any letter case; any other text leaves
            // logoutInitiated false, so onFailure runs.
            bool.TryParse((string)result, out var logoutInitiated);

            if (!logoutInitiated)
            {
                this.onFailure();
            }

            // The task gets true here even when onFailure ran, so true only means the call ended
            // without an error.
            this.taskCompletionSource.SetResult(true);
        }
    }
}
