/*
 * Marshals calls in both directions between managed code and a Java object that implements
 * com.tealium.core.persistence.DataLayer. The constructor checks the handle's Java type and keeps
 * the object's runtime class as a global reference. Each managed-to-Java method looks up its
 * method ID against that class on first use and caches it. These methods convert strings, arrays
 * and wrapped objects into JNI arguments, invoke the Java method, convert the result and free the
 * local references they created. Each static n_ callback works the other way: it finds the managed
 * peer, converts the raw handles, calls the interface member and returns a new JNI handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Runtime;

namespace Com.Tealium.Core.Persistence {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core.persistence']/interface[@name='DataLayer']"
	[Register ("com/tealium/core/persistence/DataLayer", DoNotGenerateAcw=true)]
	internal class IDataLayerInvoker : Java.Lang.Object, global::Com.Tealium.Core.Persistence.IDataLayer {
		/// <summary>
		/// Peer data for the Java interface, keyed on its JNI name and on this managed type and
		/// shared by every instance. JniPeerMembers and ThresholdType expose it, and java_class_ref
		/// reads the interface's class handle from it for the type test in Validate.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/persistence/DataLayer", typeof (IDataLayerInvoker));

		/// <summary>
		/// Class handle of the interface type itself, not of the implementing class. Validate tests
		/// instances against it, so it accepts any object whose class implements the interface.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Global reference to the wrapped object's runtime class, created by the constructor and
		/// released by Dispose. Every id_ field is looked up against it, so method IDs come from
		/// the concrete class that implements the interface.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Exposes the shared _members to the base object. The attributes hide it from debugger
		/// views and editor completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Makes the base object work against the instance's own runtime class in class_ref rather
		/// than against the interface type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Reports the managed type that _members was created with.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns the managed IDataLayer for a raw JNI handle. The transfer value decides who owns
		/// the reference afterwards: TransferLocalRef hands it to the wrapper, while DoNotTransfer
		/// leaves it with the caller, who must still free it.
		/// </summary>
		public static global::Com.Tealium.Core.Persistence.IDataLayer GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (handle, transfer);
		}

		/// <summary>
		/// Called as the constructor's base-call argument, so it runs before the base object takes
		/// the handle. A handle whose object does not implement the interface raises
		/// InvalidCastException, with a message naming the object's actual Java class and the
		/// expected interface. An accepted handle is returned unchanged.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.persistence.DataLayer"));
			return handle;
		}

		/// <summary>
		/// Frees class_ref before the base class releases the instance handle. Setting the field to
		/// IntPtr.Zero afterwards makes a repeated Dispose skip the delete instead of freeing the
		/// same global reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate runs first, then the base constructor adopts the handle under the given
		/// ownership rule. Only after that is the class captured, because GetObjectClass reads the
		/// Handle that the base constructor has just set.
		/// </summary>
		public IDataLayerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that ends with the current JNI frame, so it
			// is promoted to a global reference before being stored. The local reference is
			// deleted at once so it does not hold a slot in the frame's limited local-reference
			// table.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

#pragma warning disable 0169
		/// <summary>
		/// Static cache for the delegate Java uses to reach n_All. It stays null until
		/// GetAllHandler first runs and is then shared by all instances.
		/// </summary>
		static Delegate cb_all;
#pragma warning restore 0169

#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate over n_All on the first request and returns the stored one
		/// afterwards, so repeated requests reuse a single delegate object.
		/// </summary>
		static Delegate GetAllHandler ()
		{
			if (cb_all == null)
				cb_all = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_All);
			return cb_all;
		}

		/// <summary>
		/// Entry point for calls from Java. native__this is borrowed, so DoNotTransfer leaves its
		/// reference with Java. JavaDictionary turns the managed All result into a new local JNI
		/// handle, and that handle becomes the Java method's return value.
		/// </summary>
		static IntPtr n_All (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (__this.All ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID of all() on class_ref, where IntPtr.Zero means it has not been looked up yet.
		/// It is kept per instance because each instance may wrap a different concrete class.
		/// </summary>
		IntPtr id_all;
		/// <summary>
		/// Calls all() and hands the returned local reference to JavaDictionary under
		/// TransferLocalRef, so the dictionary wrapper owns and frees it and no DeleteLocalRef
		/// follows. Values arrive as Java.Lang.Object, so callers must convert each one themselves.
		/// </summary>
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> All ()
		{
			// The lookup by name and JNI signature happens only on the first call. If the
			// signature string does not match a method on the class, this lookup fails before any
			// call is made.
			if (id_all == IntPtr.Zero)
				id_all = JNIEnv.GetMethodID (class_ref, "all", "()Ljava/util/Map;");
			return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_all), JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the clear() callback, filled on first use by GetClearHandler and
		/// shared by all instances.
		/// </summary>
		static Delegate cb_clear;
#pragma warning restore 0169

#pragma warning disable 0169
		/// <summary>
		/// Wraps n_Clear in a delegate once and hands back that same delegate on every later
		/// request.
		/// </summary>
		static Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_clear;
		}

		/// <summary>
		/// Runs when Java calls clear() on a managed implementation. It resolves the borrowed
		/// receiver handle and forwards the call; there is nothing to return or free.
		/// </summary>
		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Clear ();
		}
#pragma warning restore 0169

		IntPtr id_clear;
		/// <summary>
		/// Calls the Java void method clear(), which takes no arguments, so no argument block is
		/// built and no local reference needs freeing.
		/// </summary>
		public unsafe void Clear ()
		{
			if (id_clear == IntPtr.Zero)
				id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_clear);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the collect callback, which takes a Kotlin continuation argument.
		/// </summary>
		static Delegate cb_collect_Lkotlin_coroutines_Continuation_;
#pragma warning restore 0169

#pragma warning disable 0169
		/// <summary>
		/// Builds the collect delegate over its n_ method on first request and reuses it
		/// afterwards.
		/// </summary>
		static Delegate GetCollect_Lkotlin_coroutines_Continuation_Handler ()
		{
			if (cb_collect_Lkotlin_coroutines_Continuation_ == null)
				cb_collect_Lkotlin_coroutines_Continuation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Collect_Lkotlin_coroutines_Continuation_);
			return cb_collect_Lkotlin_coroutines_Continuation_;
		}

		/// <summary>
		/// Both the receiver handle and the continuation handle belong to the Java caller, so both
		/// are wrapped with DoNotTransfer and neither is deleted. The managed result is returned
		/// through ToLocalJniHandle as a fresh local reference that Java then owns.
		/// </summary>
		static IntPtr n_Collect_Lkotlin_coroutines_Continuation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Kotlin.Coroutines.IContinuation p0 = global::Java.Lang.Object.GetObject<global::Kotlin.Coroutines.IContinuation> (native_p0, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Collect (p0));
		}
#pragma warning restore 0169

		IntPtr id_collect_Lkotlin_coroutines_Continuation_;
		/// <summary>
		/// Passes the continuation to collect and wraps the returned object under TransferLocalRef.
		/// The return type is only Java.Lang.Object, so the caller has to test what it actually
		/// received before using it.
		/// </summary>
		public unsafe global::Java.Lang.Object Collect (global::Kotlin.Coroutines.IContinuation p0)
		{
			if (id_collect_Lkotlin_coroutines_Continuation_ == IntPtr.Zero)
				id_collect_Lkotlin_coroutines_Continuation_ = JNIEnv.GetMethodID (class_ref, "collect", "(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;");
			// The one-slot argument block lives on this method's stack. JNI reads it only during
			// the call, so it needs no freeing, but it must not be kept past the method's return.
			JValue* __args = stackalloc JValue [1];
			// A null continuation is sent as IntPtr.Zero, which Java sees as null. Otherwise the
			// wrapper's existing handle is passed and stays owned by that wrapper, so it is not
			// deleted afterwards.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_collect_Lkotlin_coroutines_Continuation_, __args), JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the contains(String) callback.
		/// </summary>
		static Delegate cb_contains_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetContains_Ljava_lang_String_Handler ()
		{
			if (cb_contains_Ljava_lang_String_ == null)
				cb_contains_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_Contains_Ljava_lang_String_);
			return cb_contains_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the borrowed Java key to a managed string without deleting Java's reference.
		/// The managed answer goes back as a primitive boolean, which needs no handle conversion.
		/// </summary>
		static bool n_Contains_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return __this.Contains (key);
		}
#pragma warning restore 0169

		IntPtr id_contains_Ljava_lang_String_;
		/// <summary>
		/// Checks a key through contains(String). CallBooleanMethod returns the result as a
		/// primitive; it is held in __rm so that the key reference can be freed before returning.
		/// </summary>
		public unsafe bool Contains (string key)
		{
			if (id_contains_Ljava_lang_String_ == IntPtr.Zero)
				id_contains_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "contains", "(Ljava/lang/String;)Z");
			// NewString creates a local reference that this method owns. Without the
			// DeleteLocalRef below it would stay live until the current JNI frame ends, and many
			// calls in one frame could fill the local-reference table.
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			bool __rm = JNIEnv.CallBooleanMethod (Handle, id_contains_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the count() callback.
		/// </summary>
		static Delegate cb_count;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetCountHandler ()
		{
			if (cb_count == null)
				cb_count = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_Count);
			return cb_count;
		}

		/// <summary>
		/// Forwards count() from Java to the managed implementation. The int travels back as a
		/// primitive, so no handle is created.
		/// </summary>
		static int n_Count (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Count ();
		}
#pragma warning restore 0169

		IntPtr id_count;
		/// <summary>
		/// Reads count() as a primitive int through CallIntMethod. Nothing is allocated, so nothing
		/// needs freeing.
		/// </summary>
		public unsafe int Count ()
		{
			if (id_count == IntPtr.Zero)
				id_count = JNIEnv.GetMethodID (class_ref, "count", "()I");
			return JNIEnv.CallIntMethod (Handle, id_count);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the get(String) callback.
		/// </summary>
		static Delegate cb_get_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGet_Ljava_lang_String_Handler ()
		{
			if (cb_get_Ljava_lang_String_ == null)
				cb_get_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Get_Ljava_lang_String_);
			return cb_get_Ljava_lang_String_;
		}

		/// <summary>
		/// Reads the borrowed key and calls the managed Get. ToLocalJniHandle then turns the result
		/// into a new local reference, which Java owns once it is returned.
		/// </summary>
		static IntPtr n_Get_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Get (key));
		}
#pragma warning restore 0169

		IntPtr id_get_Ljava_lang_String_;
		/// <summary>
		/// Looks up a key through get(String). The result is wrapped under TransferLocalRef, so the
		/// wrapper takes over the returned local reference, while the key's own reference is
		/// deleted separately afterwards. A null returned from Java comes back as a null wrapper.
		/// </summary>
		public unsafe global::Java.Lang.Object Get (string key)
		{
			if (id_get_Ljava_lang_String_ == IntPtr.Zero)
				id_get_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "get", "(Ljava/lang/String;)Ljava/lang/Object;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Object __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_get_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getBoolean(String) callback.
		/// </summary>
		static Delegate cb_getBoolean_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetBoolean_Ljava_lang_String_Handler ()
		{
			if (cb_getBoolean_Ljava_lang_String_ == null)
				cb_getBoolean_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetBoolean_Ljava_lang_String_);
			return cb_getBoolean_Ljava_lang_String_;
		}

		/// <summary>
		/// The managed GetBoolean returns a boxed Java.Lang.Boolean, so a handle rather than a
		/// primitive goes back to Java through ToLocalJniHandle.
		/// </summary>
		static IntPtr n_GetBoolean_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetBoolean (key));
		}
#pragma warning restore 0169

		IntPtr id_getBoolean_Ljava_lang_String_;
		/// <summary>
		/// Unlike Contains, the Java method returns java.lang.Boolean, which is an object. The
		/// value therefore arrives boxed and can be null, and callers must check for null before
		/// reading it.
		/// </summary>
		public unsafe global::Java.Lang.Boolean GetBoolean (string key)
		{
			if (id_getBoolean_Ljava_lang_String_ == IntPtr.Zero)
				id_getBoolean_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getBoolean", "(Ljava/lang/String;)Ljava/lang/Boolean;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Boolean __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Boolean> (JNIEnv.CallObjectMethod  (Handle, id_getBoolean_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getBooleanArray(String) callback.
		/// </summary>
		static Delegate cb_getBooleanArray_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetBooleanArray_Ljava_lang_String_Handler ()
		{
			if (cb_getBooleanArray_Ljava_lang_String_ == null)
				cb_getBooleanArray_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetBooleanArray_Ljava_lang_String_);
			return cb_getBooleanArray_Ljava_lang_String_;
		}

		/// <summary>
		/// Builds a Java Boolean[] from the managed result with NewArray and returns its local
		/// reference, which Java owns after the return.
		/// </summary>
		static IntPtr n_GetBooleanArray_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetBooleanArray (key));
		}
#pragma warning restore 0169

		IntPtr id_getBooleanArray_Ljava_lang_String_;
		/// <summary>
		/// Reads getBooleanArray(String), and GetArray turns the returned Java array into a
		/// Java.Lang.Boolean[], taking over its local reference under TransferLocalRef. The element
		/// type passed to GetArray must match the cast on the same line, or the cast fails.
		/// </summary>
		public unsafe global::Java.Lang.Boolean[] GetBooleanArray (string key)
		{
			if (id_getBooleanArray_Ljava_lang_String_ == IntPtr.Zero)
				id_getBooleanArray_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getBooleanArray", "(Ljava/lang/String;)[Ljava/lang/Boolean;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Boolean[] __rm = (global::Java.Lang.Boolean[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getBooleanArray_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (global::Java.Lang.Boolean));
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getDouble(String) callback.
		/// </summary>
		static Delegate cb_getDouble_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetDouble_Ljava_lang_String_Handler ()
		{
			if (cb_getDouble_Ljava_lang_String_ == null)
				cb_getDouble_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetDouble_Ljava_lang_String_);
			return cb_getDouble_Ljava_lang_String_;
		}

		/// <summary>
		/// Takes a borrowed key in and hands the managed Java.Lang.Double back out as a new local
		/// reference, the same path every boxed getter callback follows.
		/// </summary>
		static IntPtr n_GetDouble_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetDouble (key));
		}
#pragma warning restore 0169

		IntPtr id_getDouble_Ljava_lang_String_;
		/// <summary>
		/// The Java signature returns java.lang.Double, so the value stays boxed. A null from Java
		/// comes back as null rather than as 0.0.
		/// </summary>
		public unsafe global::Java.Lang.Double GetDouble (string key)
		{
			if (id_getDouble_Ljava_lang_String_ == IntPtr.Zero)
				id_getDouble_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getDouble", "(Ljava/lang/String;)Ljava/lang/Double;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Double __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Double> (JNIEnv.CallObjectMethod  (Handle, id_getDouble_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getDoubleArray(String) callback.
		/// </summary>
		static Delegate cb_getDoubleArray_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetDoubleArray_Ljava_lang_String_Handler ()
		{
			if (cb_getDoubleArray_Ljava_lang_String_ == null)
				cb_getDoubleArray_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetDoubleArray_Ljava_lang_String_);
			return cb_getDoubleArray_Ljava_lang_String_;
		}

		/// <summary>
		/// Turns the managed Double[] into a new Java array whose local reference becomes the
		/// callback's return value.
		/// </summary>
		static IntPtr n_GetDoubleArray_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetDoubleArray (key));
		}
#pragma warning restore 0169

		IntPtr id_getDoubleArray_Ljava_lang_String_;
		/// <summary>
		/// Follows GetBooleanArray with Double elements. The JNI signature, the element type given
		/// to GetArray and the cast must change together.
		/// </summary>
		public unsafe global::Java.Lang.Double[] GetDoubleArray (string key)
		{
			if (id_getDoubleArray_Ljava_lang_String_ == IntPtr.Zero)
				id_getDoubleArray_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getDoubleArray", "(Ljava/lang/String;)[Ljava/lang/Double;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Double[] __rm = (global::Java.Lang.Double[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getDoubleArray_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (global::Java.Lang.Double));
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getExpiry(String) callback.
		/// </summary>
		static Delegate cb_getExpiry_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetExpiry_Ljava_lang_String_Handler ()
		{
			if (cb_getExpiry_Ljava_lang_String_ == null)
				cb_getExpiry_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetExpiry_Ljava_lang_String_);
			return cb_getExpiry_Ljava_lang_String_;
		}

		/// <summary>
		/// Returns the managed Expiry for the key to Java as a fresh local reference.
		/// </summary>
		static IntPtr n_GetExpiry_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetExpiry (key));
		}
#pragma warning restore 0169

		IntPtr id_getExpiry_Ljava_lang_String_;
		/// <summary>
		/// Returns the Expiry recorded with a key, wrapped under TransferLocalRef. It is the same
		/// type that every Put method accepts as its last argument.
		/// </summary>
		public unsafe global::Com.Tealium.Core.Persistence.Expiry GetExpiry (string key)
		{
			if (id_getExpiry_Ljava_lang_String_ == IntPtr.Zero)
				id_getExpiry_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getExpiry", "(Ljava/lang/String;)Lcom/tealium/core/persistence/Expiry;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Com.Tealium.Core.Persistence.Expiry __rm = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (JNIEnv.CallObjectMethod  (Handle, id_getExpiry_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getInt(String) callback.
		/// </summary>
		static Delegate cb_getInt_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetInt_Ljava_lang_String_Handler ()
		{
			if (cb_getInt_Ljava_lang_String_ == null)
				cb_getInt_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetInt_Ljava_lang_String_);
			return cb_getInt_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards getInt from Java and returns the boxed Integer's handle through
		/// ToLocalJniHandle.
		/// </summary>
		static IntPtr n_GetInt_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetInt (key));
		}
#pragma warning restore 0169

		IntPtr id_getInt_Ljava_lang_String_;
		/// <summary>
		/// The Java signature returns java.lang.Integer, so this returns the boxed
		/// Java.Lang.Integer rather than int. A null result stays null.
		/// </summary>
		public unsafe global::Java.Lang.Integer GetInt (string key)
		{
			if (id_getInt_Ljava_lang_String_ == IntPtr.Zero)
				id_getInt_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getInt", "(Ljava/lang/String;)Ljava/lang/Integer;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Integer __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (JNIEnv.CallObjectMethod  (Handle, id_getInt_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getIntArray(String) callback.
		/// </summary>
		static Delegate cb_getIntArray_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetIntArray_Ljava_lang_String_Handler ()
		{
			if (cb_getIntArray_Ljava_lang_String_ == null)
				cb_getIntArray_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetIntArray_Ljava_lang_String_);
			return cb_getIntArray_Ljava_lang_String_;
		}

		/// <summary>
		/// Creates a Java Integer[] from the managed result with NewArray and returns it to Java.
		/// </summary>
		static IntPtr n_GetIntArray_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetIntArray (key));
		}
#pragma warning restore 0169

		IntPtr id_getIntArray_Ljava_lang_String_;
		/// <summary>
		/// Converts the returned Integer[] with GetArray under TransferLocalRef, so no separate
		/// delete is needed for the result. Only the key reference is freed here.
		/// </summary>
		public unsafe global::Java.Lang.Integer[] GetIntArray (string key)
		{
			if (id_getIntArray_Ljava_lang_String_ == IntPtr.Zero)
				id_getIntArray_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getIntArray", "(Ljava/lang/String;)[Ljava/lang/Integer;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Integer[] __rm = (global::Java.Lang.Integer[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getIntArray_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (global::Java.Lang.Integer));
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getJsonArray(String) callback.
		/// </summary>
		static Delegate cb_getJsonArray_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetJsonArray_Ljava_lang_String_Handler ()
		{
			if (cb_getJsonArray_Ljava_lang_String_ == null)
				cb_getJsonArray_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetJsonArray_Ljava_lang_String_);
			return cb_getJsonArray_Ljava_lang_String_;
		}

		/// <summary>
		/// Passes the managed JSONArray back to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetJsonArray_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetJsonArray (key));
		}
#pragma warning restore 0169

		IntPtr id_getJsonArray_Ljava_lang_String_;
		/// <summary>
		/// Returns the value as an org.json JSONArray wrapper, which takes over the returned local
		/// reference.
		/// </summary>
		public unsafe global::Org.Json.JSONArray GetJsonArray (string key)
		{
			if (id_getJsonArray_Ljava_lang_String_ == IntPtr.Zero)
				id_getJsonArray_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getJsonArray", "(Ljava/lang/String;)Lorg/json/JSONArray;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Org.Json.JSONArray __rm = global::Java.Lang.Object.GetObject<global::Org.Json.JSONArray> (JNIEnv.CallObjectMethod  (Handle, id_getJsonArray_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getJsonObject(String) callback.
		/// </summary>
		static Delegate cb_getJsonObject_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetJsonObject_Ljava_lang_String_Handler ()
		{
			if (cb_getJsonObject_Ljava_lang_String_ == null)
				cb_getJsonObject_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetJsonObject_Ljava_lang_String_);
			return cb_getJsonObject_Ljava_lang_String_;
		}

		/// <summary>
		/// Passes the managed JSONObject back to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetJsonObject_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetJsonObject (key));
		}
#pragma warning restore 0169

		IntPtr id_getJsonObject_Ljava_lang_String_;
		/// <summary>
		/// Returns the value as an org.json JSONObject wrapper under TransferLocalRef. The key
		/// reference is freed after the wrapper is built.
		/// </summary>
		public unsafe global::Org.Json.JSONObject GetJsonObject (string key)
		{
			if (id_getJsonObject_Ljava_lang_String_ == IntPtr.Zero)
				id_getJsonObject_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getJsonObject", "(Ljava/lang/String;)Lorg/json/JSONObject;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Org.Json.JSONObject __rm = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (JNIEnv.CallObjectMethod  (Handle, id_getJsonObject_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getLong(String) callback.
		/// </summary>
		static Delegate cb_getLong_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetLong_Ljava_lang_String_Handler ()
		{
			if (cb_getLong_Ljava_lang_String_ == null)
				cb_getLong_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetLong_Ljava_lang_String_);
			return cb_getLong_Ljava_lang_String_;
		}

		/// <summary>
		/// Returns the managed Java.Lang.Long to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetLong_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetLong (key));
		}
#pragma warning restore 0169

		IntPtr id_getLong_Ljava_lang_String_;
		/// <summary>
		/// The getter returns the boxed java.lang.Long, while putLong takes the primitive long (JNI
		/// code J). Reading back a stored value therefore yields an object that may be null.
		/// </summary>
		public unsafe global::Java.Lang.Long GetLong (string key)
		{
			if (id_getLong_Ljava_lang_String_ == IntPtr.Zero)
				id_getLong_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getLong", "(Ljava/lang/String;)Ljava/lang/Long;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Long __rm = global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (JNIEnv.CallObjectMethod  (Handle, id_getLong_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getLongArray(String) callback.
		/// </summary>
		static Delegate cb_getLongArray_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetLongArray_Ljava_lang_String_Handler ()
		{
			if (cb_getLongArray_Ljava_lang_String_ == null)
				cb_getLongArray_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetLongArray_Ljava_lang_String_);
			return cb_getLongArray_Ljava_lang_String_;
		}

		/// <summary>
		/// Creates a Java Long[] from the managed result and returns its local reference.
		/// </summary>
		static IntPtr n_GetLongArray_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetLongArray (key));
		}
#pragma warning restore 0169

		IntPtr id_getLongArray_Ljava_lang_String_;
		/// <summary>
		/// Converts the returned Long[] with GetArray, whose element type matches the cast, and
		/// takes over the result reference under TransferLocalRef.
		/// </summary>
		public unsafe global::Java.Lang.Long[] GetLongArray (string key)
		{
			if (id_getLongArray_Ljava_lang_String_ == IntPtr.Zero)
				id_getLongArray_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getLongArray", "(Ljava/lang/String;)[Ljava/lang/Long;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			global::Java.Lang.Long[] __rm = (global::Java.Lang.Long[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getLongArray_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (global::Java.Lang.Long));
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getString(String) callback.
		/// </summary>
		static Delegate cb_getString_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetString_Ljava_lang_String_Handler ()
		{
			if (cb_getString_Ljava_lang_String_ == null)
				cb_getString_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetString_Ljava_lang_String_);
			return cb_getString_Ljava_lang_String_;
		}

		/// <summary>
		/// NewString turns the managed string result into a new Java string, and its local
		/// reference is the callback's return value, which Java owns.
		/// </summary>
		static IntPtr n_GetString_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.GetString (key));
		}
#pragma warning restore 0169

		IntPtr id_getString_Ljava_lang_String_;
		/// <summary>
		/// GetString reads the returned Java string into a managed string under TransferLocalRef,
		/// which also disposes of that reference. Only the key reference is deleted explicitly
		/// here.
		/// </summary>
		public unsafe string GetString (string key)
		{
			if (id_getString_Ljava_lang_String_ == IntPtr.Zero)
				id_getString_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getString", "(Ljava/lang/String;)Ljava/lang/String;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			string __rm = JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getString_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getStringArray(String) callback.
		/// </summary>
		static Delegate cb_getStringArray_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetGetStringArray_Ljava_lang_String_Handler ()
		{
			if (cb_getStringArray_Ljava_lang_String_ == null)
				cb_getStringArray_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_GetStringArray_Ljava_lang_String_);
			return cb_getStringArray_Ljava_lang_String_;
		}

		/// <summary>
		/// Creates a Java String[] from the managed string array and returns its local reference to
		/// Java.
		/// </summary>
		static IntPtr n_GetStringArray_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetStringArray (key));
		}
#pragma warning restore 0169

		IntPtr id_getStringArray_Ljava_lang_String_;
		/// <summary>
		/// GetArray with typeof(string) converts each element of the returned String[] into a
		/// managed string, producing the string[] result. The returned reference is taken over
		/// under TransferLocalRef.
		/// </summary>
		public unsafe string[] GetStringArray (string key)
		{
			if (id_getStringArray_Ljava_lang_String_ == IntPtr.Zero)
				id_getStringArray_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getStringArray", "(Ljava/lang/String;)[Ljava/lang/String;");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			string[] __rm = (string[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getStringArray_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef, typeof (string));
			JNIEnv.DeleteLocalRef (native_key);
			return __rm;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the keys() callback.
		/// </summary>
		static Delegate cb_keys;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetKeysHandler ()
		{
			if (cb_keys == null)
				cb_keys = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Keys);
			return cb_keys;
		}

		/// <summary>
		/// JavaList turns the managed key list into a new local handle that Java receives as its
		/// java.util.List return value.
		/// </summary>
		static IntPtr n_Keys (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JavaList<string>.ToLocalJniHandle (__this.Keys ());
		}
#pragma warning restore 0169

		IntPtr id_keys;
		/// <summary>
		/// Returns the keys as a JavaList&lt;string&gt; over the returned java.util.List. The list
		/// owns that reference under TransferLocalRef, so nothing is deleted here.
		/// </summary>
		public unsafe global::System.Collections.Generic.IList<string> Keys ()
		{
			if (id_keys == IntPtr.Zero)
				id_keys = JNIEnv.GetMethodID (class_ref, "keys", "()Ljava/util/List;");
			return global::Android.Runtime.JavaList<string>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_keys), JniHandleOwnership.TransferLocalRef);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putBoolean callback.
		/// </summary>
		static Delegate cb_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_ == null)
				cb_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZL_V) n_PutBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_);
			return cb_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Java passes the boolean by value, so only the key and the expiry need conversion. Both
		/// of those handles stay with the Java caller.
		/// </summary>
		static void n_PutBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, bool value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutBoolean (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Sends the key, the primitive value and the expiry to putBoolean. The Z in the signature
		/// matches the bool JValue at index 1, so the two must change together.
		/// </summary>
		public unsafe void PutBoolean (string key, bool value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putBoolean", "(Ljava/lang/String;ZLcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (value);
			// A null expiry goes to Java as IntPtr.Zero. Otherwise the Expiry wrapper's handle is
			// passed and stays owned by that wrapper, which is why only the key reference is
			// deleted below.
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putBoolean_Ljava_lang_String_ZLcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putBooleanArray callback.
		/// </summary>
		static Delegate cb_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_);
			return cb_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// native_p1 belongs to the Java caller, so it is read with DoNotTransfer and is never
		/// deleted here.
		/// </summary>
		static void n_PutBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_p1, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Boolean[] p1 = (global::Java.Lang.Boolean[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (global::Java.Lang.Boolean));
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutBooleanArray (key, p1, expiry);
			// After the managed call, writes p1's elements back into the Java array so element
			// changes made by the implementation reach the Java caller. This is skipped when p1 is
			// null.
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
#pragma warning restore 0169

		IntPtr id_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Creates a Java Boolean[] from p1 and passes it, together with the key and the expiry, to
		/// putBooleanArray.
		/// </summary>
		public unsafe void PutBooleanArray (string key, global::Java.Lang.Boolean[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putBooleanArray", "(Ljava/lang/String;[Ljava/lang/Boolean;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			// NewArray gives a local reference to a Java array holding p1's elements, and this
			// method owns that reference.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putBooleanArray_Ljava_lang_String_arrayLjava_lang_Boolean_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			// After the call, CopyArray writes the Java array's elements back into p1, so element
			// changes made on the Java side reach the caller's array, and then the array reference
			// is freed. Both steps are skipped when p1 is null.
			if (p1 != null) {
				JNIEnv.CopyArray (native_p1, p1);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putDouble callback.
		/// </summary>
		static Delegate cb_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_ == null)
				cb_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLDL_V) n_PutDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_);
			return cb_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// The double arrives by value, so only the key and the expiry handles are converted, each
		/// without taking ownership.
		/// </summary>
		static void n_PutDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, double value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutDouble (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// D is JNI's code for double and pairs with the double JValue at index 1; the managed
		/// parameter type and the signature must change together.
		/// </summary>
		public unsafe void PutDouble (string key, double value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putDouble", "(Ljava/lang/String;DLcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (value);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putDouble_Ljava_lang_String_DLcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putDoubleArray callback.
		/// </summary>
		static Delegate cb_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_);
			return cb_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Converts the Java Double[] for the managed call and then copies p1 back into it, leaving
		/// the Java array reference with its owner.
		/// </summary>
		static void n_PutDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_p1, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Double[] p1 = (global::Java.Lang.Double[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (global::Java.Lang.Double));
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutDoubleArray (key, p1, expiry);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
#pragma warning restore 0169

		IntPtr id_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Same sequence as PutBooleanArray with Double elements: build the Java array, call, copy
		/// the elements back into p1, and free both local references.
		/// </summary>
		public unsafe void PutDoubleArray (string key, global::Java.Lang.Double[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putDoubleArray", "(Ljava/lang/String;[Ljava/lang/Double;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putDoubleArray_Ljava_lang_String_arrayLjava_lang_Double_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			if (p1 != null) {
				JNIEnv.CopyArray (native_p1, p1);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putInt callback.
		/// </summary>
		static Delegate cb_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_ == null)
				cb_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLIL_V) n_PutInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_);
			return cb_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Receives the int directly as a primitive and converts only the key and the expiry before
		/// forwarding.
		/// </summary>
		static void n_PutInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, int value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutInt (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_;
		public unsafe void PutInt (string key, int value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putInt", "(Ljava/lang/String;ILcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (value);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putInt_Ljava_lang_String_ILcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putIntArray callback.
		/// </summary>
		static Delegate cb_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_);
			return cb_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Hands the Java Integer[] to the managed implementation as Java.Lang.Integer[] and writes
		/// it back after the call when it is not null.
		/// </summary>
		static void n_PutIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_p1, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Integer[] p1 = (global::Java.Lang.Integer[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (global::Java.Lang.Integer));
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutIntArray (key, p1, expiry);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
#pragma warning restore 0169

		IntPtr id_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Builds a Java Integer[] from p1 and calls putIntArray. Example: for p1 of length 3, a
		/// three-element Java array is created, and its elements are copied back into p1 after the
		/// call.
		/// </summary>
		public unsafe void PutIntArray (string key, global::Java.Lang.Integer[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putIntArray", "(Ljava/lang/String;[Ljava/lang/Integer;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putIntArray_Ljava_lang_String_arrayLjava_lang_Integer_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			if (p1 != null) {
				JNIEnv.CopyArray (native_p1, p1);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putJsonArray callback.
		/// </summary>
		static Delegate cb_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_);
			return cb_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Wraps the borrowed JSONArray and expiry handles without taking ownership and forwards
		/// them with the key.
		/// </summary>
		static void n_PutJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Org.Json.JSONArray value = global::Java.Lang.Object.GetObject<global::Org.Json.JSONArray> (native_value, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutJsonArray (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Passes value and expiry by their existing wrapper handles, each as IntPtr.Zero when
		/// null. Only the key reference is created and freed here.
		/// </summary>
		public unsafe void PutJsonArray (string key, global::Org.Json.JSONArray value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putJsonArray", "(Ljava/lang/String;Lorg/json/JSONArray;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putJsonArray_Ljava_lang_String_Lorg_json_JSONArray_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putJsonObject callback.
		/// </summary>
		static Delegate cb_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_);
			return cb_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Wraps the borrowed JSONObject and expiry handles and forwards them to the managed
		/// PutJsonObject.
		/// </summary>
		static void n_PutJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Org.Json.JSONObject value = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_value, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutJsonObject (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Passes the JSONObject's own handle without creating a new reference, so after the call
		/// only the key reference needs deleting.
		/// </summary>
		public unsafe void PutJsonObject (string key, global::Org.Json.JSONObject value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putJsonObject", "(Ljava/lang/String;Lorg/json/JSONObject;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putJsonObject_Ljava_lang_String_Lorg_json_JSONObject_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putLong callback.
		/// </summary>
		static Delegate cb_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_ == null)
				cb_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLJL_V) n_PutLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_);
			return cb_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// The 64-bit value arrives as a primitive long, so only the key and the expiry are
		/// converted from handles.
		/// </summary>
		static void n_PutLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, long value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutLong (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// J is JNI's code for long. For example, PutLong("k", 5L, e) sends a new string reference,
		/// the primitive 5 and the existing handle of e, and afterwards frees only the string.
		/// </summary>
		public unsafe void PutLong (string key, long value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putLong", "(Ljava/lang/String;JLcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (value);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putLong_Ljava_lang_String_JLcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putLongArray callback.
		/// </summary>
		static Delegate cb_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_);
			return cb_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Converts the borrowed Java Long[] for the managed call, then copies the managed elements
		/// back into it when p1 is not null.
		/// </summary>
		static void n_PutLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_p1, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Long[] p1 = (global::Java.Lang.Long[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (global::Java.Lang.Long));
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutLongArray (key, p1, expiry);
			if (p1 != null)
				JNIEnv.CopyArray (p1, native_p1);
		}
#pragma warning restore 0169

		IntPtr id_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Builds a Java Long[] from p1, calls putLongArray, then copies the Java array back into
		/// p1 and frees its reference when p1 is not null.
		/// </summary>
		public unsafe void PutLongArray (string key, global::Java.Lang.Long[] p1, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putLongArray", "(Ljava/lang/String;[Ljava/lang/Long;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putLongArray_Ljava_lang_String_arrayLjava_lang_Long_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			if (p1 != null) {
				JNIEnv.CopyArray (native_p1, p1);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putString callback.
		/// </summary>
		static Delegate cb_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_);
			return cb_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// Both the key and the value are Java strings here, and each is read into a managed string
		/// while Java keeps its reference.
		/// </summary>
		static void n_PutString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			string value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutString (key, value, expiry);
		}
#pragma warning restore 0169

		IntPtr id_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Both key and value become local string references owned by this method. Both are freed
		/// after the call, since neither is handed on.
		/// </summary>
		public unsafe void PutString (string key, string value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putString", "(Ljava/lang/String;Ljava/lang/String;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_value = JNIEnv.NewString (value);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (native_value);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putString_Ljava_lang_String_Ljava_lang_String_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			JNIEnv.DeleteLocalRef (native_value);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the putStringArray callback.
		/// </summary>
		static Delegate cb_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetPutStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_Handler ()
		{
			if (cb_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_ == null)
				cb_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLL_V) n_PutStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_);
			return cb_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_;
		}

		/// <summary>
		/// After the managed call, copies the value array back into the Java String[] so changes
		/// made by the implementation are visible to the Java caller. This is skipped when value is
		/// null.
		/// </summary>
		static void n_PutStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value, IntPtr native_expiry)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			string[] value = (string[]) JNIEnv.GetArray (native_value, JniHandleOwnership.DoNotTransfer, typeof (string));
			global::Com.Tealium.Core.Persistence.Expiry expiry = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.Expiry> (native_expiry, JniHandleOwnership.DoNotTransfer);
			__this.PutStringArray (key, value, expiry);
			if (value != null)
				JNIEnv.CopyArray (value, native_value);
		}
#pragma warning restore 0169

		IntPtr id_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_;
		/// <summary>
		/// Builds a Java String[] from value, calls putStringArray, then copies the elements back
		/// and frees the array reference, but only when value is not null.
		/// </summary>
		public unsafe void PutStringArray (string key, string[] value, global::Com.Tealium.Core.Persistence.Expiry expiry)
		{
			if (id_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_ == IntPtr.Zero)
				id_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_ = JNIEnv.GetMethodID (class_ref, "putStringArray", "(Ljava/lang/String;[Ljava/lang/String;Lcom/tealium/core/persistence/Expiry;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_value = JNIEnv.NewArray (value);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_key);
			__args [1] = new JValue (native_value);
			__args [2] = new JValue (expiry == null ? IntPtr.Zero : ((global::Java.Lang.Object) expiry).Handle);
			JNIEnv.CallVoidMethod (Handle, id_putStringArray_Ljava_lang_String_arrayLjava_lang_String_Lcom_tealium_core_persistence_Expiry_, __args);
			JNIEnv.DeleteLocalRef (native_key);
			if (value != null) {
				JNIEnv.CopyArray (native_value, value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the remove(String) callback.
		/// </summary>
		static Delegate cb_remove_Ljava_lang_String_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetRemove_Ljava_lang_String_Handler ()
		{
			if (cb_remove_Ljava_lang_String_ == null)
				cb_remove_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Remove_Ljava_lang_String_);
			return cb_remove_Ljava_lang_String_;
		}

		/// <summary>
		/// Reads the borrowed key and forwards it to the managed Remove; nothing is returned to
		/// Java.
		/// </summary>
		static void n_Remove_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			__this.Remove (key);
		}
#pragma warning restore 0169

		IntPtr id_remove_Ljava_lang_String_;
		/// <summary>
		/// Creates the key string, calls remove(String) and frees the key reference. No result is
		/// read.
		/// </summary>
		public unsafe void Remove (string key)
		{
			if (id_remove_Ljava_lang_String_ == IntPtr.Zero)
				id_remove_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "remove", "(Ljava/lang/String;)V");
			IntPtr native_key = JNIEnv.NewString (key);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_key);
			JNIEnv.CallVoidMethod (Handle, id_remove_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_key);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the subscribe callback.
		/// </summary>
		static Delegate cb_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetSubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_Handler ()
		{
			if (cb_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ == null)
				cb_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_);
			return cb_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_;
		}

		/// <summary>
		/// The listener handle comes from Java and is wrapped without taking ownership, so the
		/// managed implementation receives a wrapper over the caller's listener.
		/// </summary>
		static void n_Subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener listener = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.Subscribe (listener);
		}
#pragma warning restore 0169

		IntPtr id_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_;
		/// <summary>
		/// Passes the listener's own handle, or IntPtr.Zero for null, so Java receives that
		/// listener object. No local reference is created, so nothing is deleted.
		/// </summary>
		public unsafe void Subscribe (global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener listener)
		{
			if (id_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ == IntPtr.Zero)
				id_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ = JNIEnv.GetMethodID (class_ref, "subscribe", "(Lcom/tealium/core/persistence/DataLayer$DataLayerUpdatedListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (Handle, id_subscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_, __args);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the unsubscribe callback.
		/// </summary>
		static Delegate cb_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate GetUnsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_Handler ()
		{
			if (cb_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ == null)
				cb_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_);
			return cb_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_;
		}

		/// <summary>
		/// Wraps the borrowed listener handle and forwards it to the managed Unsubscribe.
		/// </summary>
		static void n_Unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_listener)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener listener = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener> (native_listener, JniHandleOwnership.DoNotTransfer);
			__this.Unsubscribe (listener);
		}
#pragma warning restore 0169

		IntPtr id_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_;
		/// <summary>
		/// Passes the listener handle the same way Subscribe does, without creating or deleting any
		/// reference.
		/// </summary>
		public unsafe void Unsubscribe (global::Com.Tealium.Core.Persistence.IDataLayer.IDataLayerUpdatedListener listener)
		{
			if (id_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ == IntPtr.Zero)
				id_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_ = JNIEnv.GetMethodID (class_ref, "unsubscribe", "(Lcom/tealium/core/persistence/DataLayer$DataLayerUpdatedListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (listener == null ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
			JNIEnv.CallVoidMethod (Handle, id_unsubscribe_Lcom_tealium_core_persistence_DataLayer_DataLayerUpdatedListener_, __args);
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getEnabled() callback behind the Enabled getter.
		/// </summary>
		static Delegate cb_getEnabled;
#pragma warning restore 0169

		static Delegate GetGetEnabledHandler ()
		{
			if (cb_getEnabled == null)
				cb_getEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetEnabled);
			return cb_getEnabled;
		}

		/// <summary>
		/// Returns the managed Enabled value to Java as a primitive boolean.
		/// </summary>
		static bool n_GetEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Enabled;
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the setEnabled(boolean) callback behind the Enabled setter.
		/// </summary>
		static Delegate cb_setEnabled_Z;
#pragma warning restore 0169

		static Delegate GetSetEnabled_ZHandler ()
		{
			if (cb_setEnabled_Z == null)
				cb_setEnabled_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnabled_Z);
			return cb_setEnabled_Z;
		}

		/// <summary>
		/// Applies the primitive value from Java to the managed Enabled property.
		/// </summary>
		static void n_SetEnabled_Z (IntPtr jnienv, IntPtr native__this, bool value)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Enabled = value;
		}

		/// <summary>
		/// Separate method IDs for the getter and the setter, since getEnabled and setEnabled are
		/// distinct Java methods with different signatures.
		/// </summary>
		IntPtr id_getEnabled;
		IntPtr id_setEnabled_Z;
		/// <summary>
		/// Each accessor looks up its own method ID on first use. The getter reads a primitive
		/// boolean, and the setter passes the value in a one-slot argument block.
		/// </summary>
		public unsafe bool Enabled {
			get {
				if (id_getEnabled == IntPtr.Zero)
					id_getEnabled = JNIEnv.GetMethodID (class_ref, "getEnabled", "()Z");
			return JNIEnv.CallBooleanMethod (Handle, id_getEnabled);
			}
			set {
				if (id_setEnabled_Z == IntPtr.Zero)
					id_setEnabled_Z = JNIEnv.GetMethodID (class_ref, "setEnabled", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (Handle, id_setEnabled_Z, __args);
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Delegate cache for the getName() callback behind the Name property.
		/// </summary>
		static Delegate cb_getName;
#pragma warning restore 0169

		static Delegate GetGetNameHandler ()
		{
			if (cb_getName == null)
				cb_getName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetName);
			return cb_getName;
		}

		/// <summary>
		/// NewString turns the managed Name into a new Java string whose local reference is
		/// returned to Java.
		/// </summary>
		static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Persistence.IDataLayer __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Persistence.IDataLayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Name);
		}

		IntPtr id_getName;
		/// <summary>
		/// Read-only. GetString reads getName's returned string under TransferLocalRef, which also
		/// disposes of that reference.
		/// </summary>
		public unsafe string Name {
			get {
				if (id_getName == IntPtr.Zero)
					id_getName = JNIEnv.GetMethodID (class_ref, "getName", "()Ljava/lang/String;");
			return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getName), JniHandleOwnership.TransferLocalRef);
			}
		}

	}
}
