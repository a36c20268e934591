// Members of binding interfaces, as their invokers in src/Core/Messaging/IAfterDispatchSendCallbacksInvoker.cs implement them.
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging
{
    public partial interface IAfterDispatchSendCallbacks
    {
        void OnEvaluateJavascript (string? js);
        void SendRemoteCommand (global::Com.Tealium.Remotecommands.RemoteCommandRequest? request);
    }
}
