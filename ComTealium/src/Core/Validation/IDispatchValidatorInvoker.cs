/*
 * Lets managed code use a Java object that implements the DispatchValidator interface. Calls go in
 * two directions. Instance members such as ShouldDrop, ShouldQueue, Enabled and Name call into the
 * Java object, using method IDs cached per instance and looked up on that object's concrete class.
 * The static n_ methods go the other way: they are entry points Java invokes to reach a managed
 * implementation. Each has a Get...Handler that builds its delegate once and caches it in a static
 * field. The constructor creates a global reference to the object's class, and Dispose releases
 * it.
 */
using System;
using Android.Runtime;
using Com.Tealium.Core;
using Com.Tealium.Dispatcher;
using Java.Interop;
using Java.Lang;

namespace Com.Tealium.Core.Validation
{
	[global::Android.Runtime.Register ("com/tealium/core/validation/DispatchValidator", DoNotGenerateAcw=true)]
	internal class IDispatchValidatorInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Validation.IDispatchValidator, global::Com.Tealium.Core.IModule {
		/// <summary>
		/// Bound to the interface class itself. Validate uses it for instance checks, while method
		/// lookups use the per-instance class_ref.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/validation/DispatchValidator", typeof (IDispatchValidatorInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Returns the object's concrete class rather than the interface class, so lookups
			// resolve against the actual implementation.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's concrete class, created in the constructor. It
		/// is owned by this instance and deleted in Dispose.
		/// </summary>
		IntPtr class_ref;

		public static IDispatchValidator? GetObject (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Validation.IDispatchValidator> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Runs inside the base-constructor argument, so a handle that does not implement the
			// interface is rejected with InvalidCastException before the base class takes over the
			// reference.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.validation.DispatchValidator"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The field is cleared after deletion so a repeated Dispose does not delete the same
			// global reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IDispatchValidatorInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// A local reference from GetObjectClass is valid only in the current JNI frame. It is
			// promoted to a global reference that lasts as long as this instance, and then the
			// local reference is freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_shouldDrop_Lcom_tealium_dispatcher_Dispatch_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the callback delegate on first request and reuses it after that. The static
		/// field keeps the delegate alive while Java can still call it.
		/// </summary>
		static Delegate GetShouldDrop_Lcom_tealium_dispatcher_Dispatch_Handler ()
		{
			if (cb_shouldDrop_Lcom_tealium_dispatcher_Dispatch_ is null)
				cb_shouldDrop_Lcom_tealium_dispatcher_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_ShouldDrop_Lcom_tealium_dispatcher_Dispatch_);
			return cb_shouldDrop_Lcom_tealium_dispatcher_Dispatch_;
		}

		static bool n_ShouldDrop_Lcom_tealium_dispatcher_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			// Java owns both incoming references, so DoNotTransfer is used and neither is released
			// here. The call is then forwarded to the managed implementation.
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Validation.IDispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer)!;
			bool __ret = __this.ShouldDrop (dispatch);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_shouldDrop_Lcom_tealium_dispatcher_Dispatch_;
		public unsafe bool ShouldDrop (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			// A zero ID means the method has not been resolved yet. It is looked up once on
			// class_ref and reused for later calls on this instance.
			if (id_shouldDrop_Lcom_tealium_dispatcher_Dispatch_ == IntPtr.Zero)
				id_shouldDrop_Lcom_tealium_dispatcher_Dispatch_ = JNIEnv.GetMethodID (class_ref, "shouldDrop", "(Lcom/tealium/dispatcher/Dispatch;)Z");
			JValue* __args = stackalloc JValue [1];
			// A null dispatch is sent as a null Java reference.
			__args [0] = new JValue (dispatch == null ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
			var __rm = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_shouldDrop_Lcom_tealium_dispatcher_Dispatch_, __args);
			return __rm;
		}

		static Delegate? cb_shouldQueue_Lcom_tealium_dispatcher_Dispatch_;
#pragma warning disable 0169
		static Delegate GetShouldQueue_Lcom_tealium_dispatcher_Dispatch_Handler ()
		{
			if (cb_shouldQueue_Lcom_tealium_dispatcher_Dispatch_ is null)
				cb_shouldQueue_Lcom_tealium_dispatcher_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_ShouldQueue_Lcom_tealium_dispatcher_Dispatch_);
			return cb_shouldQueue_Lcom_tealium_dispatcher_Dispatch_;
		}

		static bool n_ShouldQueue_Lcom_tealium_dispatcher_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Validation.IDispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer)!;
			bool __ret = __this.ShouldQueue (dispatch);
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_shouldQueue_Lcom_tealium_dispatcher_Dispatch_;
		public unsafe bool ShouldQueue (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			if (id_shouldQueue_Lcom_tealium_dispatcher_Dispatch_ == IntPtr.Zero)
				id_shouldQueue_Lcom_tealium_dispatcher_Dispatch_ = JNIEnv.GetMethodID (class_ref, "shouldQueue", "(Lcom/tealium/dispatcher/Dispatch;)Z");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (dispatch == null ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
			var __rm = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_shouldQueue_Lcom_tealium_dispatcher_Dispatch_, __args);
			return __rm;
		}

		static Delegate? cb_getEnabled;
#pragma warning disable 0169
		static Delegate GetGetEnabledHandler ()
		{
			if (cb_getEnabled is null)
				cb_getEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetEnabled);
			return cb_getEnabled;
		}

		static bool n_GetEnabled (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Validation.IDispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The cast to IModule selects that interface's Enabled property on the managed
			// implementation.
			bool __ret = ((global::Com.Tealium.Core.IModule) __this).Enabled;
			return __ret;
		}
#pragma warning restore 0169

		static Delegate? cb_setEnabled_Z;
#pragma warning disable 0169
		static Delegate GetSetEnabled_ZHandler ()
		{
			if (cb_setEnabled_Z is null)
				cb_setEnabled_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnabled_Z);
			return cb_setEnabled_Z;
		}

		static void n_SetEnabled_Z (IntPtr jnienv, IntPtr native__this, bool value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Validation.IDispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			((global::Com.Tealium.Core.IModule) __this).Enabled = value;
		}
#pragma warning restore 0169

		IntPtr id_getEnabled;
		IntPtr id_setEnabled_Z;
		public unsafe bool Enabled {
			get {
				// Getter and setter keep separate cached IDs, and each is resolved only on its
				// first use.
				if (id_getEnabled == IntPtr.Zero)
					id_getEnabled = JNIEnv.GetMethodID (class_ref, "getEnabled", "()Z");
				var __rm = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_getEnabled);
				return __rm;
			}
			set {
				if (id_setEnabled_Z == IntPtr.Zero)
					id_setEnabled_Z = JNIEnv.GetMethodID (class_ref, "setEnabled", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setEnabled_Z, __args);
			}
		}

		static Delegate? cb_getName;
#pragma warning disable 0169
		static Delegate GetGetNameHandler ()
		{
			if (cb_getName is null)
				cb_getName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetName);
			return cb_getName;
		}

		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Validation.IDispatchValidator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var __ret = ((global::Com.Tealium.Core.IModule) __this).Name;
			// The managed string is converted into a new Java string reference, which is returned
			// to the Java caller.
			return JNIEnv.NewString (__ret);
		}
#pragma warning restore 0169

		IntPtr id_getName;
		public unsafe string? Name {
			get {
				if (id_getName == IntPtr.Zero)
					id_getName = JNIEnv.GetMethodID (class_ref, "getName", "()Ljava/lang/String;");
				// TransferLocalRef frees the local reference returned by getName once it has been
				// converted to a managed string.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getName), JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
