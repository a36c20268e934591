// Members of binding interfaces, as their invokers in src/Core/Network/INetworkClientInvoker.cs implement them.
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Network
{
    public partial interface INetworkClient
    {
        /// <summary>
        /// Both properties are settable, so the connectivity check and the listener can be replaced
        /// after construction.
        /// </summary>
        global::Com.Tealium.Core.Network.IConnectivity Connectivity { get; set; }
        global::Com.Tealium.Core.Network.INetworkClientListener NetworkClientListener { get; set; }
        /// <summary>
        /// Get, IfModified and Post are Kotlin suspend functions. Each takes a trailing
        /// Continuation and returns either its result or the suspended marker; the continuation
        /// parameters are named p1, p2 and p3 by position.
        /// </summary>
        global::Java.Lang.Object Get (string urlString, global::Kotlin.Coroutines.IContinuation p1);
        global::Java.Lang.Object IfModified (string urlString, long timestamp, global::Kotlin.Coroutines.IContinuation p2);
        global::Java.Lang.Object Post (string payload, string urlString, bool gzip, global::Kotlin.Coroutines.IContinuation p3);
        /// <summary>
        /// ValidUrl is an ordinary synchronous call with no continuation.
        /// </summary>
        bool ValidUrl (string urlString);
    }
}

namespace Com.Tealium.Core.Network
{
    public partial interface INetworkClientListener
    {
        void OnNetworkError (string message);
        /// <summary>
        /// The status arrives as an int and the body as a string.
        /// </summary>
        void OnNetworkResponse (int status, string response);
    }
}
