// Members of binding interfaces, as their invokers in src/Core/Messaging/ISubscribableInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging
{
    public partial interface ISubscribable
    {
        void Subscribe (global::Com.Tealium.Core.Messaging.IListener listener);
        void Unsubscribe (global::Com.Tealium.Core.Messaging.IListener listener);
    }
}
