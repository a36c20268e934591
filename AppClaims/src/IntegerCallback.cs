using System;
using System.Threading.Tasks;

using Android.Runtime;

using Java.Lang;

using Xamarin.LivePerson.Infra;

namespace App.Claims
{
    /// <summary>
    /// Bridges an SDK callback whose success result is a Java Integer to a Task of int?.
    /// </summary>
    public class IntegerCallback : Java.Lang.Object, ICallback
    {
        private readonly TaskCompletionSource<int?> taskCompletionSourceInit;

        public IntegerCallback(TaskCompletionSource<int?> taskCompletionSource) =>
            this.taskCompletionSourceInit = taskCompletionSource;

        public IntegerCallback(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public void OnError(Java.Lang.Object error)
        {
            Java.Lang.Exception exception;
            try
            {
                // If the error object cannot be cast to a Java exception, the cast failure itself
                // becomes the fault, so the task is always settled.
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
                // A result that is not an Integer faults the task instead of completing it.
                var integerResult = result.JavaCast<Integer>();

                this.taskCompletionSourceInit.TrySetResult(integerResult.IntValue());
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
