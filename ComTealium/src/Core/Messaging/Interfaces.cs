// Members of binding interfaces, as the binding's files call them.
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Tealium.Core.Messaging
{
    public partial interface IValidationChangedListener
    {
        /// <summary>
        /// Register gives the Java method name, its JNI signature (one Class argument, void return)
        /// and the connector the invoker uses to route Java calls into the managed implementation.
        /// </summary>
        [Register("onRevalidate", "(Ljava/lang/Class;)V", "GetOnRevalidate_Ljava_lang_Class_Handler:Com.Tealium.Core.Messaging.IValidationChangedListenerInvoker")]
        void OnRevalidate(Java.Lang.Class @override);
    }

    public partial interface IDispatchSendListener
    {
        /// <summary>
        /// This is a Kotlin suspend function as Java sees it. The caller supplies a Continuation
        /// and gets back either the result or the coroutine-suspended marker; after a suspension,
        /// the result arrives later through the continuation.
        /// </summary>
        [Register("onDispatchSend", "(Lcom/tealium/dispatcher/Dispatch;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
        Java.Lang.Object OnDispatchSend(Com.Tealium.Dispatcher.IDispatch dispatch, Kotlin.Coroutines.IContinuation _completion);
    }

    public partial interface IBatchDispatchSendListener
    {
        /// <summary>
        /// Has the same suspend shape as OnDispatchSend, but takes a list of dispatches.
        /// </summary>
        [Register("onBatchDispatchSend", "(Ljava/util/List;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
        Java.Lang.Object OnBatchDispatchSend(IList<Com.Tealium.Dispatcher.IDispatch> dispatches, Kotlin.Coroutines.IContinuation _completion);
    }
}
