/*
 * Wraps a Java object that implements the flag update listener so managed code can call it through
 * IFlagUpdateListener, and routes calls from Java into a managed implementation. Validate checks a
 * handle against the interface before the base constructor takes it. The constructor then holds a
 * global reference to the object's runtime class, which Dispose releases. Outgoing calls look up
 * onFlagUpdate on that class and pass both attributes. Incoming calls reach the static native
 * callback, which resolves managed peers and calls OnFlagUpdate.
 */
using System;
using Android.Runtime;

namespace Com.Tealium.Collect.Listeners {
	/// <summary>
	/// Binds this class to the Java interface name, and DoNotGenerateAcw marks it as wrapping an
	/// existing Java type.
	/// </summary>
	[global::Android.Runtime.Register ("com/tealium/collect/listeners/FlagUpdateListener", DoNotGenerateAcw=true)]
	internal class IFlagUpdateListenerInvoker : global::Java.Lang.Object, IFlagUpdateListener, global::Com.Tealium.Collect.Listeners.ICollectUpdateListener, global::Com.Tealium.Internal.Listeners.IMainListener, global::Java.Util.IEventListener {
		/// <summary>
		/// Global reference to the wrapped object's concrete class, set in the constructor and zero
		/// after Dispose.
		/// </summary>
		IntPtr class_ref;

		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/tealium/collect/listeners/FlagUpdateListener", typeof (IFlagUpdateListenerInvoker));

		/// <summary>
		/// Handle of the interface class itself rather than of the object's class, and Validate
		/// checks against it.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static IFlagUpdateListener GetObject (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IFlagUpdateListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Evaluated as the base-constructor argument, so a mismatched object throws
			// InvalidCastException, naming its real class, before the wrapper is built.
			if (!Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.tealium.collect.listeners.FlagUpdateListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The field is cleared after release, so disposing twice deletes the global reference
			// only once.
			if (this.class_ref != IntPtr.Zero)
				Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IFlagUpdateListenerInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference dies with the native frame, so it is made global first and
			// only then deleted.
			IntPtr local_ref = Android.Runtime.JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = Android.Runtime.JNIEnv.NewGlobalRef (local_ref);
			Android.Runtime.JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The static field keeps the delegate reachable for the life of the type, and it is
		/// created on first request.
		/// </summary>
		static Delegate cb_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_;
#pragma warning disable 0169
		static Delegate GetOnFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_Handler ()
		{
			if (cb_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_ == null)
				cb_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_);
			return cb_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_;
		}

		/// <summary>
		/// Handles calls from Java: wraps the receiver and both attributes as managed peers,
		/// leaving reference ownership with the caller, then calls OnFlagUpdate.
		/// </summary>
		static void n_OnFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Tealium.Collect.Listeners.IFlagUpdateListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Collect.Listeners.IFlagUpdateListener> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Collect.Attribute.FlagAttribute p0 = global::Java.Lang.Object.GetObject<global::Com.Tealium.Collect.Attribute.FlagAttribute> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Collect.Attribute.FlagAttribute p1 = global::Java.Lang.Object.GetObject<global::Com.Tealium.Collect.Attribute.FlagAttribute> (native_p1, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			__this.OnFlagUpdate (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_;
		public unsafe void OnFlagUpdate (global::Com.Tealium.Collect.Attribute.FlagAttribute p0, global::Com.Tealium.Collect.Attribute.FlagAttribute p1)
		{
			// The method ID is looked up once per instance; the signature lists two FlagAttribute
			// parameters and a void return and must match the Java method.
			if (id_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_ == IntPtr.Zero)
				id_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_ = JNIEnv.GetMethodID (class_ref, "onFlagUpdate", "(Lcom/tealium/collect/attribute/FlagAttribute;Lcom/tealium/collect/attribute/FlagAttribute;)V");
			// Two stack-allocated slots hold the arguments in order, with p0 first.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onFlagUpdate_Lcom_tealium_collect_attribute_FlagAttribute_Lcom_tealium_collect_attribute_FlagAttribute_, __args);
		}

	}
}
