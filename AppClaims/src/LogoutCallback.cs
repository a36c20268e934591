/*
 * Maps the messaging SDK's logout outcome onto a Task<bool>: true on success and false on failure,
 * and it never faults. Later callbacks are ignored because completion uses TrySetResult.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;

using Java.Lang;

using Xamarin.LivePerson.Messaging.Sdk.Api.Callbacks;

namespace App.Claims
{
    public class LogoutCallback : Java.Lang.Object, ILogoutLivePersonCallback
    {
        private readonly TaskCompletionSource<bool> taskCompletionSource;

        public LogoutCallback(TaskCompletionSource<bool> taskCompletionSource) =>
            this.taskCompletionSource = taskCompletionSource;

        public LogoutCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Failure carries no error detail, so false is all the caller learns.
        /// </summary>
        public void OnLogoutFailed() =>
            this.taskCompletionSource.TrySetResult(false);

        public void OnLogoutSucceed() =>
            this.taskCompletionSource.TrySetResult(true);
    }
}
