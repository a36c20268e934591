/*
 * Turns a Java callback carrying a boxed java.lang.Boolean into a Task<bool>. Success unwraps the
 * value into the task result. An error, or a result that cannot be cast, faults the task with a
 * Java exception. Only the first outcome sticks, because only Try* completions are used.
 */
using System;
using System.Threading.Tasks;

using Android.Runtime;

using Java.Lang;

using Xamarin.LivePerson.Infra;

namespace App.Claims
{
    public class BooleanCallback : Java.Lang.Object, ICallback
    {
        private readonly TaskCompletionSource<bool> taskCompletionSourceInit;

        public BooleanCallback(TaskCompletionSource<bool> taskCompletionSource) =>
            this.taskCompletionSourceInit = taskCompletionSource;

        public BooleanCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public void OnError(Java.Lang.Object error)
        {
            Java.Lang.Exception exception;
            try
            {
                // If the cast itself raises a Java exception, that exception faults the task in
                // place of the reported error.
                exception = error.JavaCast<Java.Lang.Exception>();
            }
            catch (Java.Lang.Exception ex)
            {
                exception = ex;
            }

            this.OnErrorInternal(exception);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            try
            {
                // A result that is not a java.lang.Boolean fails here and is sent down the error
                // path.
                var boolValue = result.JavaCast<Java.Lang.Boolean>();
                this.taskCompletionSourceInit.TrySetResult(boolValue.BooleanValue());
            }
            catch (Java.Lang.Exception ex)
            {
                this.OnErrorInternal(ex);
            }
        }

        private void OnErrorInternal(Java.Lang.Exception exception) =>
            this.taskCompletionSourceInit.TrySetException(exception);
    }
}
