/*
 * Wraps a Java com/tealium/core/messaging/Subscribable so managed code can add or remove Listener
 * objects on it, and lets Java call into a managed Subscribable. Construction validates the handle
 * and keeps a global reference to the object's class. Subscribe and Unsubscribe each look up their
 * method ID on that class the first time, cache it on the instance, and make a void JNI call with
 * the listener's handle. The static callbacks go the other way, turning the Java receiver and
 * listener handles back into managed objects. Dispose frees the class reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/Subscribable", DoNotGenerateAcw=true)]
	internal class ISubscribableInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Messaging.ISubscribable {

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

		/// <summary>
		/// Global class reference used for every method ID lookup; it is only non-zero between
		/// construction and Dispose.
		/// </summary>
		IntPtr class_ref;

		public static new ISubscribable GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.ISubscribable> (handle, transfer);
		}

		/// <summary>
		/// Called inside the base-constructor call so an object of the wrong Java type never
		/// becomes a wrapper; the exception message gives the actual class name.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.Subscribable"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Checking for zero and then zeroing keeps repeated Dispose calls from deleting the
			// same reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ISubscribableInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local reference from GetObjectClass is promoted to global for the wrapper's
			// lifetime, then released so local references do not pile up.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_subscribe_Lcom_tealium_core_messaging_Listener_;
#pragma warning disable 0169
		static Delegate GetSubscribe_Lcom_tealium_core_messaging_Listener_Handler ()
		{
			// Created once and cached in the static field; later requests get the same delegate.
			if (cb_subscribe_Lcom_tealium_core_messaging_Listener_ == null)
				cb_subscribe_Lcom_tealium_core_messaging_Listener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Subscribe_Lcom_tealium_core_messaging_Listener_);
			return cb_subscribe_Lcom_tealium_core_messaging_Listener_;
		}

		/// <summary>
		/// Both handles are borrowed with DoNotTransfer, so the Java caller keeps ownership of the
		/// receiver and listener references.
		/// </summary>
		static void n_Subscribe_Lcom_tealium_core_messaging_Listener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Com.Tealium.Core.Messaging.ISubscribable __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.ISubscribable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Core.Messaging.IListener listener = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IListener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
			__this.Subscribe (listener);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache for subscribe; zero until the first call.
		/// </summary>
		IntPtr id_subscribe_Lcom_tealium_core_messaging_Listener_;
		public unsafe void Subscribe (global::Com.Tealium.Core.Messaging.IListener listener)
		{
			if (id_subscribe_Lcom_tealium_core_messaging_Listener_ == IntPtr.Zero)
				id_subscribe_Lcom_tealium_core_messaging_Listener_ = JNIEnv.GetMethodID (class_ref, "subscribe", "(Lcom/tealium/core/messaging/Listener;)V");
			JValue* __args = stackalloc JValue [1];
			// A null listener becomes a null Java reference; otherwise the listener is cast to
			// Java.Lang.Object to reach its existing handle.
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_subscribe_Lcom_tealium_core_messaging_Listener_, __args);
		}

		static Delegate cb_unsubscribe_Lcom_tealium_core_messaging_Listener_;
#pragma warning disable 0169
		static Delegate GetUnsubscribe_Lcom_tealium_core_messaging_Listener_Handler ()
		{
			if (cb_unsubscribe_Lcom_tealium_core_messaging_Listener_ == null)
				cb_unsubscribe_Lcom_tealium_core_messaging_Listener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Unsubscribe_Lcom_tealium_core_messaging_Listener_);
			return cb_unsubscribe_Lcom_tealium_core_messaging_Listener_;
		}

		/// <summary>
		/// Mirrors the subscribe callback but forwards to Unsubscribe.
		/// </summary>
		static void n_Unsubscribe_Lcom_tealium_core_messaging_Listener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Com.Tealium.Core.Messaging.ISubscribable __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.ISubscribable> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Core.Messaging.IListener listener = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IListener> (native_listener, JniHandleOwnership.DoNotTransfer)!;
			__this.Unsubscribe (listener);
		}
#pragma warning restore 0169

		IntPtr id_unsubscribe_Lcom_tealium_core_messaging_Listener_;
		public unsafe void Unsubscribe (global::Com.Tealium.Core.Messaging.IListener listener)
		{
			if (id_unsubscribe_Lcom_tealium_core_messaging_Listener_ == IntPtr.Zero)
				id_unsubscribe_Lcom_tealium_core_messaging_Listener_ = JNIEnv.GetMethodID (class_ref, "unsubscribe", "(Lcom/tealium/core/messaging/Listener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_unsubscribe_Lcom_tealium_core_messaging_Listener_, __args);
		}

		/// <summary>
		/// Links the Java interface name to this type; the static class reference and ThresholdType
		/// come from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/Subscribable", typeof (ISubscribableInvoker));
	}
}
