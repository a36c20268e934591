// Members of binding interfaces, as their invokers in src/Core/Messaging/IActivityObserverListenerInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging
{
    public partial interface IActivityObserverListener
    {
        void OnActivityPaused (global::Android.App.Activity? activity);
        void OnActivityResumed (global::Android.App.Activity? activity);
        void OnActivityStopped (global::Android.App.Activity? activity, bool isChangingConfiguration);
    }
}
