/*
 * Wraps a Java object that implements the event-trigger interface so .NET code can call it through
 * IEventTrigger. It also supplies the entry points Java uses to reach a .NET implementation. The
 * constructor checks that the handle is an instance of the interface, then keeps the object's
 * runtime class as a global reference in class_ref, which Dispose releases. Outgoing calls look up
 * a JNI method ID against class_ref on first use and cache it per instance. Incoming calls go
 * through the static n_ methods; the Get…Handler methods named in IEventTrigger's Register
 * attributes wrap them lazily as delegates.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Tealium.Core.Events {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='EventTrigger']"
	[global::Android.Runtime.Register ("com/tealium/core/events/EventTrigger", DoNotGenerateAcw=true)]
	internal partial class IEventTriggerInvoker : global::Java.Lang.Object, IEventTrigger {
		/// <summary>
		/// java_class_ref below is the interface class used for validation, distinct from
		/// class_ref, which holds the concrete class of the wrapped object.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/events/EventTrigger", typeof (IEventTriggerInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			// Uses the wrapped object's concrete class rather than the interface, since the
			// interface has no implementation to resolve against.
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference set in the constructor and zeroed in Dispose; every method ID lookup
		/// below resolves against it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Hides the base GetObject so callers get the result typed as IEventTrigger.
		/// </summary>
		public static new IEventTrigger? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.IEventTrigger> (handle, transfer);
		}

		/// <summary>
		/// Runs as the base-constructor argument, so a wrong handle throws before any wrapper state
		/// exists. For example, a handle to an unrelated Java object gives an InvalidCastException
		/// that names that object's Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.events.EventTrigger"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Checking for zero and then resetting it makes a second Dispose skip the delete, so
			// the global reference is released at most once.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IEventTriggerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass yields a local reference that is only valid in the current native
			// frame. It is promoted to a global one because the wrapper outlives that frame, and
			// the local copy is then freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_getEventName;
#pragma warning disable 0169
		static Delegate GetGetEventNameHandler ()
		{
			// The delegate is built on first request and cached in the static field, so later
			// requests return the same instance.
			if (cb_getEventName is null)
				cb_getEventName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetEventName);
			return cb_getEventName;
		}

		static IntPtr n_GetEventName (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the Java caller still owns native__this; the '!' asserts that
			// the lookup found a managed object.
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.IEventTrigger> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed name goes back to Java as a new Java string reference.
			return JNIEnv.NewString (__this.EventName);
		}
#pragma warning restore 0169

		IntPtr id_getEventName;
		public unsafe string? EventName {
			get {
				// Zero means the ID has not been resolved yet. It is cached per instance because
				// class_ref can differ between wrapped objects.
				if (id_getEventName == IntPtr.Zero)
					id_getEventName = JNIEnv.GetMethodID (class_ref, "getEventName", "()Ljava/lang/String;");
				// TransferLocalRef lets GetString free the returned local reference once it has
				// copied the text.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getEventName), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_shouldStart_Lcom_tealium_dispatcher_Dispatch_;
#pragma warning disable 0169
		static Delegate GetShouldStart_Lcom_tealium_dispatcher_Dispatch_Handler ()
		{
			if (cb_shouldStart_Lcom_tealium_dispatcher_Dispatch_ is null)
				cb_shouldStart_Lcom_tealium_dispatcher_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_ShouldStart_Lcom_tealium_dispatcher_Dispatch_);
			return cb_shouldStart_Lcom_tealium_dispatcher_Dispatch_;
		}

		static bool n_ShouldStart_Lcom_tealium_dispatcher_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.IEventTrigger> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The dispatch is wrapped without taking ownership, since the Java caller keeps its
			// argument reference.
			var dispatch = global::Java.Lang.Object.GetObject<Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.ShouldStart (dispatch);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_shouldStart_Lcom_tealium_dispatcher_Dispatch_;
		public unsafe bool ShouldStart (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			if (id_shouldStart_Lcom_tealium_dispatcher_Dispatch_ == IntPtr.Zero)
				id_shouldStart_Lcom_tealium_dispatcher_Dispatch_ = JNIEnv.GetMethodID (class_ref, "shouldStart", "(Lcom/tealium/dispatcher/Dispatch;)Z");
			JValue* __args = stackalloc JValue[1];
			// A null dispatch is passed as a zero handle, which Java sees as null; any other value
			// must be a Java.Lang.Object or the cast throws.
			__args [0] = new JValue ((dispatch == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
			// CallBooleanMethod dispatches virtually, so the Java object's own shouldStart
			// implementation decides the result.
			bool __ret = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_shouldStart_Lcom_tealium_dispatcher_Dispatch_, __args);
			return __ret;
		}

		static Delegate? cb_shouldStop_Lcom_tealium_dispatcher_Dispatch_;
#pragma warning disable 0169
		static Delegate GetShouldStop_Lcom_tealium_dispatcher_Dispatch_Handler ()
		{
			if (cb_shouldStop_Lcom_tealium_dispatcher_Dispatch_ is null)
				cb_shouldStop_Lcom_tealium_dispatcher_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_ShouldStop_Lcom_tealium_dispatcher_Dispatch_);
			return cb_shouldStop_Lcom_tealium_dispatcher_Dispatch_;
		}

		static bool n_ShouldStop_Lcom_tealium_dispatcher_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.IEventTrigger> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var dispatch = global::Java.Lang.Object.GetObject<Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer);
			// Mirrors the start path: the Java call is forwarded to the managed ShouldStop and its
			// boolean result is returned unchanged.
			bool __ret = __this.ShouldStop (dispatch);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_shouldStop_Lcom_tealium_dispatcher_Dispatch_;
		public unsafe bool ShouldStop (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			if (id_shouldStop_Lcom_tealium_dispatcher_Dispatch_ == IntPtr.Zero)
				id_shouldStop_Lcom_tealium_dispatcher_Dispatch_ = JNIEnv.GetMethodID (class_ref, "shouldStop", "(Lcom/tealium/dispatcher/Dispatch;)Z");
			JValue* __args = stackalloc JValue[1];
			__args [0] = new JValue ((dispatch == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
			// Same as ShouldStart but against the cached shouldStop ID; the two IDs are cached
			// separately.
			bool __ret = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_shouldStop_Lcom_tealium_dispatcher_Dispatch_, __args);
			return __ret;
		}
	}
}
