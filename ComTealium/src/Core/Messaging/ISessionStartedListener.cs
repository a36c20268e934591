// Members of binding interfaces, as their invokers in src/Core/Messaging/ISessionStartedListenerInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging
{
    public partial interface ISessionStartedListener
    {
        void OnSessionStarted (long sessionId);
    }
}
