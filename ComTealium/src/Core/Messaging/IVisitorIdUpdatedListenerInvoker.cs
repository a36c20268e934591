/*
 * Bridges a Java listener interface that is told when the visitor ID changes. It wraps a Java
 * listener so .NET can call OnVisitorIdUpdated, and it provides the callback path Java takes to
 * reach a .NET listener. The lifecycle matches the other invokers: the handle is checked against
 * the interface, the object's runtime class is held as a global reference until Dispose, and the
 * method ID is resolved lazily against that class.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Tealium.Core.Messaging
{

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core.messaging']/interface[@name='VisitorIdUpdatedListener']"
	[global::Android.Runtime.Register ("com/tealium/core/messaging/VisitorIdUpdatedListener", DoNotGenerateAcw=true)]
	internal partial class IVisitorIdUpdatedListenerInvoker : global::Java.Lang.Object, IVisitorIdUpdatedListener {

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/VisitorIdUpdatedListener", typeof (IVisitorIdUpdatedListenerInvoker));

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

		public static new IVisitorIdUpdatedListener? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IVisitorIdUpdatedListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// Fails construction with the Java class name of the offending object when the handle
			// does not implement the listener interface.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.tealium.core.messaging.VisitorIdUpdatedListener'.");
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IVisitorIdUpdatedListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference is promoted to a global one so it remains valid after this
			// native frame returns, then the local reference is freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_onVisitorIdUpdated_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnVisitorIdUpdated_Ljava_lang_String_Handler ()
		{
			// The callback delegate is created once on first request and reused afterwards.
			if (cb_onVisitorIdUpdated_Ljava_lang_String_ is null)
				cb_onVisitorIdUpdated_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnVisitorIdUpdated_Ljava_lang_String_);
			return cb_onVisitorIdUpdated_Ljava_lang_String_;
		}

		static void n_OnVisitorIdUpdated_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_visitorId)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Messaging.IVisitorIdUpdatedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java string is copied into a managed string without taking ownership, since the
			// caller's frame owns the argument reference.
			string? visitorId = JNIEnv.GetString (native_visitorId, JniHandleOwnership.DoNotTransfer);
			__this.OnVisitorIdUpdated (visitorId!);
		}
#pragma warning restore 0169

		IntPtr id_onVisitorIdUpdated_Ljava_lang_String_;
		public unsafe void OnVisitorIdUpdated (string visitorId)
		{
			// Resolved on first call against this object's concrete class and cached for later
			// calls on the same wrapper.
			if (id_onVisitorIdUpdated_Ljava_lang_String_ == IntPtr.Zero)
				id_onVisitorIdUpdated_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onVisitorIdUpdated", "(Ljava/lang/String;)V");
			// The managed ID becomes a Java string local reference, which is deleted once the Java
			// call has returned.
			IntPtr native_visitorId = JNIEnv.NewString (visitorId);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_visitorId);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onVisitorIdUpdated_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_visitorId);
		}

	}
}
