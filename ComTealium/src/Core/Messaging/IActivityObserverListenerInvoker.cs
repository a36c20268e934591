/*
 * Lets managed code call a Java object that implements the activity observer listener, and lets
 * Java call back into a managed implementation. Outgoing calls go through OnActivityPaused,
 * OnActivityResumed and OnActivityStopped, which look up and cache a JNI method ID on the wrapped
 * object's runtime class and invoke it on Handle. Incoming calls enter through the static n_
 * methods, reached via the delegates the Get...Handler methods create. Those methods resolve the
 * managed peer and forward to the interface method. The constructor must succeed in Validate and
 * capture class_ref before any outgoing call, and Dispose releases that class reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/ActivityObserverListener", DoNotGenerateAcw=true)]
	internal class IActivityObserverListenerInvoker : global::Java.Lang.Object, IActivityObserverListener {
		/// <summary>
		/// Peer members are bound to the Java interface name, so java_class_ref below is the
		/// interface type rather than the concrete class of any wrapped object.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/ActivityObserverListener", typeof (IActivityObserverListenerInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the concrete runtime class captured in the constructor, not the interface class
		/// held by _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;

		/// <summary>
		/// Hides the base GetObject so callers get a result typed as the listener interface; it
		/// reuses an existing managed peer or wraps the handle, as the base lookup decides.
		/// </summary>
		public static new global::Com.Tealium.Core.Messaging.IActivityObserverListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IActivityObserverListener> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, so the type check happens before any peer
		/// is bound. A handle whose object does not implement the interface raises
		/// InvalidCastException naming its actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.ActivityObserverListener"));
			return handle;
		}

		/// <summary>
		/// Releases the global class reference at most once; zeroing the field makes a second
		/// Dispose skip DeleteGlobalRef.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		public IActivityObserverListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is only valid in the current JNI
			// frame. It is promoted to a global reference so later calls from any frame can use
			// it, and the local copy is then freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Static and shared by every instance, so the marshalling delegate is built once per
		/// process, not per listener.
		/// </summary>
		static Delegate? cb_onActivityPaused_Landroid_app_Activity_;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate on first request and returns the cached one afterwards.
		/// JNINativeWrapper wraps n_OnActivityPaused so Java can invoke it with the (env, this,
		/// activity) shape named by _JniMarshal_PPL_V.
		/// </summary>
		static Delegate GetOnActivityPaused_Landroid_app_Activity_Handler ()
		{
			if (cb_onActivityPaused_Landroid_app_Activity_ == null)
				cb_onActivityPaused_Landroid_app_Activity_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnActivityPaused_Landroid_app_Activity_);
			return cb_onActivityPaused_Landroid_app_Activity_;
		}

		/// <summary>
		/// Entry point when Java calls onActivityPaused on a managed implementation. Both handles
		/// stay owned by the Java caller (DoNotTransfer), so nothing is released here.
		/// </summary>
		static void n_OnActivityPaused_Landroid_app_Activity_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activity)
		{
			global::Com.Tealium.Core.Messaging.IActivityObserverListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IActivityObserverListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.App.Activity? activity = global::Java.Lang.Object.GetObject<global::Android.App.Activity> (native_activity, JniHandleOwnership.DoNotTransfer)!;
			__this.OnActivityPaused (activity);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache of the JNI method ID; zero means it has not been looked up yet.
		/// </summary>
		IntPtr id_onActivityPaused_Landroid_app_Activity_;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "Implementation of 'onActivityPaused'")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "Implementation of 'onActivityPaused'")]
		public unsafe void OnActivityPaused (global::Android.App.Activity? activity)
		{
			// The lookup runs against class_ref, the object's concrete class. The signature
			// "(Landroid/app/Activity;)V" means one Activity argument and a void return.
			if (id_onActivityPaused_Landroid_app_Activity_ == IntPtr.Zero)
				id_onActivityPaused_Landroid_app_Activity_ = JNIEnv.GetMethodID (class_ref, "onActivityPaused", "(Landroid/app/Activity;)V");
			JValue* __args = stackalloc JValue [1];
			// A null activity is passed to Java as a null reference (IntPtr.Zero) instead of
			// dereferencing it.
			__args [0] = new JValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
			// CallVoidMethod dispatches virtually on the Java object, so an override in the
			// concrete class is the one that runs.
			JNIEnv.CallVoidMethod (Handle, id_onActivityPaused_Landroid_app_Activity_, __args);
		}

		/// <summary>
		/// Cached delegate for the resumed callback, built the same way as the paused one.
		/// </summary>
		static Delegate? cb_onActivityResumed_Landroid_app_Activity_;
#pragma warning disable 0169
		static Delegate GetOnActivityResumed_Landroid_app_Activity_Handler ()
		{
			if (cb_onActivityResumed_Landroid_app_Activity_ == null)
				cb_onActivityResumed_Landroid_app_Activity_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnActivityResumed_Landroid_app_Activity_);
			return cb_onActivityResumed_Landroid_app_Activity_;
		}

		/// <summary>
		/// Mirrors the paused entry point: resolves both peers without taking ownership, then
		/// forwards to OnActivityResumed.
		/// </summary>
		static void n_OnActivityResumed_Landroid_app_Activity_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activity)
		{
			global::Com.Tealium.Core.Messaging.IActivityObserverListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IActivityObserverListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.App.Activity? activity = global::Java.Lang.Object.GetObject<global::Android.App.Activity> (native_activity, JniHandleOwnership.DoNotTransfer)!;
			__this.OnActivityResumed (activity);
		}
#pragma warning restore 0169

		IntPtr id_onActivityResumed_Landroid_app_Activity_;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "Implementation of 'onActivityResumed'")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "Implementation of 'onActivityResumed'")]
		public unsafe void OnActivityResumed (global::Android.App.Activity? activity)
		{
			// Looked up once per instance with the same one-argument void signature, then reused.
			if (id_onActivityResumed_Landroid_app_Activity_ == IntPtr.Zero)
				id_onActivityResumed_Landroid_app_Activity_ = JNIEnv.GetMethodID (class_ref, "onActivityResumed", "(Landroid/app/Activity;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onActivityResumed_Landroid_app_Activity_, __args);
		}

		/// <summary>
		/// The trailing Z in the name and signature marks the extra Java boolean parameter.
		/// </summary>
		static Delegate? cb_onActivityStopped_Landroid_app_Activity_Z;
#pragma warning disable 0169
		static Delegate GetOnActivityStopped_Landroid_app_Activity_ZHandler ()
		{
			if (cb_onActivityStopped_Landroid_app_Activity_Z == null)
				cb_onActivityStopped_Landroid_app_Activity_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZ_V) n_OnActivityStopped_Landroid_app_Activity_Z);
			return cb_onActivityStopped_Landroid_app_Activity_Z;
		}

		/// <summary>
		/// The boolean arrives as a plain value and is forwarded unchanged alongside the resolved
		/// activity peer.
		/// </summary>
		static void n_OnActivityStopped_Landroid_app_Activity_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_activity, bool isChangingConfiguration)
		{
			global::Com.Tealium.Core.Messaging.IActivityObserverListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IActivityObserverListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.App.Activity? activity = global::Java.Lang.Object.GetObject<global::Android.App.Activity> (native_activity, JniHandleOwnership.DoNotTransfer)!;
			__this.OnActivityStopped (activity, isChangingConfiguration);
		}
#pragma warning restore 0169

		IntPtr id_onActivityStopped_Landroid_app_Activity_Z;
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "Implementation of 'onActivityStopped'")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "Implementation of 'onActivityStopped'")]
		public unsafe void OnActivityStopped (global::Android.App.Activity? activity, bool isChangingConfiguration)
		{
			if (id_onActivityStopped_Landroid_app_Activity_Z == IntPtr.Zero)
				id_onActivityStopped_Landroid_app_Activity_Z = JNIEnv.GetMethodID (class_ref, "onActivityStopped", "(Landroid/app/Activity;Z)V");
			// Two slots whose order must match "(Landroid/app/Activity;Z)V": the activity handle
			// first, then the boolean.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (activity == null ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
			__args [1] = new JValue (isChangingConfiguration);
			JNIEnv.CallVoidMethod (Handle, id_onActivityStopped_Landroid_app_Activity_Z, __args);
		}

	}

}
