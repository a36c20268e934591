/*
 * Wraps a Java object that implements the deserializer interface so managed code can call
 * deserialize through JNI, and gives Java a callback to reach a managed implementation. The
 * constructor checks the handle and keeps the object's runtime class as a global reference.
 * Deserialize uses that reference to look up the Java method once and reuses it on later calls.
 * Dispose releases the class reference before the base wrapper is disposed.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;


namespace Com.Tealium.Core.Persistence {
	[global::Android.Runtime.RegisterAttribute ("com/tealium/core/persistence/Deserializer", DoNotGenerateAcw=true)]
	internal class IDeserializerInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Persistence.IDeserializer {
		/// <summary>
		/// Static and shared by all instances; its class handle is the interface type that Validate
		/// tests, whereas class_ref holds each object's concrete class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/persistence/Deserializer", typeof (IDeserializerInvoker));

		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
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

		public static global::Com.Tealium.Core.Persistence.IDeserializer? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDeserializer> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// This runs before the base constructor takes the handle, so an object that does not
			// implement the interface throws InvalidCastException and is never wrapped.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.persistence.Deserializer"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IDeserializerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			// GetObjectClass returns a local reference that is valid only in the current JNI
			// frame; a global copy keeps class_ref usable for later lookups, and the local one is
			// freed at once.
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_deserialize_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetDeserialize_Ljava_lang_String_Handler ()
		{
			if (cb_deserialize_Ljava_lang_String_ == null)
				cb_deserialize_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Deserialize_Ljava_lang_String_);
			return cb_deserialize_Ljava_lang_String_;
		}

		static IntPtr n_Deserialize_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_value)
		{
			// Java lands here when it calls a managed implementation; the peer and the string are
			// read without taking over the caller's references, and the result goes back as a new
			// local reference.
			global::Com.Tealium.Core.Persistence.IDeserializer? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDeserializer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? value = Android.Runtime.JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Deserialize (value!));
		}
#pragma warning restore 0169

		IntPtr id_deserialize_Ljava_lang_String_;
		public unsafe global::Java.Lang.Object Deserialize (string? value)
		{
			if (id_deserialize_Ljava_lang_String_ == IntPtr.Zero)
				id_deserialize_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "deserialize", "(Ljava/lang/String;)Ljava/lang/Object;");
			IntPtr native_value = JNIEnv.NewString (value);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_value);
			// TransferLocalRef hands the returned reference to the wrapper; only the argument
			// string is freed, and only after the call, because Java reads it during the call.
			var __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Object>(JNIEnv.CallObjectMethod (Handle, id_deserialize_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef)!;
			JNIEnv.DeleteLocalRef (native_value);
			return __rm;
		}
	}
}
