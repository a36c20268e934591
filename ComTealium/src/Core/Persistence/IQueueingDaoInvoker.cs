/*
 * Lets managed code call a Java object that implements the QueueingDao interface, and lets Java
 * call back into a managed implementation of that same interface. The constructor first checks the
 * handle's Java type, then keeps a global reference to the object's runtime class. Each outgoing
 * member resolves its Java method ID against that class on first use and caches it in a
 * per-instance field. It then packs its arguments into a stack-allocated JValue array, invokes the
 * method through JNIEnv and frees any local reference it created for an argument. Each n_ static
 * method runs the other way, finding the managed object behind the Java this handle, converting
 * arguments and forwarding to the matching member, and each Get...Handler lazily wraps one n_
 * method in a cached delegate.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Persistence {
	/// <summary>
	/// Binds this type to the Java interface name; DoNotGenerateAcw means no Java callable wrapper
	/// class is emitted for it.
	/// </summary>
	[Android.Runtime.Register ("com/tealium/core/persistence/QueueingDao", DoNotGenerateAcw=true)]
	internal class IQueueingDaoInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.Persistence.IQueueingDao {
		/// <summary>
		/// Member table for the Java interface, shared by all instances; java_class_ref reads the
		/// interface's class handle from it, and Validate checks handles against that class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/persistence/QueueingDao", typeof (IQueueingDaoInvoker));
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Hands the base type the cached runtime class of the wrapped instance, the same class
		/// used to resolve every method ID here; it reads IntPtr.Zero after Dispose.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's runtime class, set in the constructor and
		/// released in Dispose; every GetMethodID call below resolves against it, so the members
		/// cannot resolve new method IDs once it is zero.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Wraps a raw handle as the interface type; transfer tells whether the caller's reference
		/// is taken over or left with the caller.
		/// </summary>
		public static new global::Com.Tealium.Core.Persistence.IQueueingDao GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base-constructor argument, so a handle whose object does not implement
		/// the Java interface fails at construction with an InvalidCastException naming its actual
		/// class, instead of yielding a wrapper whose calls fail later.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
				                            JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.persistence.QueueingDao"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference before base disposal and zeroes the field, so a
		/// repeated Dispose does not delete the same reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local reference that is valid only in the current JNI frame, so
		/// it is promoted to a global reference that lasts as long as the wrapper, and the local
		/// one is freed at once.
		/// </summary>
		public IQueueingDaoInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate for n_Dequeue, built on the first GetDequeueHandler call and then shared by
		/// every instance because the field is static; each member below repeats this pattern with
		/// its own delegate field.
		/// </summary>
		static Delegate cb_dequeue;
		static Delegate GetDequeueHandler ()
		{
			if (cb_dequeue == null)
				cb_dequeue = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Dequeue);
			return cb_dequeue;
		}
#pragma warning restore 0169
		/// <summary>
		/// Method ID for dequeue(), zero until the first call resolves it; being an instance field,
		/// each new wrapper resolves it again against its own class_ref.
		/// </summary>
		IntPtr id_dequeue;
		/// <summary>
		/// Java-to-managed direction: the Java this handle stays owned by Java (DoNotTransfer), and
		/// the managed result goes back as a new local reference for the Java caller.
		/// </summary>
		static IntPtr n_Dequeue (IntPtr jnienv, IntPtr native__this)
		{
			return JNIEnv.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Dequeue ());
		}

		public global::Java.Lang.Object Dequeue ()
		{
			if (id_dequeue == IntPtr.Zero)
				id_dequeue = JNIEnv.GetMethodID (class_ref, "dequeue", "()Ljava/lang/Object;");
			// TransferLocalRef hands the returned local reference over to the wrapper, which is
			// why no DeleteLocalRef follows; a null Java result comes back as null.
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_dequeue), JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		static Delegate cb_dequeue_I;
		static Delegate GetDequeue_IHandler ()
		{
			if (cb_dequeue_I == null)
				cb_dequeue_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_Dequeue_I);
			return cb_dequeue_I;
		}
#pragma warning restore 0169
		IntPtr id_dequeue_I;
		static IntPtr n_Dequeue_I (IntPtr jnienv, IntPtr native__this, int count)
		{
			// The managed IList result is turned into a java.util.List local reference for the
			// Java caller.
			return global::Android.Runtime.JavaList.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Dequeue (count));
		}

		/// <summary>
		/// The int overload is told apart from Dequeue() only by its JNI signature,
		/// (I)Ljava/util/List; versus ()Ljava/lang/Object;.
		/// </summary>
		public unsafe System.Collections.IList Dequeue (int count)
		{
			if (id_dequeue_I == IntPtr.Zero)
				id_dequeue_I = JNIEnv.GetMethodID (class_ref, "dequeue", "(I)Ljava/util/List;");
			// One stack slot holds the single int argument; for Dequeue(3) the slot carries 3 and
			// the Java dequeue(int) receives 3.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (count);
			// The returned java.util.List is wrapped as a JavaList that takes over its local
			// reference.
			return global::Android.Runtime.JavaList.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_dequeue_I, __args), JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		static Delegate cb_enqueue_Ljava_util_List_;
		static Delegate GetEnqueue_Ljava_util_List_Handler ()
		{
			if (cb_enqueue_Ljava_util_List_ == null)
				cb_enqueue_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Enqueue_Ljava_util_List_);
			return cb_enqueue_Ljava_util_List_;
		}
#pragma warning restore 0169
		IntPtr id_enqueue_Ljava_util_List_;
		static void n_Enqueue_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_items)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The incoming list stays owned by Java (DoNotTransfer) and is wrapped as a JavaList
			// only for the forwarded call.
			var items = global::Android.Runtime.JavaList.FromJniHandle (native_items, JniHandleOwnership.DoNotTransfer);
			__this.Enqueue (items);
		}

		/// <summary>
		/// List counterpart of Enqueue(Object); the two Java overloads are picked by signature,
		/// (Ljava/util/List;)V here.
		/// </summary>
		public unsafe void Enqueue (System.Collections.IList items)
		{
			if (id_enqueue_Ljava_util_List_ == IntPtr.Zero)
				id_enqueue_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "enqueue", "(Ljava/util/List;)V");
			// The managed list becomes a local JNI reference that this method created and
			// therefore deletes after the call, so repeated calls do not pile up local references.
			IntPtr native_items = global::Android.Runtime.JavaList.ToLocalJniHandle (items);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_items);
			JNIEnv.CallVoidMethod (Handle, id_enqueue_Ljava_util_List_, __args);
			JNIEnv.DeleteLocalRef (native_items);
		}

#pragma warning disable 0169
		static Delegate cb_enqueue_Ljava_lang_Object_;
		static Delegate GetEnqueue_Ljava_lang_Object_Handler ()
		{
			if (cb_enqueue_Ljava_lang_Object_ == null)
				cb_enqueue_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Enqueue_Ljava_lang_Object_);
			return cb_enqueue_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_enqueue_Ljava_lang_Object_;
		static void n_Enqueue_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The item reference stays owned by Java; only a managed wrapper is obtained for
			// forwarding.
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer);
			__this.Enqueue (item);
		}

		public unsafe void Enqueue (global::Java.Lang.Object item)
		{
			if (id_enqueue_Ljava_lang_Object_ == IntPtr.Zero)
				id_enqueue_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "enqueue", "(Ljava/lang/Object;)V");
			// Same reference handling as the list overload: create a local reference for the
			// argument, pass it, then delete it once Java has returned.
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			JNIEnv.CallVoidMethod (Handle, id_enqueue_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}

#pragma warning disable 0169
		static Delegate cb_resize_I;
		static Delegate GetResize_IHandler ()
		{
			if (cb_resize_I == null)
				cb_resize_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_Resize_I);
			return cb_resize_I;
		}
#pragma warning restore 0169
		IntPtr id_resize_I;
		static void n_Resize_I (IntPtr jnienv, IntPtr native__this, int size)
		{
			// The int size needs no conversion and is passed straight through to the managed
			// Resize.
			global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Resize (size);
		}

		public unsafe void Resize (int size)
		{
			if (id_resize_I == IntPtr.Zero)
				id_resize_I = JNIEnv.GetMethodID (class_ref, "resize", "(I)V");
			JValue* __args = stackalloc JValue [1];
			// An int is stored in the JValue by value, so unlike the object-taking members there
			// is no local reference to delete after the call.
			__args [0] = new JValue (size);
			JNIEnv.CallVoidMethod (Handle, id_resize_I, __args);
		}

#pragma warning disable 0169
		static Delegate cb_getAll;
		static Delegate GetGetAllHandler ()
		{
			if (cb_getAll == null)
				cb_getAll = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetAll);
			return cb_getAll;
		}
#pragma warning restore 0169
		IntPtr id_getAll;
		static IntPtr n_GetAll (IntPtr jnienv, IntPtr native__this)
		{
			// The managed dictionary is turned into a java.util.Map local reference for the Java
			// caller.
			return global::Android.Runtime.JavaDictionary.ToLocalJniHandle (global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.All);
		}

		/// <summary>
		/// Each read calls Java getAll() anew rather than caching; the returned java.util.Map is
		/// wrapped as a JavaDictionary, and a null map gives null, hence the nullable type.
		/// </summary>
		public System.Collections.IDictionary? All {
			get {
				if (id_getAll == IntPtr.Zero)
					id_getAll = JNIEnv.GetMethodID (class_ref, "getAll", "()Ljava/util/Map;");
				return global::Android.Runtime.JavaDictionary.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_getAll), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		static Delegate cb_clear;
		static Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_clear;
		}
#pragma warning restore 0169
		IntPtr id_clear;
		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.Clear ();
		}

		public void Clear ()
		{
			if (id_clear == IntPtr.Zero)
				id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
			// No arguments, so the call uses the overload without an argument array.
			JNIEnv.CallVoidMethod (Handle, id_clear);
		}

#pragma warning disable 0169
		static Delegate cb_contains_Ljava_lang_Object_;
		static Delegate GetContains_Ljava_lang_Object_Handler ()
		{
			if (cb_contains_Ljava_lang_Object_ == null)
				cb_contains_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_Contains_Ljava_lang_Object_);
			return cb_contains_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_contains_Ljava_lang_Object_;
		static bool n_Contains_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The key stays owned by Java; the boolean result is returned unchanged.
			var key = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_key, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Contains (key);
			return __ret;
		}

		public unsafe bool Contains (global::Java.Lang.Object key)
		{
			if (id_contains_Ljava_lang_Object_ == IntPtr.Zero)
				id_contains_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "contains", "(Ljava/lang/Object;)Z");
			IntPtr native_key = JNIEnv.ToLocalJniHandle (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			// The key's local reference is deleted only after CallBooleanMethod returns, because
			// Java reads the key during the call.
			bool __ret = JNIEnv.CallBooleanMethod (Handle, id_contains_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			return __ret;
		}

#pragma warning disable 0169
		static Delegate cb_count;
		static Delegate GetCountHandler ()
		{
			if (cb_count == null)
				cb_count = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_Count);
			return cb_count;
		}
#pragma warning restore 0169
		IntPtr id_count;
		static int n_Count (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			int __ret = __this.Count ();
			return __ret;
		}

		public int Count ()
		{
			if (id_count == IntPtr.Zero)
				id_count = JNIEnv.GetMethodID (class_ref, "count", "()I");
			// The Java int result maps directly to a C# int.
			int __ret = JNIEnv.CallIntMethod (Handle, id_count);
			return __ret;
		}

#pragma warning disable 0169
		static Delegate cb_delete_Ljava_lang_Object_;
		static Delegate GetDelete_Ljava_lang_Object_Handler ()
		{
			if (cb_delete_Ljava_lang_Object_ == null)
				cb_delete_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Delete_Ljava_lang_Object_);
			return cb_delete_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_delete_Ljava_lang_Object_;
		static void n_Delete_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var key = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_key, JniHandleOwnership.DoNotTransfer);
			__this.Delete (key);
		}

		public unsafe void Delete (global::Java.Lang.Object key)
		{
			if (id_delete_Ljava_lang_Object_ == IntPtr.Zero)
				id_delete_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "delete", "(Ljava/lang/Object;)V");
			// Same create, pass, delete sequence for the key as in Contains; delete(Object)
			// returns nothing.
			IntPtr native_key = JNIEnv.ToLocalJniHandle (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			JNIEnv.CallVoidMethod (Handle, id_delete_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		static Delegate cb_get_Ljava_lang_Object_;
		static Delegate GetGet_Ljava_lang_Object_Handler ()
		{
			if (cb_get_Ljava_lang_Object_ == null)
				cb_get_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Get_Ljava_lang_Object_);
			return cb_get_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_get_Ljava_lang_Object_;
		static IntPtr n_Get_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var key = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_key, JniHandleOwnership.DoNotTransfer);
			// A null result from the managed Get goes back to Java as a null handle.
			return JNIEnv.ToLocalJniHandle (__this.Get (key));
		}

		public unsafe global::Java.Lang.Object? Get (global::Java.Lang.Object key)
		{
			if (id_get_Ljava_lang_Object_ == IntPtr.Zero)
				id_get_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "get", "(Ljava/lang/Object;)Ljava/lang/Object;");
			IntPtr native_key = JNIEnv.ToLocalJniHandle (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			// The result wrapper takes over the returned local reference, while native_key is
			// still freed here because this method created it.
			global::Java.Lang.Object __ret = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (Handle, id_get_Ljava_lang_Object_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __ret;
		}

#pragma warning disable 0169
		static Delegate cb_insert_Ljava_lang_Object_;
		static Delegate GetInsert_Ljava_lang_Object_Handler ()
		{
			if (cb_insert_Ljava_lang_Object_ == null)
				cb_insert_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Insert_Ljava_lang_Object_);
			return cb_insert_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_insert_Ljava_lang_Object_;
		static void n_Insert_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer);
			__this.Insert (item);
		}

		/// <summary>
		/// Same argument handling as Enqueue(Object); only the Java method name, insert, differs.
		/// </summary>
		public unsafe void Insert (global::Java.Lang.Object item)
		{
			if (id_insert_Ljava_lang_Object_ == IntPtr.Zero)
				id_insert_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "insert", "(Ljava/lang/Object;)V");
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			JNIEnv.CallVoidMethod (Handle, id_insert_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}

#pragma warning disable 0169
		static Delegate cb_keys;
		static Delegate GetKeysHandler ()
		{
			if (cb_keys == null)
				cb_keys = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Keys);
			return cb_keys;
		}
#pragma warning restore 0169
		IntPtr id_keys;
		static IntPtr n_Keys (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed key list is turned into a java.util.List local reference for the Java
			// caller.
			var __ret = __this.Keys ();
			return global::Android.Runtime.JavaList.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// Calls keys() and wraps the java.util.List result as a JavaList; a null Java list gives
		/// null.
		/// </summary>
		public System.Collections.IList? Keys ()
		{
			if (id_keys == IntPtr.Zero)
				id_keys = JNIEnv.GetMethodID (class_ref, "keys", "()Ljava/util/List;");
			IntPtr __ret = JNIEnv.CallObjectMethod  (Handle, id_keys);
			return global::Android.Runtime.JavaList.FromJniHandle (__ret, JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		static Delegate cb_purgeExpired;
		static Delegate GetPurgeExpiredHandler ()
		{
			if (cb_purgeExpired == null)
				cb_purgeExpired = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PurgeExpired);
			return cb_purgeExpired;
		}
#pragma warning restore 0169
		IntPtr id_purgeExpired;
		static void n_PurgeExpired (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.PurgeExpired ();
		}

		/// <summary>
		/// Forwards to the Java purgeExpired() with no arguments and no result, so which entries
		/// count as expired is decided by the Java implementation.
		/// </summary>
		public void PurgeExpired ()
		{
			if (id_purgeExpired == IntPtr.Zero)
				id_purgeExpired = JNIEnv.GetMethodID (class_ref, "purgeExpired", "()V");
			JNIEnv.CallVoidMethod (Handle, id_purgeExpired);
		}

#pragma warning disable 0169
		static Delegate cb_update_Ljava_lang_Object_;
		static Delegate GetUpdate_Ljava_lang_Object_Handler ()
		{
			if (cb_update_Ljava_lang_Object_ == null)
				cb_update_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Update_Ljava_lang_Object_);
			return cb_update_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_update_Ljava_lang_Object_;
		static void n_Update_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer);
			__this.Update (item);
		}

		/// <summary>
		/// Same argument handling as Insert and Upsert; the three differ only in the Java method
		/// name they resolve.
		/// </summary>
		public unsafe void Update (global::Java.Lang.Object item)
		{
			if (id_update_Ljava_lang_Object_ == IntPtr.Zero)
				id_update_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "update", "(Ljava/lang/Object;)V");
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			JNIEnv.CallVoidMethod (Handle, id_update_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}

#pragma warning disable 0169
		static Delegate cb_upsert_Ljava_lang_Object_;
		static Delegate GetUpsert_Ljava_lang_Object_Handler ()
		{
			if (cb_upsert_Ljava_lang_Object_ == null)
				cb_upsert_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Upsert_Ljava_lang_Object_);
			return cb_upsert_Ljava_lang_Object_;
		}
#pragma warning restore 0169
		IntPtr id_upsert_Ljava_lang_Object_;
		static void n_Upsert_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_item)
		{
			global::Com.Tealium.Core.Persistence.IQueueingDao __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IQueueingDao> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var item = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_item, JniHandleOwnership.DoNotTransfer);
			__this.Upsert (item);
		}

		public unsafe void Upsert (global::Java.Lang.Object item)
		{
			if (id_upsert_Ljava_lang_Object_ == IntPtr.Zero)
				id_upsert_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "upsert", "(Ljava/lang/Object;)V");
			// The item's local reference is created here and deleted after the call, as in every
			// object-taking member.
			IntPtr native_item = JNIEnv.ToLocalJniHandle (item);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_item);
			JNIEnv.CallVoidMethod (Handle, id_upsert_Ljava_lang_Object_, __args);
			JNIEnv.DeleteLocalRef (native_item);
		}

	}
}
