/*
 * Lets Java objects that implement the Encoder, Loader or Logging interfaces be used through the
 * matching C# interfaces, each through its own invoker class. Each constructor first checks that
 * the handle's object implements the Java interface. It then keeps a global reference to the
 * object's concrete class, which each outgoing call uses to look up its method ID once and cache
 * it per instance. Outgoing calls turn C# arguments into JNI values, call the Java method and
 * convert the returned local reference into a managed string or object. The static n_ methods
 * carry calls the other way, from Java into the managed implementation, through delegates that are
 * built once and cached.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using Java.Interop;


namespace Com.Tealium.Core {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core']/interface[@name='Encoder']"
	[Register ("com/tealium/core/Encoder", DoNotGenerateAcw=true)]
	internal class IEncoderInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.IEncoder {
		/// <summary>
		/// Peer metadata keyed by the JNI name of the Encoder interface; the same name must appear
		/// in the Register attribute so that lookups from both sides agree.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/tealium/core/Encoder", typeof (IEncoderInvoker));

		/// <summary>
		/// Handle of the interface class itself, used only by Validate; it is a different class
		/// from class_ref, which belongs to the wrapped object's concrete class.
		/// </summary>
		static nint java_class_ref => _members.JniPeerType.PeerReference.Handle;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override nint ThresholdClass => class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType => _members.ManagedPeerType;

		/// <summary>
		/// Global reference to the wrapped object's class, created in the constructor and released
		/// in Dispose; every method-ID lookup in this invoker resolves against it.
		/// </summary>
		nint class_ref;

		/// <summary>
		/// Returns the managed wrapper for a raw handle; transfer decides whether the caller's JNI
		/// reference is taken over or left with the caller.
		/// </summary>
		public static global::Com.Tealium.Core.IEncoder? GetObject (nint handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.IEncoder> (handle, transfer);
		}

		static nint Validate (nint handle)
		{
			// Runs as the base-constructor argument, so a handle whose object does not implement
			// the interface throws before any wrapper state exists; the message names the object's
			// actual Java class.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) {
				throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.tealium.core.Encoder'.");
			}
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Skips the delete when no reference is held, and zeroing the field afterwards means a
			// second Dispose call frees nothing twice.
			if (class_ref != nint.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = nint.Zero;
			base.Dispose (disposing);
		}

		public IEncoderInvoker (nint handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass yields a local reference that is valid only in the current JNI frame,
			// so it is promoted to a global reference that outlives this call, and the local one
			// is then freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate for Java calls to encode with a config argument; it stays null until the
		/// handler getter is first asked for it.
		/// </summary>
		static Delegate? cb_encode_Lcom_tealium_core_TealiumConfig_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate on first use from the static n_ method and returns the same instance
		/// afterwards.
		/// </summary>
		static Delegate GetEncode_Lcom_tealium_core_TealiumConfig_Handler ()
		{
			if (cb_encode_Lcom_tealium_core_TealiumConfig_ == null)
				cb_encode_Lcom_tealium_core_TealiumConfig_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Encode_Lcom_tealium_core_TealiumConfig_);
			return cb_encode_Lcom_tealium_core_TealiumConfig_;
		}

		/// <summary>
		/// Runs when Java calls encode(config) on this object: both incoming handles are borrowed,
		/// so nothing is released here, and the managed string result becomes a new Java string
		/// returned to the caller; a null config arrives as null.
		/// </summary>
		static IntPtr n_Encode_Lcom_tealium_core_TealiumConfig_ (IntPtr jnienv, IntPtr native__this, IntPtr native_config)
		{
			global::Com.Tealium.Core.IEncoder __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.IEncoder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Tealium.Core.TealiumConfig? config = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.TealiumConfig> (native_config, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Encode (config));
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for encode(config); zero until the first Encode call resolves it against this
		/// instance's class_ref.
		/// </summary>
		IntPtr id_encode_Lcom_tealium_core_TealiumConfig_;
		public unsafe string? Encode (global::Com.Tealium.Core.TealiumConfig? config)
		{
			if (id_encode_Lcom_tealium_core_TealiumConfig_ == IntPtr.Zero)
				id_encode_Lcom_tealium_core_TealiumConfig_ = JNIEnv.GetMethodID (class_ref, "encode", "(Lcom/tealium/core/TealiumConfig;)Ljava/lang/String;");
			JValue* __args = stackalloc JValue [1];
			// One stack-allocated JValue slot carries the config's handle, with no heap allocation
			// per call.
			__args [0] = new JValue (config);
			var __rm = JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_encode_Lcom_tealium_core_TealiumConfig_, __args);
			// TransferLocalRef converts the returned local string reference and releases it, and a
			// null Java result becomes null.
			return JNIEnv.GetString (__rm, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Separate delegate cache for the encode overload that takes a dispatch, because its
		/// callback targets a different static method.
		/// </summary>
		static Delegate? cb_encode_Lcom_tealium_dispatcher_Dispatch_;
#pragma warning disable 0169
		static Delegate GetEncode_Lcom_tealium_dispatcher_Dispatch_Handler ()
		{
			if (cb_encode_Lcom_tealium_dispatcher_Dispatch_ == null)
				cb_encode_Lcom_tealium_dispatcher_Dispatch_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Encode_Lcom_tealium_dispatcher_Dispatch_);
			return cb_encode_Lcom_tealium_dispatcher_Dispatch_;
		}

		static IntPtr n_Encode_Lcom_tealium_dispatcher_Dispatch_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatch)
		{
			global::Com.Tealium.Core.IEncoder __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.IEncoder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The null-forgiving operator only silences the nullability check; a zero dispatch
			// handle from Java still arrives here as null.
			global::Com.Tealium.Dispatcher.IDispatch dispatch = global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatch> (native_dispatch, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Encode (dispatch));
		}
#pragma warning restore 0169

		IntPtr id_encode_Lcom_tealium_dispatcher_Dispatch_;
		public unsafe string? Encode (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			if (id_encode_Lcom_tealium_dispatcher_Dispatch_ == IntPtr.Zero)
				id_encode_Lcom_tealium_dispatcher_Dispatch_ = JNIEnv.GetMethodID (class_ref, "encode", "(Lcom/tealium/dispatcher/Dispatch;)Ljava/lang/String;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (dispatch);
			var __rm = JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_encode_Lcom_tealium_dispatcher_Dispatch_, __args);
			// As with the config overload, the local reference to the result is released once it
			// has been turned into a managed string.
			return JNIEnv.GetString (__rm, JniHandleOwnership.TransferLocalRef);
		}

	}
}

namespace Com.Tealium.Core {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core']/interface[@name='Loader']"
	[Register ("com/tealium/core/Loader", DoNotGenerateAcw=true)]
	internal class ILoaderInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.ILoader {
		/// <summary>
		/// Peer metadata is keyed by com/tealium/core/Loader, matching the Register attribute
		/// above.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/tealium/core/Loader", typeof (ILoaderInvoker));

		/// <summary>
		/// Interface class handle used by Validate to check incoming handles against Loader.
		/// </summary>
		static nint java_class_ref => _members.JniPeerType.PeerReference.Handle;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override nint ThresholdClass => class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType => _members.ManagedPeerType;

		/// <summary>
		/// Global reference to the wrapped object's class; the three load methods each resolve
		/// their method ID against it.
		/// </summary>
		nint class_ref;

		public static global::Com.Tealium.Core.ILoader? GetObject (nint handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILoader> (handle, transfer);
		}

		static nint Validate (nint handle)
		{
			// Rejects handles whose object does not implement Loader before the base constructor
			// keeps them.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) {
				throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.tealium.core.Loader'.");
			}
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Guards against deleting a reference that is zero, and clearing the field makes
			// repeated Dispose calls do nothing.
			if (class_ref != nint.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = nint.Zero;
			base.Dispose (disposing);
		}

		public ILoaderInvoker (nint handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// Promotes the class's local reference to a global one so that later method-ID lookups
			// on other calls can still use it.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_loadFromAsset_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetLoadFromAsset_Ljava_lang_String_Handler ()
		{
			if (cb_loadFromAsset_Ljava_lang_String_ == null)
				cb_loadFromAsset_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_LoadFromAsset_Ljava_lang_String_);
			return cb_loadFromAsset_Ljava_lang_String_;
		}

		static IntPtr n_LoadFromAsset_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fileName)
		{
			global::Com.Tealium.Core.ILoader __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The file name comes in as a borrowed Java string and is copied into a managed
			// string; a null handle gives a null name.
			string? fileName = JNIEnv.GetString (native_fileName, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.LoadFromAsset (fileName));
		}
#pragma warning restore 0169

		IntPtr id_loadFromAsset_Ljava_lang_String_;
		/// <summary>
		/// Unlike the Encode methods, the string argument needs a Java string of its own. For a
		/// call with "a.json", NewString creates one local reference for the name and the call
		/// returns another for the result. GetString releases the result and DeleteLocalRef
		/// releases the name, so neither stays in the JNI frame.
		/// </summary>
		public unsafe string? LoadFromAsset (string? fileName)
		{
			if (id_loadFromAsset_Ljava_lang_String_ == IntPtr.Zero)
				id_loadFromAsset_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "loadFromAsset", "(Ljava/lang/String;)Ljava/lang/String;");
			IntPtr native_fileName = JNIEnv.NewString (fileName);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_fileName);
			var __rm = JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_loadFromAsset_Ljava_lang_String_, __args);
			var __rsval = JNIEnv.GetString (__rm, JniHandleOwnership.TransferLocalRef);
			// Deleted only after the call has returned, since the Java method reads the name
			// through this reference.
			JNIEnv.DeleteLocalRef (native_fileName);
			return __rsval;
		}

		static Delegate? cb_loadFromFile_Ljava_io_File_;
#pragma warning disable 0169
		static Delegate GetLoadFromFile_Ljava_io_File_Handler ()
		{
			if (cb_loadFromFile_Ljava_io_File_ == null)
				cb_loadFromFile_Ljava_io_File_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_LoadFromFile_Ljava_io_File_);
			return cb_loadFromFile_Ljava_io_File_;
		}

		static IntPtr n_LoadFromFile_Ljava_io_File_ (IntPtr jnienv, IntPtr native__this, IntPtr native_file)
		{
			global::Com.Tealium.Core.ILoader __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The file arrives as a borrowed handle and is wrapped as a Java.IO.File peer; a zero
			// handle gives null.
			global::Java.IO.File? file = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_file, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.LoadFromFile (file));
		}
#pragma warning restore 0169

		IntPtr id_loadFromFile_Ljava_io_File_;
		/// <summary>
		/// A Java.IO.File is already a Java object, so its handle goes straight into the argument
		/// slot and no local reference has to be freed afterwards.
		/// </summary>
		public unsafe string? LoadFromFile (global::Java.IO.File? file)
		{
			if (id_loadFromFile_Ljava_io_File_ == IntPtr.Zero)
				id_loadFromFile_Ljava_io_File_ = JNIEnv.GetMethodID (class_ref, "loadFromFile", "(Ljava/io/File;)Ljava/lang/String;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (file);
			var __rm = JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_loadFromFile_Ljava_io_File_, __args);
			return JNIEnv.GetString (__rm, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate? cb_loadFromUrl_Ljava_net_URL_;
#pragma warning disable 0169
		static Delegate GetLoadFromUrl_Ljava_net_URL_Handler ()
		{
			if (cb_loadFromUrl_Ljava_net_URL_ == null)
				cb_loadFromUrl_Ljava_net_URL_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_LoadFromUrl_Ljava_net_URL_);
			return cb_loadFromUrl_Ljava_net_URL_;
		}

		static IntPtr n_LoadFromUrl_Ljava_net_URL_ (IntPtr jnienv, IntPtr native__this, IntPtr native_url)
		{
			global::Com.Tealium.Core.ILoader __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Net.URL? url = global::Java.Lang.Object.GetObject<global::Java.Net.URL> (native_url, JniHandleOwnership.DoNotTransfer);
			// loadFromUrl returns an Object rather than a String, so the managed result goes back
			// through ToLocalJniHandle as a local reference to its Java peer instead of through
			// NewString.
			return JNIEnv.ToLocalJniHandle (__this.LoadFromUrl (url));
		}
#pragma warning restore 0169

		IntPtr id_loadFromUrl_Ljava_net_URL_;
		/// <summary>
		/// Returns the result typed only as Java.Lang.Object, so callers must cast it to the
		/// concrete type they expect.
		/// </summary>
		public unsafe global::Java.Lang.Object? LoadFromUrl (global::Java.Net.URL? url)
		{
			if (id_loadFromUrl_Ljava_net_URL_ == IntPtr.Zero)
				id_loadFromUrl_Ljava_net_URL_ = JNIEnv.GetMethodID (class_ref, "loadFromUrl", "(Ljava/net/URL;)Ljava/lang/Object;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (url);
			var __rm = JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_loadFromUrl_Ljava_net_URL_, __args);
			// GetObject takes over the returned local reference, and a null Java result yields
			// null.
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm, JniHandleOwnership.TransferLocalRef);
		}

	}
}

namespace Com.Tealium.Core {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core']/interface[@name='Logging']"
	[Register ("com/tealium/core/Logging", DoNotGenerateAcw=true)]
	internal class ILoggingInvoker : global::Java.Lang.Object, global::Com.Tealium.Core.ILogging {
		/// <summary>
		/// Peer metadata is keyed by com/tealium/core/Logging. This must stay in step with the
		/// Register attribute above.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/tealium/core/Logging", typeof (ILoggingInvoker));

		/// <summary>
		/// Interface class handle checked by Validate; it differs from class_ref, which holds the
		/// implementing object's class.
		/// </summary>
		static nint java_class_ref => _members.JniPeerType.PeerReference.Handle;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers => _members;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override nint ThresholdClass => class_ref;

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType => _members.ManagedPeerType;

		/// <summary>
		/// Global reference to the wrapped object's class, shared by the dev, prod and qa method-ID
		/// lookups and freed in Dispose.
		/// </summary>
		nint class_ref;

		public static global::Com.Tealium.Core.ILogging? GetObject (nint handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILogging> (handle, transfer);
		}

		static nint Validate (nint handle)
		{
			// Throws InvalidCastException for any handle whose object does not implement Logging,
			// naming the object's real class.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref)) {
				throw new InvalidCastException ($"Unable to convert instance of type '{JNIEnv.GetClassNameFromInstance (handle)}' to type 'com.tealium.core.Logging'.");
			}
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// Releases the class reference at most once; base.Dispose then handles the object
			// handle itself.
			if (class_ref != nint.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = nint.Zero;
			base.Dispose (disposing);
		}

		public ILoggingInvoker (nint handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local class reference is freed right after promotion so that it does not hold a
			// slot in the current JNI frame.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_dev_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetDev_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_dev_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_dev_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Dev_Ljava_lang_String_Ljava_lang_String_);
			return cb_dev_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts both borrowed string handles to managed strings, so null arrives as null, then
		/// forwards to the managed Dev; nothing is returned to Java.
		/// </summary>
		static void n_Dev_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tag, IntPtr native_msg)
		{
			global::Com.Tealium.Core.ILogging __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILogging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? tag = JNIEnv.GetString (native_tag, JniHandleOwnership.DoNotTransfer);
			string? msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
			__this.Dev (tag, msg);
		}
#pragma warning restore 0169

		IntPtr id_dev_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Each call creates two local Java strings, one for the tag and one for the message,
		/// passes them in order, and deletes both once the void call returns.
		/// </summary>
		public unsafe void Dev (string? tag, string? msg)
		{
			if (id_dev_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_dev_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "dev", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_tag = JNIEnv.NewString (tag);
			IntPtr native_msg = JNIEnv.NewString (msg);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_tag);
			__args [1] = new JValue (native_msg);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_dev_Ljava_lang_String_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_tag);
			JNIEnv.DeleteLocalRef (native_msg);
		}

		static Delegate? cb_prod_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetProd_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_prod_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_prod_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Prod_Ljava_lang_String_Ljava_lang_String_);
			return cb_prod_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_Prod_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tag, IntPtr native_msg)
		{
			global::Com.Tealium.Core.ILogging __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILogging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? tag = JNIEnv.GetString (native_tag, JniHandleOwnership.DoNotTransfer);
			string? msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
			__this.Prod (tag, msg);
		}
#pragma warning restore 0169

		IntPtr id_prod_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Shares the pattern of Dev and differs only in the Java method name looked up, so each of
		/// the three levels caches its own method ID.
		/// </summary>
		public unsafe void Prod (string? tag, string? msg)
		{
			if (id_prod_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_prod_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "prod", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_tag = JNIEnv.NewString (tag);
			IntPtr native_msg = JNIEnv.NewString (msg);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_tag);
			__args [1] = new JValue (native_msg);
			// The two local string references stay alive until this call has finished reading them
			// and are deleted after it.
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_prod_Ljava_lang_String_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_tag);
			JNIEnv.DeleteLocalRef (native_msg);
		}

		static Delegate? cb_qa_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetQa_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_qa_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_qa_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_Qa_Ljava_lang_String_Ljava_lang_String_);
			return cb_qa_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_Qa_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tag, IntPtr native_msg)
		{
			global::Com.Tealium.Core.ILogging __this = global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.ILogging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? tag = JNIEnv.GetString (native_tag, JniHandleOwnership.DoNotTransfer);
			string? msg = JNIEnv.GetString (native_msg, JniHandleOwnership.DoNotTransfer);
			__this.Qa (tag, msg);
		}
#pragma warning restore 0169

		IntPtr id_qa_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Resolves the qa method ID once per instance and then, like Dev and Prod, builds, passes
		/// and frees two local strings on every call.
		/// </summary>
		public unsafe void Qa (string? tag, string? msg)
		{
			if (id_qa_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_qa_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "qa", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_tag = JNIEnv.NewString (tag);
			IntPtr native_msg = JNIEnv.NewString (msg);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_tag);
			__args [1] = new JValue (native_msg);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_qa_Ljava_lang_String_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_tag);
			JNIEnv.DeleteLocalRef (native_msg);
		}

	}
}
