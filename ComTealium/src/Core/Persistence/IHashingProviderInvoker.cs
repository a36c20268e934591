/*
 * Lets managed code call hash on a Java object that implements the hashing-provider interface, and
 * lets Java call a managed implementation through a cached callback. Construction validates the
 * handle and keeps the object's class as a global reference for method lookup. Hash turns both
 * strings into local references and calls the Java method. It then copies the result back and
 * frees the argument references.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;


namespace Com.Tealium.Core.Persistence {
	[global::Android.Runtime.RegisterAttribute ("com/tealium/core/persistence/HashingProvider", DoNotGenerateAcw=true)]
	internal class IHashingProviderInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Persistence.IHashingProvider {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/persistence/HashingProvider", typeof (IHashingProviderInvoker));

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

		public static global::Com.Tealium.Core.Persistence.IHashingProvider? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IHashingProvider> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// A handle whose object does not implement the interface fails here with
			// InvalidCastException, and the message names the object's actual Java class.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.persistence.HashingProvider"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			// Zeroing class_ref after deleting it makes a repeated Dispose skip the delete, so the
			// same global reference is not freed twice.
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IHashingProviderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_hash_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetHash_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			// The delegate is created on the first request and cached in a static field, so every
			// instance shares it.
			if (cb_hash_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_hash_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_Hash_Ljava_lang_String_Ljava_lang_String_);
			return cb_hash_Ljava_lang_String_Ljava_lang_String_;
		}

		static IntPtr n_Hash_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_algorithm, IntPtr native_input)
		{
			global::Com.Tealium.Core.Persistence.IHashingProvider? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IHashingProvider> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? algorithm = Android.Runtime.JNIEnv.GetString (native_algorithm, JniHandleOwnership.DoNotTransfer);
			string? input = Android.Runtime.JNIEnv.GetString (native_input, JniHandleOwnership.DoNotTransfer);
			// The managed result string becomes a new Java string, and its local reference is
			// returned to the caller.
			return JNIEnv.NewString (__this.Hash (algorithm!, input!));
		}
#pragma warning restore 0169

		IntPtr id_hash_Ljava_lang_String_Ljava_lang_String_;
		public unsafe string? Hash (string? algorithm, string? input)
		{
			// The descriptor means two String arguments and a String result; the ID is looked up
			// once per instance on that object's class.
			if (id_hash_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_hash_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "hash", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;");
			IntPtr native_algorithm = JNIEnv.NewString (algorithm);
			IntPtr native_input = JNIEnv.NewString (input);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_algorithm);
			__args [1] = new JValue (native_input);
			// Arguments go in Java's order, algorithm then input. GetString copies the result into
			// a managed string and, with TransferLocalRef, releases the returned reference itself.
			string? __rm = JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_hash_Ljava_lang_String_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_algorithm);
			// Both argument references are freed only after the call returns, since Java reads
			// them during the call.
			JNIEnv.DeleteLocalRef (native_input);
			return __rm;
		}
	}
}
