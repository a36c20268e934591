// Members of binding interfaces, as their invokers in src/Core/Messaging/IRemoteCommandListenerInvoker.cs implement them.
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging
{
    public partial interface IRemoteCommandListener
    {
        void OnProcessRemoteCommand (global::Com.Tealium.Dispatcher.IDispatch? dispatch);
        void OnRemoteCommandSend (global::Com.Tealium.Remotecommands.RemoteCommandRequest? request);
    }
}
