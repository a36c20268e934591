// Stand-in for Android.Gms.Tasks (Play services' Task and its completion listener). A task here is already
// finished when it is handed out; listeners are called on the main thread.
using System;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public abstract partial class Task : Java.Lang.Object
    {
        public abstract bool IsComplete { get; }

        public abstract bool IsSuccessful { get; }

        public abstract Java.Lang.Object Result { get; }

        public abstract Java.Lang.Exception Exception { get; }

        public virtual Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Microsoft.Maui.ApplicationModel.MainThread.Post(() => listener.OnComplete(this));
            return this;
        }
    }

    internal sealed class CompletedTask : Task
    {
        public CompletedTask(Java.Lang.Object result) => this.Result = result;

        public override bool IsComplete => true;

        public override bool IsSuccessful => true;

        public override Java.Lang.Object Result { get; }

        public override Java.Lang.Exception Exception => null;
    }
}
