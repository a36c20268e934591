// Members of binding interfaces, as their invokers in src/Dispatcher/Dispatcher.cs implement them.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Dispatcher
{
    public partial interface IDispatcher
    {
        /// <summary>
        /// Enabled and Name have the same shape as the members of IModule.
        /// </summary>
        bool Enabled { get; set; }
        string Name { get; }
        /// <summary>
        /// Both send methods are Kotlin suspend functions with the same signatures as
        /// IBatchDispatchSendListener and IDispatchSendListener. Each returns either the result or
        /// the suspended marker.
        /// </summary>
        global::Java.Lang.Object OnBatchDispatchSend (global::System.Collections.Generic.IList<global::Com.Tealium.Dispatcher.IDispatch> dispatches, global::Kotlin.Coroutines.IContinuation p1);
        global::Java.Lang.Object OnDispatchSend (global::Com.Tealium.Dispatcher.IDispatch dispatch, global::Kotlin.Coroutines.IContinuation p1);
    }
}
