/*
 * Adapts the SDK's init callback to a Task<bool>. Success completes the task with true, and
 * failure faults it with the Java exception.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;

using Java.Lang;

namespace App.Claims
{
    public class InitCallback : Java.Lang.Object, Xamarin.LivePerson.Infra.Callbacks.IInitLivePersonCallBack
    {
        private readonly TaskCompletionSource<bool> taskCompletionSourceInit;

        public InitCallback(TaskCompletionSource<bool> taskCompletionSource) =>
            this.taskCompletionSourceInit = taskCompletionSource;

        public InitCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public void OnInitFailed(Java.Lang.Exception exception) =>
            this.taskCompletionSourceInit.TrySetException(exception);

        /// <summary>
        /// This class never completes the task with false, so callers learn of failure only through
        /// the exception and must catch it when awaiting.
        /// </summary>
        public void OnInitSucceed() =>
            this.taskCompletionSourceInit.TrySetResult(true);
    }
}
