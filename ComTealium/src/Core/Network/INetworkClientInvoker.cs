/*
 * Lets managed code call, and be called by, a Java object that implements a network-client
 * interface and its listener interface, through JNI. Each invoker wraps a Java handle that
 * Validate checks against the interface class. The invoker looks up each Java method ID lazily on
 * the object's runtime class and caches it per instance. Each `n_` static method is the entry
 * point Java uses to reach a managed implementation, and its delegate is created once and cached
 * in a static `cb_` field. The two EventArgs types carry listener callback values to C# event
 * handlers.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Network
{
	// event args
public class NetworkErrorEventArgs : EventArgs {
		
					private string message;
					/// <summary>
					/// Stores the message as given, including null; it cannot be changed after
					/// construction.
					/// </summary>
					public NetworkErrorEventArgs (string message) : base ()
					{
						this.message = message;
					}
		
					public string Message {
						get {
							return message;
						}
					}
				}
	
	// event args
public class NetworkResponseEventArgs : EventArgs {
		
					private int status;
					private string response;
					/// <summary>
					/// Holds a status code and response body exactly as the listener received them,
					/// with no validation of the status range.
					/// </summary>
					public NetworkResponseEventArgs (int status, string response) : base ()
					{
						this.status = status;
						this.response = response;
					}
		
					public int Status {
						get {
							return status;
						}
					}
					public string Response {
						get {
							return response;
						}
					}
				}
	
	/// <summary>
	/// Wraps a Java object whose class implements the client interface. GetObject hands out
	/// instances of it when a Java handle must be seen as that interface.
	/// </summary>
	[global::Android.Runtime.Register ("com/tealium/core/network/NetworkClient", DoNotGenerateAcw=true)]
	internal class INetworkClientInvoker : global::Java.Lang.Object, INetworkClient {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.network']/interface[@name='NetworkClient']"
		#pragma warning disable 0169
		static IntPtr java_class_ref {
			// Class handle of the interface itself, taken from the shared peer members; Validate
			// uses it for the instance-of check.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		#pragma warning restore 0169

		/// <summary>
		/// Global reference to the wrapped object's concrete runtime class. Method IDs are resolved
		/// against it, so each instance keeps its own IDs.
		/// </summary>
		IntPtr class_ref;
		
		#pragma warning disable 0169, 0649
				/// <summary>
				/// Static `cb_` fields cache the delegate that the matching Get...Handler method
				/// creates, so each native entry point is wrapped only once per process.
				/// </summary>
				static Delegate cb_getConnectivity;
		#pragma warning restore 0169, 0649
		/// <summary>
		/// Instance `id_` fields start as zero and are filled on first use by GetMethodID against
		/// class_ref. A zero value means the method has not been looked up yet.
		/// </summary>
		IntPtr id_getConnectivity;
		#pragma warning disable 0169, 0649
				static Delegate cb_setConnectivity_Lcom_tealium_core_network_Connectivity_;
		#pragma warning restore 0169, 0649
		IntPtr id_setConnectivity_Lcom_tealium_core_network_Connectivity_;
		#pragma warning disable 0169, 0649
				static Delegate cb_getNetworkClientListener;
		#pragma warning restore 0169, 0649
		IntPtr id_getNetworkClientListener;
		#pragma warning disable 0169, 0649
				static Delegate cb_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_;
		#pragma warning restore 0169, 0649
		IntPtr id_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_;
		#pragma warning disable 0169, 0649
				static Delegate cb_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_;
		#pragma warning restore 0169, 0649
		IntPtr id_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_;
		#pragma warning disable 0169, 0649
				static Delegate cb_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_;
		#pragma warning restore 0169, 0649
		IntPtr id_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_;
		#pragma warning disable 0169, 0649
				static Delegate cb_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_;
		#pragma warning restore 0169, 0649
		IntPtr id_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_;
		#pragma warning disable 0169, 0649
				static Delegate cb_validUrl_Ljava_lang_String_;
		#pragma warning restore 0169, 0649
		IntPtr id_validUrl_Ljava_lang_String_;

		/// <summary>
		/// Shared peer metadata for the interface name. The class handle and managed peer type are
		/// both read from it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/network/NetworkClient", typeof (INetworkClientInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Gives the base class the concrete class reference that this instance's member
			// lookups use.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns an existing or new managed wrapper for the handle. The transfer mode decides
		/// whether the caller's reference is taken over.
		/// </summary>
		public static INetworkClient GetObject  (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<INetworkClient> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base-constructor argument, so a handle of the wrong type throws
		/// InvalidCastException before any base state is set up.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						                          JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.network.NetworkClient"));
			return handle;
		}

		/// <summary>
		/// Releases the class reference before the base disposes the object handle.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			// Zeroing after the delete means a second Dispose sees IntPtr.Zero and skips
			// DeleteGlobalRef, so the reference is not released twice.
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public INetworkClientInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is only valid in the current JNI
			// frame.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			// Promoting it to a global reference keeps the class usable for later method lookups
			// on any thread or frame.
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Native registration calls this to get the delegate Java invokes for getConnectivity. The
		/// cast fixes the marshalling shape: two pointers in, one reference out.
		/// </summary>
		static Delegate GetGetConnectivityHandler ()
		{
			if (cb_getConnectivity == null)
				cb_getConnectivity = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetConnectivity);
			return cb_getConnectivity;
		}

		/// <summary>
		/// Java-to-managed path: resolves the managed object behind the Java `this` without taking
		/// ownership, then reads its Connectivity property.
		/// </summary>
		static IntPtr n_GetConnectivity (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle hands Java a fresh local reference that Java then owns.
			return JNIEnv.ToLocalJniHandle (__this.Connectivity);
		}

		static Delegate GetSetConnectivity_Lcom_tealium_core_network_Connectivity_Handler ()
		{
			if (cb_setConnectivity_Lcom_tealium_core_network_Connectivity_ == null)
				cb_setConnectivity_Lcom_tealium_core_network_Connectivity_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetConnectivity_Lcom_tealium_core_network_Connectivity_);
			return cb_setConnectivity_Lcom_tealium_core_network_Connectivity_;
		}

		static void n_SetConnectivity_Lcom_tealium_core_network_Connectivity_ (IntPtr jnienv, IntPtr native__this, IntPtr native_value)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming object is wrapped without taking ownership, because Java still holds
			// the reference it passed.
			global::Com.Tealium.Core.Network.IConnectivity value = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.IConnectivity> (native_value, JniHandleOwnership.DoNotTransfer);
			__this.Connectivity = value;
		}

		/// <summary>
		/// Managed-to-Java path: each accessor resolves its method ID once, then calls the Java
		/// getter or setter on the wrapped handle.
		/// </summary>
		public unsafe global::Com.Tealium.Core.Network.IConnectivity Connectivity {
			get {
				if (id_getConnectivity == IntPtr.Zero)
					id_getConnectivity = JNIEnv.GetMethodID (class_ref, "getConnectivity", "()Lcom/tealium/core/network/Connectivity;");
				// TransferLocalRef lets the returned wrapper take over, and later release, the
				// local reference that CallObjectMethod produced.
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.IConnectivity> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getConnectivity), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (id_setConnectivity_Lcom_tealium_core_network_Connectivity_ == IntPtr.Zero)
					id_setConnectivity_Lcom_tealium_core_network_Connectivity_ = JNIEnv.GetMethodID (class_ref, "setConnectivity", "(Lcom/tealium/core/network/Connectivity;)V");
				JValue* __args = stackalloc JValue [1];
				// A null value is sent to Java as a null reference rather than dereferenced.
				__args [0] = new JValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_setConnectivity_Lcom_tealium_core_network_Connectivity_, __args);
			}
		}

		static Delegate GetGetNetworkClientListenerHandler ()
		{
			if (cb_getNetworkClientListener == null)
				cb_getNetworkClientListener = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNetworkClientListener);
			return cb_getNetworkClientListener;
		}

		/// <summary>
		/// Same pattern as n_GetConnectivity, but it reads the managed listener instead.
		/// </summary>
		static IntPtr n_GetNetworkClientListener (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.NetworkClientListener);
		}

		static Delegate GetSetNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_Handler ()
		{
			if (cb_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_ == null)
				cb_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_);
			return cb_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_;
		}

		/// <summary>
		/// Assigns a listener that arrives from Java onto the managed implementation; a null Java
		/// reference produces a null listener.
		/// </summary>
		static void n_SetNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_value)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Tealium.Core.Network.INetworkClientListener value = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClientListener> (native_value, JniHandleOwnership.DoNotTransfer);
			__this.NetworkClientListener = value;
		}

		/// <summary>
		/// Reads and assigns the Java object's listener. Same lookup and null handling as
		/// Connectivity.
		/// </summary>
		public unsafe global::Com.Tealium.Core.Network.INetworkClientListener NetworkClientListener {
			get {
				if (id_getNetworkClientListener == IntPtr.Zero)
					id_getNetworkClientListener = JNIEnv.GetMethodID (class_ref, "getNetworkClientListener", "()Lcom/tealium/core/network/NetworkClientListener;");
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClientListener> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getNetworkClientListener), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (id_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_ == IntPtr.Zero)
					id_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_ = JNIEnv.GetMethodID (class_ref, "setNetworkClientListener", "(Lcom/tealium/core/network/NetworkClientListener;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_setNetworkClientListener_Lcom_tealium_core_network_NetworkClientListener_, __args);
			}
		}

		/// <summary>
		/// Delegate for the Java get(String, Continuation) entry point, using the two-reference-in,
		/// reference-out shape.
		/// </summary>
		static Delegate GetGet_Ljava_lang_String_Lkotlin_coroutines_Continuation_Handler ()
		{
			if (cb_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_ == null)
				cb_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_Get_Ljava_lang_String_Lkotlin_coroutines_Continuation_);
			return cb_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_;
		}

		/// <summary>
		/// The continuation is passed through unchanged. The managed Get result goes back to Java
		/// as whatever object that implementation returns.
		/// </summary>
		static IntPtr n_Get_Ljava_lang_String_Lkotlin_coroutines_Continuation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_urlString, IntPtr native_p1)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string urlString = JNIEnv.GetString (native_urlString, JniHandleOwnership.DoNotTransfer);
			global::Kotlin.Coroutines.IContinuation p1 = global::Java.Lang.Object.GetObject<global::Kotlin.Coroutines.IContinuation> (native_p1, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Get (urlString, p1));
		}

		/// <summary>
		/// The JVM signature takes a continuation and returns Object, which matches the Kotlin
		/// suspend-function convention. The returned object can be either a final result or a
		/// suspension marker, and this wrapper does not interpret it.
		/// </summary>
		public unsafe global::Java.Lang.Object Get (string urlString, global::Kotlin.Coroutines.IContinuation p1)
		{
			if (id_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_ == IntPtr.Zero)
				id_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_ = JNIEnv.GetMethodID (class_ref, "get", "(Ljava/lang/String;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;");
			// The URL becomes a Java string local reference that must stay alive until the call
			// returns.
			IntPtr native_urlString = JNIEnv.NewString (urlString);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_urlString);
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			// The result is wrapped as a plain Java object with ownership of its local reference.
			global::Java.Lang.Object __ret = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_get_Ljava_lang_String_Lkotlin_coroutines_Continuation_, __args), JniHandleOwnership.TransferLocalRef);
			// The argument string is freed only after the call, because Java may read it during
			// the call.
			JNIEnv.DeleteLocalRef (native_urlString);
			return __ret;
		}

		/// <summary>
		/// The `J` in the signature is a Java long. The delegate shape accordingly carries a 64-bit
		/// value between the two references.
		/// </summary>
		static Delegate GetIfModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_Handler ()
		{
			if (cb_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_ == null)
				cb_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLJL_L) n_IfModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_);
			return cb_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_;
		}

		/// <summary>
		/// The timestamp arrives as a primitive long, so it needs no handle conversion.
		/// </summary>
		static IntPtr n_IfModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_urlString, long timestamp, IntPtr native_p2)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string urlString = JNIEnv.GetString (native_urlString, JniHandleOwnership.DoNotTransfer);
			global::Kotlin.Coroutines.IContinuation p2 = global::Java.Lang.Object.GetObject<global::Kotlin.Coroutines.IContinuation> (native_p2, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.IfModified (urlString, timestamp, p2));
		}

		/// <summary>
		/// Passes the URL, the timestamp, and an optional continuation to Java's ifModified and
		/// returns its raw Object result.
		/// </summary>
		public unsafe global::Java.Lang.Object IfModified (string urlString, long timestamp, global::Kotlin.Coroutines.IContinuation p2)
		{
			if (id_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_ == IntPtr.Zero)
				id_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_ = JNIEnv.GetMethodID (class_ref, "ifModified", "(Ljava/lang/String;JLkotlin/coroutines/Continuation;)Ljava/lang/Object;");
			IntPtr native_urlString = JNIEnv.NewString (urlString);
			JValue* __args = stackalloc JValue [3];
			__args [0] = new JValue (native_urlString);
			// The C# long maps directly onto Java's 64-bit long slot.
			__args [1] = new JValue (timestamp);
			__args [2] = new JValue (p2 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
			global::Java.Lang.Object __ret = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_ifModified_Ljava_lang_String_JLkotlin_coroutines_Continuation_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_urlString);
			return __ret;
		}

		/// <summary>
		/// The `Z` marks a Java boolean. The delegate shape is two references, a boolean, and a
		/// reference, returning a reference.
		/// </summary>
		static Delegate GetPost_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_Handler ()
		{
			if (cb_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_ == null)
				cb_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZL_L) n_Post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_);
			return cb_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_;
		}

		/// <summary>
		/// The payload comes before the URL, matching the Java parameter order. Swapping them would
		/// send the URL as the body.
		/// </summary>
		static IntPtr n_Post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_ (IntPtr jnienv, IntPtr native__this, IntPtr native_payload, IntPtr native_urlString, bool gzip, IntPtr native_p3)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string payload = JNIEnv.GetString (native_payload, JniHandleOwnership.DoNotTransfer);
			string urlString = JNIEnv.GetString (native_urlString, JniHandleOwnership.DoNotTransfer);
			global::Kotlin.Coroutines.IContinuation p3 = global::Java.Lang.Object.GetObject<global::Kotlin.Coroutines.IContinuation> (native_p3, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Post (payload, urlString, gzip, p3));
		}

		/// <summary>
		/// Creates two Java strings for the call and deletes both afterwards. The gzip flag is
		/// passed as a primitive boolean.
		/// </summary>
		public unsafe global::Java.Lang.Object Post (string payload, string urlString, bool gzip, global::Kotlin.Coroutines.IContinuation p3)
		{
			if (id_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_ == IntPtr.Zero)
				id_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_ = JNIEnv.GetMethodID (class_ref, "post", "(Ljava/lang/String;Ljava/lang/String;ZLkotlin/coroutines/Continuation;)Ljava/lang/Object;");
			IntPtr native_payload = JNIEnv.NewString (payload);
			IntPtr native_urlString = JNIEnv.NewString (urlString);
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (native_payload);
			__args [1] = new JValue (native_urlString);
			// JValue marshals the bool as a JNI boolean.
			__args [2] = new JValue (gzip);
			__args [3] = new JValue (p3 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
			global::Java.Lang.Object __ret = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_post_Ljava_lang_String_Ljava_lang_String_ZLkotlin_coroutines_Continuation_, __args), JniHandleOwnership.TransferLocalRef);
			// Each NewString result is deleted once; leaving one out would leak a local reference
			// on every post.
			JNIEnv.DeleteLocalRef (native_payload);
			JNIEnv.DeleteLocalRef (native_urlString);
			return __ret;
		}

		/// <summary>
		/// Delegate for validUrl. The shape returns a primitive boolean, not an object reference.
		/// </summary>
		static Delegate GetValidUrl_Ljava_lang_String_Handler ()
		{
			if (cb_validUrl_Ljava_lang_String_ == null)
				cb_validUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_ValidUrl_Ljava_lang_String_);
			return cb_validUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// The boolean result goes straight back to Java, with no handle wrapping.
		/// </summary>
		static bool n_ValidUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_urlString)
		{
			global::Com.Tealium.Core.Network.INetworkClient __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string urlString = JNIEnv.GetString (native_urlString, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.ValidUrl (urlString);
			return __ret;
		}

		/// <summary>
		/// Calls Java's validUrl with a temporary string and returns its boolean. The string
		/// reference is freed after the call.
		/// </summary>
		public unsafe bool ValidUrl (string urlString)
		{
			if (id_validUrl_Ljava_lang_String_ == IntPtr.Zero)
				id_validUrl_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "validUrl", "(Ljava/lang/String;)Z");
			IntPtr native_urlString = JNIEnv.NewString (urlString);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_urlString);
			var __rm = JNIEnv.CallBooleanMethod  (((global::Java.Lang.Object) this).Handle, id_validUrl_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_urlString);
			return __rm;
		}

	}

	/// <summary>
	/// Wraps a Java object implementing the listener interface and uses the same validation,
	/// class-reference and lazy method-ID scheme as the client invoker.
	/// </summary>
	[global::Android.Runtime.Register ("com/tealium/core/network/NetworkClientListener", DoNotGenerateAcw=true)]
	internal class INetworkClientListenerInvoker : global::Java.Lang.Object, INetworkClientListener {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.network']/interface[@name='NetworkClientListener']"
		#pragma warning disable 0169
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		#pragma warning restore 0169

		/// <summary>
		/// Global class reference for this listener instance. Dispose releases it and resets it to
		/// zero.
		/// </summary>
		IntPtr class_ref;
		
		#pragma warning disable 0169, 0649
				static Delegate cb_onNetworkError_Ljava_lang_String_;
		#pragma warning restore 0169, 0649
		IntPtr id_onNetworkError_Ljava_lang_String_;
		#pragma warning disable 0169, 0649
				static Delegate cb_onNetworkResponse_ILjava_lang_String_;
		#pragma warning restore 0169, 0649
		IntPtr id_onNetworkResponse_ILjava_lang_String_;

		/// <summary>
		/// Peer metadata keyed to the listener interface name; Validate checks handles against it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/network/NetworkClientListener", typeof (INetworkClientListenerInvoker));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static INetworkClientListener GetObject  (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<INetworkClientListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						                          JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.network.NetworkClientListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validates the handle first, then pins the object's runtime class as a global reference
		/// for method lookups.
		/// </summary>
		public INetworkClientListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Delegate for onNetworkError, with one reference argument and no return value.
		/// </summary>
		static Delegate GetOnNetworkError_Ljava_lang_String_Handler ()
		{
			if (cb_onNetworkError_Ljava_lang_String_ == null)
				cb_onNetworkError_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnNetworkError_Ljava_lang_String_);
			return cb_onNetworkError_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards a Java error callback to the managed listener; a null Java string becomes a
		/// null message.
		/// </summary>
		static void n_OnNetworkError_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			global::Com.Tealium.Core.Network.INetworkClientListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string message = JNIEnv.GetString (native_message, JniHandleOwnership.DoNotTransfer);
			__this.OnNetworkError (message);
		}

		/// <summary>
		/// Sends the message to the Java listener and frees the temporary string after the call.
		/// </summary>
		public unsafe void OnNetworkError (string message)
		{
			if (id_onNetworkError_Ljava_lang_String_ == IntPtr.Zero)
				id_onNetworkError_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onNetworkError", "(Ljava/lang/String;)V");
			IntPtr native_message = JNIEnv.NewString (message);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_message);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNetworkError_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_message);
		}

		static Delegate GetOnNetworkResponse_ILjava_lang_String_Handler ()
		{
			if (cb_onNetworkResponse_ILjava_lang_String_ == null)
				cb_onNetworkResponse_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIL_V) n_OnNetworkResponse_ILjava_lang_String_);
			return cb_onNetworkResponse_ILjava_lang_String_;
		}

		/// <summary>
		/// The status arrives as a primitive int alongside the response string reference.
		/// </summary>
		static void n_OnNetworkResponse_ILjava_lang_String_ (IntPtr jnienv, IntPtr native__this, int status, IntPtr native_response)
		{
			global::Com.Tealium.Core.Network.INetworkClientListener __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClientListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string response = JNIEnv.GetString (native_response, JniHandleOwnership.DoNotTransfer);
			__this.OnNetworkResponse (status, response);
		}

		/// <summary>
		/// Passes the status as a Java int and the response as a temporary Java string. The string
		/// is deleted once the void call returns.
		/// </summary>
		public unsafe void OnNetworkResponse (int status, string response)
		{
			if (id_onNetworkResponse_ILjava_lang_String_ == IntPtr.Zero)
				id_onNetworkResponse_ILjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onNetworkResponse", "(ILjava/lang/String;)V");
			IntPtr native_response = JNIEnv.NewString (response);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (status);
			__args [1] = new JValue (native_response);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onNetworkResponse_ILjava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_response);
		}

	}
}
