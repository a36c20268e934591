/*
 * Exposes a Java dispatch-store interface to .NET code as IDispatchStore and supplies
 * IDispatchStoreInvoker, which wraps a Java object that implements it. Calls run in two
 * directions. Managed callers go through the invoker's members, which look up a JNI method ID on
 * the wrapped object's runtime class and call it on the handle. Java calls into a managed
 * implementation land in the static n_ methods, which find the managed peer and forward to the
 * interface member. The Register attributes tie each member to its Java name, its JNI signature
 * and the handler method that supplies its callback delegate.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable CA1416
namespace Com.Tealium.Internal.Data {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.internal.data']/interface[@name='DispatchStore']"
	[Register ("com/tealium/internal/data/DispatchStore", "", "Com.Tealium.Internal.Data.IDispatchStoreInvoker")]
	public partial interface IDispatchStore : IJavaObject {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/interface[@name='DispatchStore']/method[@name='getCount' and count(parameter)=0]"
		int Count {
			// The third Register argument names the invoker's handler method and assembly;
			// Java-to-managed calls of getCount are routed through the delegate that handler
			// returns.
			[Register ("getCount", "()I", "GetGetCountHandler:Com.Tealium.Internal.Data.IDispatchStoreInvoker, Tealium.Platform.Droid")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/interface[@name='DispatchStore']/method[@name='dequeueDispatches' and count(parameter)=0]"
		[Register ("dequeueDispatches", "()[Lcom/tealium/internal/data/Dispatch;", "GetDequeueDispatchesHandler:Com.Tealium.Internal.Data.IDispatchStoreInvoker, Tealium.Platform.Droid")]
		Com.Tealium.Internal.Data.Dispatch[] DequeueDispatches ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/interface[@name='DispatchStore']/method[@name='enqueueDispatch' and count(parameter)=1 and parameter[1][@type='com.tealium.internal.data.Dispatch']]"
		[Register ("enqueueDispatch", "(Lcom/tealium/internal/data/Dispatch;)V", "GetEnqueueDispatch_Lcom_tealium_internal_data_Dispatch_Handler:Com.Tealium.Internal.Data.IDispatchStoreInvoker, Tealium.Platform.Droid")]
		void EnqueueDispatch (Com.Tealium.Internal.Data.Dispatch p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/interface[@name='DispatchStore']/method[@name='purgeUserNotConsented' and count(parameter)=1 and parameter[1][@type='com.tealium.internal.data.Dispatch']]"
		[Register ("purgeUserNotConsented", "(Lcom/tealium/internal/data/Dispatch;)V", "GetPurgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_Handler:Com.Tealium.Internal.Data.IDispatchStoreInvoker, Tealium.Platform.Droid")]
		void PurgeUserNotConsented (Com.Tealium.Internal.Data.Dispatch p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/interface[@name='DispatchStore']/method[@name='update' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='float']]"
		[Register ("update", "(IF)V", "GetUpdate_IFHandler:Com.Tealium.Internal.Data.IDispatchStoreInvoker, Tealium.Platform.Droid")]
		void Update (int p0, float p1);

	}


	
	[global::Android.Runtime.Register ("com/tealium/internal/data/DispatchStore", DoNotGenerateAcw=true)]
	internal partial class IDispatchStoreInvoker : global::Java.Lang.Object, global::Com.Tealium.Internal.Data.IDispatchStore {
		/// <summary>
		/// Peer-member table for the Java interface itself; java_class_ref reads its class handle,
		/// and Validate checks incoming instances against that class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/internal/data/DispatchStore", typeof (IDispatchStoreInvoker));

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
		/// Global reference to the wrapped object's concrete Java class, set in the constructor and
		/// released in Dispose; every method-ID lookup in this class runs against it, so it is zero
		/// again once the invoker is disposed.
		/// </summary>
		IntPtr class_ref;

		public static new Com.Tealium.Internal.Data.IDispatchStore? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<Com.Tealium.Internal.Data.IDispatchStore> (handle, transfer);
		}

		/// <summary>
		/// Throws InvalidCastException, naming the object's actual Java class, when handle is not
		/// an instance of the interface; because it runs as the base-constructor argument, no
		/// wrapper is built around an unrelated object.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.internal.data.DispatchStore"));
			return handle;
		}

		/// <summary>
		/// Deletes the class global reference and zeroes the field before the base class releases
		/// the object handle, so a repeated Dispose does not delete the same reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate runs before the base constructor takes the handle. GetObjectClass returns a
		/// local reference valid only in the current JNI frame, so it is promoted to a global one
		/// for class_ref and the local one is freed at once.
		/// </summary>
		public IDispatchStoreInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Delegate shared by all instances; it stays null until GetGetCountHandler first builds
		/// it.
		/// </summary>
		static Delegate? cb_getCount;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate through JNINativeWrapper on the first request and returns the same
		/// object afterwards; the cast fixes the delegate type, which must match n_GetCount's
		/// parameters and return type.
		/// </summary>
		static Delegate GetGetCountHandler ()
		{
			if (cb_getCount == null)
				cb_getCount = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCount);
			return cb_getCount;
		}

		/// <summary>
		/// Entry point for Java calling getCount on a managed implementation: it resolves the
		/// managed object behind native__this without taking ownership of that reference and
		/// returns its Count.
		/// </summary>
		static int n_GetCount (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Internal.Data.IDispatchStore __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.IDispatchStore> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Count;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID cached per invoker; it is looked up on the first Count read and reused
		/// afterwards.
		/// </summary>
		IntPtr id_getCount;
		public int Count {
			get {
				if (id_getCount == IntPtr.Zero)
					id_getCount = JNIEnv.GetMethodID (class_ref, "getCount", "()I");
				return JNIEnv.CallIntMethod (Handle, id_getCount);
			}
		}

		static Delegate? cb_dequeueDispatches;
#pragma warning disable 0169
		static Delegate GetDequeueDispatchesHandler ()
		{
			if (cb_dequeueDispatches == null)
				cb_dequeueDispatches = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_DequeueDispatches);
			return cb_dequeueDispatches;
		}

		/// <summary>
		/// Calls the managed DequeueDispatches and copies the returned Dispatch array into a new
		/// Java array, whose handle is what Java receives.
		/// </summary>
		static IntPtr n_DequeueDispatches (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Internal.Data.IDispatchStore __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.IDispatchStore> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewArray (__this.DequeueDispatches ());
		}
#pragma warning restore 0169

		IntPtr id_dequeueDispatches;
		public Com.Tealium.Internal.Data.Dispatch[] DequeueDispatches ()
		{
			if (id_dequeueDispatches == IntPtr.Zero)
				id_dequeueDispatches = JNIEnv.GetMethodID (class_ref, "dequeueDispatches", "()[Lcom/tealium/internal/data/Dispatch;");
			// CallObjectMethod yields a local reference to the Java array; GetArray builds a
			// managed Dispatch[] from it and, with TransferLocalRef, takes over and frees that
			// reference.
			return (Com.Tealium.Internal.Data.Dispatch[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_dequeueDispatches), JniHandleOwnership.TransferLocalRef, typeof (global::Com.Tealium.Internal.Data.Dispatch))!;
		}

		static Delegate? cb_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_;
#pragma warning disable 0169
		static Delegate GetEnqueueDispatch_Lcom_tealium_internal_data_Dispatch_Handler ()
		{
			if (cb_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_ == null)
				cb_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_EnqueueDispatch_Lcom_tealium_internal_data_Dispatch_);
			return cb_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_;
		}

		/// <summary>
		/// Java-to-managed path for enqueueDispatch: the target and the argument are both looked up
		/// without taking ownership, and the argument may resolve to null.
		/// </summary>
		static void n_EnqueueDispatch_Lcom_tealium_internal_data_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Tealium.Internal.Data.IDispatchStore __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.IDispatchStore> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Internal.Data.Dispatch? p0 = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.Dispatch> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.EnqueueDispatch (p0);
		}
#pragma warning restore 0169

		IntPtr id_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_;
		public unsafe void EnqueueDispatch (Com.Tealium.Internal.Data.Dispatch? p0)
		{
			if (id_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_ == IntPtr.Zero)
				id_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_ = JNIEnv.GetMethodID (class_ref, "enqueueDispatch", "(Lcom/tealium/internal/data/Dispatch;)V");
			// The one-slot argument array lives on the stack for this call only; its slot order
			// and types must match the JNI signature passed to GetMethodID above.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_enqueueDispatch_Lcom_tealium_internal_data_Dispatch_, __args);
		}

		static Delegate? cb_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_;
#pragma warning disable 0169
		static Delegate GetPurgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_Handler ()
		{
			if (cb_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_ == null)
				cb_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_PurgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_);
			return cb_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_;
		}

		/// <summary>
		/// Same forwarding as for enqueueDispatch, but to PurgeUserNotConsented.
		/// </summary>
		static void n_PurgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Tealium.Internal.Data.IDispatchStore __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.IDispatchStore> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Internal.Data.Dispatch? p0 = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.Dispatch> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.PurgeUserNotConsented (p0);
		}
#pragma warning restore 0169

		IntPtr id_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_;
		public unsafe void PurgeUserNotConsented (Com.Tealium.Internal.Data.Dispatch? p0)
		{
			if (id_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_ == IntPtr.Zero)
				id_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_ = JNIEnv.GetMethodID (class_ref, "purgeUserNotConsented", "(Lcom/tealium/internal/data/Dispatch;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_purgeUserNotConsented_Lcom_tealium_internal_data_Dispatch_, __args);
		}

		static Delegate? cb_update_IF;
#pragma warning disable 0169
		static Delegate GetUpdate_IFHandler ()
		{
			if (cb_update_IF == null)
				cb_update_IF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIF_V) n_Update_IF);
			return cb_update_IF;
		}

		/// <summary>
		/// Java-to-managed path for update: the int and the float arrive as plain values and need
		/// no lookup or conversion.
		/// </summary>
		static void n_Update_IF (IntPtr jnienv, IntPtr native__this, int p0, float p1)
		{
			global::Com.Tealium.Internal.Data.IDispatchStore __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.IDispatchStore> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Update (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_update_IF;
		public unsafe void Update (int p0, float p1)
		{
			if (id_update_IF == IntPtr.Zero)
				id_update_IF = JNIEnv.GetMethodID (class_ref, "update", "(IF)V");
			// Two slots, the int first and then the float, in the order the (IF)V signature
			// declares; Java reads them by position, so reordering them passes the values to the
			// wrong parameters.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (Handle, id_update_IF, __args);
		}

	}

}
#pragma warning restore CA1416
