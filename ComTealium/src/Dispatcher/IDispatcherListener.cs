// Members of binding interfaces, as their invokers in src/Remotecommanddispatcher/RemoteCommandDispatcher.cs implement them.
using Android.Runtime;
using System;
using System.Collections.Generic;
using System.Text;
using Java.Interop;
using Java.Lang;
using Java.Util;
using Kotlin.Coroutines;
using Kotlin.Jvm.Internal;

namespace Com.Tealium.Dispatcher
{
    public partial interface IDispatcherListener
    {
        void SuccessfulTrack ();
        void UnsuccessfulTrack (string? message);
    }
}
