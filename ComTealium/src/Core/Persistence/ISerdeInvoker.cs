/*
 * Lets managed code read the deserializer and serializer of a Java object implementing the Serde
 * interface, and lets Java read them from a managed implementation. As with the queueing invoker,
 * construction validates the handle and keeps a global reference to its runtime class. Each
 * property getter resolves its Java method ID against that class once, calls it and wraps the
 * returned local reference. The n_ methods run the other way, returning the managed property value
 * to Java as a new local reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Persistence {
	[Android.Runtime.Register ("com/tealium/core/persistence/Serde", DoNotGenerateAcw=true)]
	internal class ISerdeInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Persistence.ISerde {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/persistence/Serde", typeof (ISerdeInvoker));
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
		/// Global reference to the wrapped object's runtime class, used by both getters and
		/// released in Dispose.
		/// </summary>
		IntPtr class_ref;

		public static new global::Com.Tealium.Core.Persistence.ISerde? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.ISerde> (handle, transfer);
		}

		/// <summary>
		/// Rejects, before the base constructor runs, a handle whose object does not implement the
		/// Java Serde interface.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
				                            JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.persistence.Serde"));
			return handle;
		}

		/// <summary>
		/// Zeroing after deletion keeps a second Dispose from deleting the same global reference
		/// again.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Promotes the local class reference to a global one so it outlives the current JNI frame,
		/// then frees the local one.
		/// </summary>
		public ISerdeInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

#pragma warning disable 0169
		static Delegate cb_getDeserializer;
		static Delegate GetGetDeserializerHandler ()
		{
			if (cb_getDeserializer == null)
				cb_getDeserializer = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDeserializer);
			return cb_getDeserializer;
		}
#pragma warning restore 0169
		IntPtr id_getDeserializer;
		static IntPtr n_GetDeserializer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.ISerde __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.ISerde> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null Deserializer goes back to Java as a null handle.
			return JNIEnv.ToLocalJniHandle (__this.Deserializer);
		}

		/// <summary>
		/// Each read calls getDeserializer() on the Java object again; the wrapper takes over the
		/// returned local reference, and a null result gives null.
		/// </summary>
		public global::Com.Tealium.Core.Persistence.IDeserializer? Deserializer {
			get {
				if (id_getDeserializer == IntPtr.Zero)
					id_getDeserializer = JNIEnv.GetMethodID (class_ref, "getDeserializer", "()Lcom/tealium/core/persistence/Deserializer;");
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDeserializer> (JNIEnv.CallObjectMethod  (Handle, id_getDeserializer), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		static Delegate cb_getSerializer;
		static Delegate GetGetSerializerHandler ()
		{
			if (cb_getSerializer == null)
				cb_getSerializer = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSerializer);
			return cb_getSerializer;
		}
#pragma warning restore 0169
		IntPtr id_getSerializer;
		static IntPtr n_GetSerializer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.ISerde __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.ISerde> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Serializer);
		}

		/// <summary>
		/// Works like Deserializer but calls getSerializer() and wraps the result as ISerializer.
		/// </summary>
		public global::Com.Tealium.Core.Persistence.ISerializer? Serializer {
			get {
				if (id_getSerializer == IntPtr.Zero)
					id_getSerializer = JNIEnv.GetMethodID (class_ref, "getSerializer", "()Lcom/tealium/core/persistence/Serializer;");
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.ISerializer> (JNIEnv.CallObjectMethod  (Handle, id_getSerializer), JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
