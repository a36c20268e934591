/*
 * Wraps a Java com/tealium/core/messaging/ValidationChangedListener so managed code can call
 * onRevalidate with a java.lang.Class argument. It also lets Java call a managed implementation
 * through a static callback. Handle checking, class reference handling, method ID caching and
 * disposal follow the same steps as the other listener wrappers.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Messaging {
	[global::Android.Runtime.Register ("com/tealium/core/messaging/ValidationChangedListener", DoNotGenerateAcw=true)]
	internal class IValidationChangedListenerInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Messaging.IValidationChangedListener {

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

		public static new IValidationChangedListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IValidationChangedListener> (handle, transfer);
		}

		/// <summary>
		/// Throws InvalidCastException before the base constructor runs if the object does not
		/// implement ValidationChangedListener.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.messaging.ValidationChangedListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Zeroing after the delete keeps a second Dispose from freeing the reference again.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IValidationChangedListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The class reference is held globally for the wrapper's lifetime; the local one is
			// freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate cb_onRevalidate_Ljava_lang_Class_;
#pragma warning disable 0169
		static Delegate GetOnRevalidate_Ljava_lang_Class_Handler ()
		{
			if (cb_onRevalidate_Ljava_lang_Class_ == null)
				cb_onRevalidate_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnRevalidate_Ljava_lang_Class_);
			return cb_onRevalidate_Ljava_lang_Class_;
		}

		static void n_OnRevalidate_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native__override)
		{
			global::Com.Tealium.Core.Messaging.IValidationChangedListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Messaging.IValidationChangedListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Class @override = global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (native__override, JniHandleOwnership.DoNotTransfer)!;
			__this.OnRevalidate (@override);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache; the lookup with signature (Ljava/lang/Class;)V runs only on the
		/// first call.
		/// </summary>
		IntPtr id_onRevalidate_Ljava_lang_Class_;
		public unsafe void OnRevalidate (global::Java.Lang.Class @override)
		{
			if (id_onRevalidate_Ljava_lang_Class_ == IntPtr.Zero)
				id_onRevalidate_Ljava_lang_Class_ = JNIEnv.GetMethodID (class_ref, "onRevalidate", "(Ljava/lang/Class;)V");
			JValue* __args = stackalloc JValue [1];
			// A null class argument is passed to Java as a null reference; otherwise the existing
			// handle is used.
			__args [0] = new JValue (@override == null ? IntPtr.Zero : ((global::Java.Lang.Object) @override).Handle);
			JNIEnv.CallVoidMethod  (Handle, id_onRevalidate_Ljava_lang_Class_, __args);
		}

		/// <summary>
		/// Binds the Java interface name to this type; the static class reference and ThresholdType
		/// come from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/ValidationChangedListener", typeof (IValidationChangedListenerInvoker));
	}
}
