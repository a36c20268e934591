/*
 * Wraps a Java com/tealium/core/messaging/SessionStartedListener so managed code can call
 * onSessionStarted with a long session id. It also provides a static callback that Java uses to
 * reach a managed implementation. The class reference, method ID caching and disposal follow the
 * same steps as the other listener wrappers.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/SessionStartedListener", DoNotGenerateAcw=true)]
	internal class ISessionStartedListenerInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Messaging.ISessionStartedListener {

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;

		public static new ISessionStartedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.ISessionStartedListener> (handle, transfer);
		}

		/// <summary>
		/// Throws InvalidCastException before the base constructor runs when the handle's object
		/// does not implement SessionStartedListener.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.SessionStartedListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing after the delete keeps a repeated Dispose from freeing the same global
			// reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ISessionStartedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference is made global so it outlives this JNI frame, then the
			// local is deleted.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_onSessionStarted_J;
#pragma warning disable 0169
		static Delegate GetOnSessionStarted_JHandler ()
		{
			// _JniMarshal_PPJ_V matches a native method that takes the environment, the receiver
			// and one 64-bit long, and returns void.
			if (cb_onSessionStarted_J == null)
				cb_onSessionStarted_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_OnSessionStarted_J);
			return cb_onSessionStarted_J;
		}

		static void n_OnSessionStarted_J (IntPtr jnienv, IntPtr native__this, long sessionId)
		{
			// The long arrives by value, so only the receiver needs a handle lookup before the
			// call is forwarded.
			global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.ISessionStartedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.OnSessionStarted (sessionId);
		}
#pragma warning restore 0169

		IntPtr id_onSessionStarted_J;
		public unsafe void OnSessionStarted (long sessionId)
		{
			if (id_onSessionStarted_J == IntPtr.Zero)
				id_onSessionStarted_J = JNIEnv.GetMethodID (class_ref, "onSessionStarted", "(J)V");
			JValue* __args = stackalloc JValue [1];
			// The session id is copied as a primitive, so no null check or object handle is
			// involved.
			__args [0] = new JValue (sessionId);
			JNIEnv.CallVoidMethod  (Handle, id_onSessionStarted_J, __args);
		}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/SessionStartedListener", typeof (ISessionStartedListenerInvoker));
	}
}
