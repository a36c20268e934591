/*
 * Lets .NET code call a Java object that implements the dispatcher interface through JNI, and
 * gives Java static entry points into a .NET implementation of the same members. Outgoing calls
 * each look up a JNI method ID once per instance, using the object's runtime class, then marshal
 * arguments into JValue slots and wrap the result. The constructor checks the handle against the
 * interface type and keeps a global reference to that runtime class until Dispose releases it. The
 * n_ callbacks go the other way: they resolve the managed peer from the native pointer and forward
 * to the module or listener member it implements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Dispatcher
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.dispatcher']/interface[@name='Dispatcher']"
	[global::Android.Runtime.Register ("com/tealium/dispatcher/Dispatcher", DoNotGenerateAcw=true)]
	internal class IDispatcherInvoker : global::Java.Lang.Object, IDispatcher {
		/// <summary>
		/// Class reference for the interface type itself, taken from the shared peer members; it is
		/// static because Validate needs it before the base constructor runs.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		/// <summary>
		/// Global reference to the wrapped object's concrete Java class; every instance method ID
		/// below is resolved against it, and Dispose deletes it.
		/// </summary>
		IntPtr class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

		IntPtr id_getEnabled;
		IntPtr id_setEnabled_Z;
		/// <summary>
		/// Each accessor resolves its method ID on first use and caches it in the matching field,
		/// so later calls skip the lookup.
		/// </summary>
		public unsafe bool Enabled {
			get {
				if (id_getEnabled == IntPtr.Zero)
					id_getEnabled = JNIEnv.GetMethodID (class_ref, "getEnabled", "()Z");
				return JNIEnv.CallBooleanMethod  (Handle, id_getEnabled);
			}
			set {
				if (id_setEnabled_Z == IntPtr.Zero)
					id_setEnabled_Z = JNIEnv.GetMethodID (class_ref, "setEnabled", "(Z)V");
				// The setter passes exactly one boolean argument, so a single stack-allocated slot
				// is enough and nothing is left to free.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod  (Handle, id_setEnabled_Z, __args);
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Returns the per-instance class reference rather than the interface class, so lookups
			// done by the base type see the concrete class.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns a managed wrapper for the handle; transfer decides whether the wrapper takes
		/// ownership of the caller's reference.
		/// </summary>
		public static global::Com.Tealium.Dispatcher.IDispatcher GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Rejects handles whose Java object does not implement the interface, reporting the
			// actual Java class name in the exception.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (String.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.dispatcher.Dispatcher"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The check and the reset below make a second Dispose harmless, because the global
			// reference is deleted only once.
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			// The class reference is released first and the base object after it, so the wrapped
			// handle stays valid until the end.
			base.Dispose (disposing);
		}

		public IDispatcherInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass yields a local reference that is only valid in the current JNI frame.
			// It is promoted to a global reference so it can outlive the constructor, and the
			// local one is then deleted so it does not pile up.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_getEnabled;
#pragma warning disable 0169
		/// <summary>
		/// Builds the marshalling delegate on first request and returns the cached one after that;
		/// the setName, dispatch and batch handlers follow the same pattern.
		/// </summary>
		static Delegate GetGetEnabledHandler ()
		{
			if (cb_getEnabled == null)
				cb_getEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetEnabled);
			return cb_getEnabled;
		}

		static bool n_GetEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The peer is reached through the module interface, because Enabled and Name are
			// declared there and not on the dispatcher type.
			return ((global::Com.Tealium.Core.IModule) __this).Enabled;
		}
#pragma warning restore 0169

		static Delegate cb_setEnabled_Z;
#pragma warning disable 0169
		static Delegate GetSetEnabled_ZHandler ()
		{
			if (cb_setEnabled_Z == null)
				cb_setEnabled_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnabled_Z);
			return cb_setEnabled_Z;
		}

		static void n_SetEnabled_Z (IntPtr jnienv, IntPtr native__this, bool value)
		{
			global::Com.Tealium.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			((global::Com.Tealium.Core.IModule) __this).Enabled = value;
		}
#pragma warning restore 0169

		static Delegate cb_getName;
#pragma warning disable 0169
		static Delegate GetGetNameHandler ()
		{
			if (cb_getName == null)
				cb_getName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetName);
			return cb_getName;
		}

		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// NewString turns the managed name into a Java string handle that is returned to the
			// Java caller.
			return JNIEnv.NewString (((global::Com.Tealium.Core.IModule) __this).Name);
		}
#pragma warning restore 0169

		IntPtr id_getName;
		public string Name {
			get {
				if (id_getName == IntPtr.Zero)
					id_getName = JNIEnv.GetMethodID (class_ref, "getName", "()Ljava/lang/String;");
				// TransferLocalRef lets GetString free the returned local reference after it
				// copies out the text.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getName), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_;
#pragma warning disable 0169
		static Delegate GetOnBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_Handler ()
		{
			if (cb_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_ == null)
				cb_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_OnBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_);
			return cb_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_;
		}

		/// <summary>
		/// Java calls this entry for the batch callback. The list is wrapped without taking
		/// ownership, and the listener's result goes back as a fresh local reference.
		/// </summary>
		static IntPtr n_OnBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatches, IntPtr native_p1)
		{
			global::Com.Tealium.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer leaves the reference owned by the Java caller, so the wrapper must not
			// free it.
			global::System.Collections.Generic.IList<global::Com.Tealium.Dispatcher.IDispatch> dispatches = global::Android.Runtime.JavaList<global::Com.Tealium.Dispatcher.IDispatch>.FromJniHandle (native_dispatches, JniHandleOwnership.DoNotTransfer)!;
			global::Kotlin.Coroutines.IContinuation p1 = global::Java.Lang.Object.GetObject<global::Kotlin.Coroutines.IContinuation> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle ( ((global::Com.Tealium.Core.Messaging.IBatchDispatchSendListener) __this).OnBatchDispatchSend (dispatches, p1));
		}
#pragma warning restore 0169

		IntPtr id_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_;
		/// <summary>
		/// The Continuation argument and the plain Object result match how a Kotlin suspend
		/// function appears on the JVM; the returned object is whatever the Java side returns,
		/// unchanged.
		/// </summary>
		public unsafe global::Java.Lang.Object OnBatchDispatchSend (global::System.Collections.Generic.IList<global::Com.Tealium.Dispatcher.IDispatch> dispatches, global::Kotlin.Coroutines.IContinuation p1)
		{
			if (id_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_ == IntPtr.Zero)
				id_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_ = JNIEnv.GetMethodID (class_ref, "onBatchDispatchSend", "(Ljava/util/List;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;");
			// Turns the managed list into a local JNI handle so it can be passed as the
			// java.util.List argument.
			IntPtr native_dispatches = global::Android.Runtime.JavaList<global::Com.Tealium.Dispatcher.IDispatch>.ToLocalJniHandle (dispatches);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_dispatches);
			// A null continuation is sent to Java as a null reference (IntPtr.Zero) instead of
			// throwing here.
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			// The returned local reference is handed to the wrapper, which takes ownership of it.
			global::Java.Lang.Object __ret = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (Handle, id_onBatchDispatchSend_Ljava_util_List_Lkotlin_coroutines_Continuation_, __args), JniHandleOwnership.TransferLocalRef);
			// The list handle is deleted only after the call has returned, because Java reads it
			// during the call.
			JNIEnv.DeleteLocalRef (native_dispatches);
			return __ret;
		}

		static Delegate cb_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_;
#pragma warning disable 0169
		static Delegate GetOnDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_Handler ()
		{
			if (cb_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_ == null)
				cb_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_OnDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_);
			return cb_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_;
		}

		/// <summary>
		/// Entry point for the single-dispatch callback: it resolves the peer, dispatch and
		/// continuation without taking their references, then returns the listener's result as a
		/// local handle.
		/// </summary>
		static IntPtr n_OnDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch, IntPtr native_p1)
		{
			global::Com.Tealium.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Dispatcher.IDispatch dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer)!;
			global::Kotlin.Coroutines.IContinuation p1 = global::Java.Lang.Object.GetObject<global::Kotlin.Coroutines.IContinuation> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle ( ((global::Com.Tealium.Core.Messaging.IDispatchSendListener) __this).OnDispatchSend (dispatch, p1));
		}
#pragma warning restore 0169

		IntPtr id_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_;
		public unsafe global::Java.Lang.Object OnDispatchSend (global::Com.Tealium.Dispatcher.IDispatch dispatch, global::Kotlin.Coroutines.IContinuation p1)
		{
			if (id_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_ == IntPtr.Zero)
				id_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_ = JNIEnv.GetMethodID (class_ref, "onDispatchSend", "(Lcom/tealium/dispatcher/Dispatch;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;");
			JValue* __args = stackalloc JValue [2];
			// Each argument is passed by its existing Java handle, so nothing new is allocated and
			// this method has no local references to delete, unlike the batch version.
			__args [0] = new JValue (dispatch == null ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_onDispatchSend_Lcom_tealium_dispatcher_Dispatch_Lkotlin_coroutines_Continuation_, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Links the Java type name to this managed type; JniPeerMembers, ThresholdType and
		/// java_class_ref all read from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/dispatcher/Dispatcher", typeof (IDispatcherInvoker));
	}

}
