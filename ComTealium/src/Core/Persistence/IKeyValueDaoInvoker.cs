/*
 * Wraps a Java key-value store object so managed code can call it through JNI, and provides the
 * static callbacks through which Java reaches a managed implementation of the same interface. The
 * constructor validates the handle and keeps the object's concrete class as a global reference
 * until Dispose. Each wrapper method resolves its Java method ID against that class on first use
 * and caches it per instance. Object arguments become local references that are freed after the
 * call. Map and list results come back through JavaDictionary and JavaList as IDictionary and
 * IList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;
using Java.Interop;


namespace Com.Tealium.Core.Persistence {

	[global::Android.Runtime.RegisterAttribute ("com/tealium/core/persistence/KeyValueDao", DoNotGenerateAcw=true)]
	internal class IKeyValueDaoInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Persistence.IKeyValueDao {
		/// <summary>
		/// This is shared static metadata; its class handle is the interface type that Validate
		/// checks, which differs from the per-object class_ref.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/persistence/KeyValueDao", typeof (IKeyValueDaoInvoker));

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

		public static global::Com.Tealium.Core.Persistence.IKeyValueDao? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// This runs before the base constructor stores the handle, so a non-matching object
			// throws InvalidCastException and is never wrapped.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.persistence.KeyValueDao"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The delete is skipped once class_ref is zero, so disposing twice frees the global
			// reference only once.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IKeyValueDaoInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			// The object's class is promoted from a local to a global reference so that it stays
			// valid across calls; every method ID below is resolved against it.
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_getAll;
#pragma warning disable 0169
		static Delegate GetGetAllHandler ()
		{
			// Each handler getter creates its JNI-callable delegate on the first request and
			// caches it statically, so all instances share one delegate per Java method.
			if (cb_getAll == null)
				cb_getAll = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAll);
			return cb_getAll;
		}

		static IntPtr n_GetAll (IntPtr jnienv, IntPtr native__this)
		{
			// Java calling getAll on a managed implementation lands here. The peer is found
			// without taking over the caller's reference, and the All dictionary is turned into a
			// new local Map reference for Java.
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JavaDictionary.ToLocalJniHandle (__this.All);
		}
#pragma warning restore 0169

		IntPtr id_getAll;
		public unsafe global::System.Collections.IDictionary All {
			get {
				// The ID is looked up once per instance; the descriptor means no arguments and a
				// java.util.Map result.
				if (id_getAll == IntPtr.Zero)
					id_getAll = JNIEnv.GetMethodID (class_ref, "getAll", "()Ljava/util/Map;");
				// TransferLocalRef gives the returned Map reference to the JavaDictionary wrapper,
				// so it is not deleted here.
				return JavaDictionary.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_getAll), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate? cb_clear;
#pragma warning disable 0169
		static Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_clear;
		}

		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// This void callback finds the managed peer and calls Clear, returning nothing to
			// Java.
			__this.Clear ();
		}
#pragma warning restore 0169

		IntPtr id_clear;
		public void Clear ()
		{
			if (id_clear == IntPtr.Zero)
				id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
			// There are no arguments and the result is void, so there is no reference to create or
			// free.
			JNIEnv.CallVoidMethod  (Handle, id_clear);
		}

		static Delegate? cb_contains_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetContains_Ljava_lang_Object_Handler ()
		{
			if (cb_contains_Ljava_lang_Object_ == null)
				cb_contains_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_Contains_Ljava_lang_Object_);
			return cb_contains_Ljava_lang_Object_;
		}

		static bool n_Contains_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The key handle is borrowed from Java, so the peer lookup does not take ownership of
			// it.
			var key = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_key, JniHandleOwnership.DoNotTransfer)!;
			// The bool result crosses JNI by value and needs no conversion.
			return __this.Contains (key);
		}
#pragma warning restore 0169

		IntPtr id_contains_Ljava_lang_Object_;
		public unsafe bool Contains (global::Java.Lang.Object? key)
		{
			// The descriptor means one Object argument and a boolean result; the lookup fails if
			// it does not match the Java method.
			if (id_contains_Ljava_lang_Object_ == IntPtr.Zero)
				id_contains_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "contains", "(Ljava/lang/Object;)Z");
			// The key becomes a fresh local reference owned by this method; it must stay alive
			// through CallBooleanMethod and is deleted just after.
			IntPtr native_key = JNIEnv.ToLocalJniHandle (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			var __rm = JNIEnv.CallBooleanMethod (Handle, id_contains_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

		static Delegate? cb_count;
#pragma warning disable 0169
		static Delegate GetCountHandler ()
		{
			if (cb_count == null)
				cb_count = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_Count);
			return cb_count;
		}

		static int n_Count (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed Count value goes straight back to Java as a JNI int.
			return __this.Count ();
		}
#pragma warning restore 0169

		IntPtr id_count;
		public int Count ()
		{
			if (id_count == IntPtr.Zero)
				id_count = JNIEnv.GetMethodID (class_ref, "count", "()I");
			// The int result is returned by value, so unlike the object-returning calls there is
			// no reference to take over.
			return JNIEnv.CallIntMethod  (Handle, id_count);
		}

		static Delegate? cb_delete_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetDelete_Ljava_lang_Object_Handler ()
		{
			if (cb_delete_Ljava_lang_Object_ == null)
				cb_delete_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Delete_Ljava_lang_Object_);
			return cb_delete_Ljava_lang_Object_;
		}

		static void n_Delete_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var key = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_key, JniHandleOwnership.DoNotTransfer)!;
			__this.Delete (key);
		}
#pragma warning restore 0169

		IntPtr id_delete_Ljava_lang_Object_;
		public unsafe void Delete (global::Java.Lang.Object? key)
		{
			if (id_delete_Ljava_lang_Object_ == IntPtr.Zero)
				id_delete_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "delete", "(Ljava/lang/Object;)V");
			IntPtr native_key = JNIEnv.ToLocalJniHandle (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			// Deleting native_key before this call would hand Java a dead reference, which is why
			// the delete comes after the call.
			JNIEnv.CallVoidMethod (Handle, id_delete_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

		static Delegate? cb_get_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetGet_Ljava_lang_Object_Handler ()
		{
			if (cb_get_Ljava_lang_Object_ == null)
				cb_get_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Get_Ljava_lang_Object_);
			return cb_get_Ljava_lang_Object_;
		}

		static IntPtr n_Get_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var key = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_key, JniHandleOwnership.DoNotTransfer)!;
			// The result of the managed Get is converted to a new local reference, which becomes
			// Java's return value.
			return JNIEnv.ToLocalJniHandle (__this.Get (key));
		}
#pragma warning restore 0169

		IntPtr id_get_Ljava_lang_Object_;
		public unsafe global::Java.Lang.Object? Get (global::Java.Lang.Object? key)
		{
			// The descriptor means an Object key and an Object result.
			if (id_get_Ljava_lang_Object_ == IntPtr.Zero)
				id_get_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "get", "(Ljava/lang/Object;)Ljava/lang/Object;");
			IntPtr native_key = JNIEnv.ToLocalJniHandle (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			// The result is wrapped with TransferLocalRef and returned as nullable, so a null from
			// Java reaches the caller as null.
			var __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Object>(JNIEnv.CallObjectMethod (Handle, id_get_Ljava_lang_Object_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

		static Delegate? cb_insert_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetInsert_Ljava_lang_Object_Handler ()
		{
			if (cb_insert_Ljava_lang_Object_ == null)
				cb_insert_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Insert_Ljava_lang_Object_);
			return cb_insert_Ljava_lang_Object_;
		}

		static void n_Insert_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Insert, Update and Upsert callbacks share this shape: borrow the item handle,
			// find its managed peer, and call the method with the same name.
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer)!;
			__this.Insert (item);
		}
#pragma warning restore 0169

		IntPtr id_insert_Ljava_lang_Object_;
		public unsafe void Insert (global::Java.Lang.Object? item)
		{
			if (id_insert_Ljava_lang_Object_ == IntPtr.Zero)
				id_insert_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "insert", "(Ljava/lang/Object;)V");
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			// Insert, Update and Upsert marshal the item the same way and differ only in the Java
			// method name resolved above; how each one treats existing entries is up to the Java
			// object.
			JNIEnv.CallVoidMethod (Handle, id_insert_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}

		static Delegate? cb_keys;
#pragma warning disable 0169
		static Delegate GetKeysHandler ()
		{
			if (cb_keys == null)
				cb_keys = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Keys);
			return cb_keys;
		}

		static IntPtr n_Keys (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// JavaList.ToLocalJniHandle turns the managed IList into a local java.util.List
			// reference that is returned to Java.
			return JavaList.ToLocalJniHandle (__this.Keys ());
		}
#pragma warning restore 0169

		IntPtr id_keys;
		public unsafe global::System.Collections.IList Keys ()
		{
			// The descriptor means no arguments and a java.util.List result, which is wrapped
			// below through JavaList.
			if (id_keys == IntPtr.Zero)
				id_keys = JNIEnv.GetMethodID (class_ref, "keys", "()Ljava/util/List;");
			return JavaList.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_keys), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate? cb_purgeExpired;
#pragma warning disable 0169
		static Delegate GetPurgeExpiredHandler ()
		{
			if (cb_purgeExpired == null)
				cb_purgeExpired = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PurgeExpired);
			return cb_purgeExpired;
		}

		static void n_PurgeExpired (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.PurgeExpired ();
		}
#pragma warning restore 0169

		IntPtr id_purgeExpired;
		public void PurgeExpired ()
		{
			if (id_purgeExpired == IntPtr.Zero)
				id_purgeExpired = JNIEnv.GetMethodID (class_ref, "purgeExpired", "()V");
			// The wrapper passes no time or limit, so the Java side alone decides what counts as
			// expired.
			JNIEnv.CallVoidMethod  (Handle, id_purgeExpired);
		}

		static Delegate? cb_update_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetUpdate_Ljava_lang_Object_Handler ()
		{
			if (cb_update_Ljava_lang_Object_ == null)
				cb_update_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Update_Ljava_lang_Object_);
			return cb_update_Ljava_lang_Object_;
		}

		static void n_Update_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer)!;
			__this.Update (item);
		}
#pragma warning restore 0169

		IntPtr id_update_Ljava_lang_Object_;
		public unsafe void Update (global::Java.Lang.Object? item)
		{
			if (id_update_Ljava_lang_Object_ == IntPtr.Zero)
				id_update_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "update", "(Ljava/lang/Object;)V");
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			// This follows the same order as Insert: create the item reference, make the call,
			// then delete the reference.
			JNIEnv.CallVoidMethod (Handle, id_update_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}

		static Delegate? cb_upsert_Ljava_lang_Object_;
#pragma warning disable 0169
		static Delegate GetUpsert_Ljava_lang_Object_Handler ()
		{
			if (cb_upsert_Ljava_lang_Object_ == null)
				cb_upsert_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Upsert_Ljava_lang_Object_);
			return cb_upsert_Ljava_lang_Object_;
		}

		static void n_Upsert_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IKeyValueDao? __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IKeyValueDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer)!;
			__this.Upsert (item);
		}
#pragma warning restore 0169

		IntPtr id_upsert_Ljava_lang_Object_;
		public unsafe void Upsert (global::Java.Lang.Object? item)
		{
			if (id_upsert_Ljava_lang_Object_ == IntPtr.Zero)
				id_upsert_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "upsert", "(Ljava/lang/Object;)V");
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			// The item reference lives until this call returns and is freed immediately after.
			JNIEnv.CallVoidMethod (Handle, id_upsert_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}
	}
}
