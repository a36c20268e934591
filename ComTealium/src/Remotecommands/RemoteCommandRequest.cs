/*
 * Wraps a Java request object that carries a command ID, a JSON payload and a response, and
 * exposes a static check of a URL string. A request can be built from a response handler and a
 * request string, or from an ID and an already-mapped JSON payload. Both constructors create the
 * Java object through the same StartCreateInstance, SetHandle and FinishCreateInstance sequence
 * and free their temporary string reference afterwards. The properties have getters only, and each
 * read calls the Java getter again, so nothing is cached on the managed side.
 */
#nullable enable

using Android.Runtime;
using System;
using System.Text;
using Java.Interop;
using Java.Lang;
using Org.Json;

namespace Com.Tealium.Remotecommands {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']"
	[global::Android.Runtime.Register ("com/tealium/remotecommands/RemoteCommandRequest", DoNotGenerateAcw=true)]
	public sealed class RemoteCommandRequest : global::Java.Lang.Object {
		/// <summary>The REMOTE_COMMAND_REQUEST_PREFIX field</summary>
		[Register ("REMOTE_COMMAND_REQUEST_PREFIX")]
		public const string RemoteCommandRequestPrefix = (string) "tealium://";

		/// <summary>
		/// Returns the Java class handle held by _members. No reference is created or freed here.
		/// </summary>
		internal new static nint class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "JNI types are preserved by JniTypeManager")]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "JNI types are preserved by JniTypeManager")]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "JNI types are preserved by JniTypeManager")]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java request handle, which is how instances returned by the Java side,
		/// for example to a dispatcher's OnRemoteCommandSend, get a managed peer.
		/// </summary>
		internal RemoteCommandRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Static method table for the Java request class. The constructors, getters and IsRequest
		/// all look up their methods through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/remotecommands/RemoteCommandRequest", typeof (RemoteCommandRequest));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']/constructor[@name='RemoteCommandRequest' and count(parameter)=2 and parameter[1][@type='com.tealium.remotecommands.RemoteCommand.ResponseHandler'] and parameter[2][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Constructor requires dynamic invoke.")]
		[global::Android.Runtime.Register (".ctor", "(Lcom/tealium/remotecommands/RemoteCommand$ResponseHandler;Ljava/lang/String;)V", "")]
		public unsafe RemoteCommandRequest (global::Com.Tealium.Remotecommands.RemoteCommand.IResponseHandler? responseHandler, string? request) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means a Java peer is already attached, so no second Java object is
			// created.
			if (Handle != IntPtr.Zero)
				return;
			// The request string is converted before the try so the finally block can always
			// delete its local reference.
			IntPtr native_request = global::Android.Runtime.JNIEnv.NewString (request);
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (responseHandler == null ? IntPtr.Zero : ((global::Java.Lang.Object) responseHandler).Handle);
				__args [1] = new JniArgumentValue (native_request);
				// The Java object is created first, its local reference is bound to this wrapper
				// by SetHandle, and FinishCreateInstance then completes construction. SetHandle
				// must come before FinishCreateInstance so the handle is already bound to this
				// wrapper.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/tealium/remotecommands/RemoteCommand$ResponseHandler;Ljava/lang/String;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/tealium/remotecommands/RemoteCommand$ResponseHandler;Ljava/lang/String;)V", this, __args);
			} finally {
				// Frees the temporary Java string and keeps the handler wrapper alive until
				// construction is done, since only its raw handle was passed.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_request);
				global::System.GC.KeepAlive (responseHandler);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']/constructor[@name='RemoteCommandRequest' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='org.json.JSONObject']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Constructor requires dynamic invoke.")]
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Lorg/json/JSONObject;)V", "")]
		public unsafe RemoteCommandRequest (string? id, global::Org.Json.JSONObject? mappedPayload) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early exit as the other constructor when a Java peer is already attached.
			if (Handle != IntPtr.Zero)
				return;
			IntPtr native_id = global::Android.Runtime.JNIEnv.NewString (id);
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_id);
				// A null payload is passed to the Java constructor as a Java null reference.
				__args [1] = new JniArgumentValue (mappedPayload == null ? IntPtr.Zero : ((global::Java.Lang.Object) mappedPayload).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Lorg/json/JSONObject;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Lorg/json/JSONObject;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_id);
				// Deletes the ID string's local reference and keeps the JSON wrapper reachable
				// until the Java constructor has returned.
				global::System.GC.KeepAlive (mappedPayload);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']/method[@name='getCommandId' and count(parameter)=0]"
		public unsafe string? CommandId {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("getCommandId", "()Ljava/lang/String;", "")]
			get {
				// Each read calls the Java getter. The returned string is copied to managed memory
				// and its local reference released.
				const string __id = "getCommandId.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']/method[@name='getPayload' and count(parameter)=0]"
		public unsafe global::Org.Json.JSONObject? Payload {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("getPayload", "()Lorg/json/JSONObject;", "")]
			get {
				// Wraps the returned JSONObject reference as a managed peer, taking over the local
				// reference. Changes made through that peer act on the Java object the getter
				// returned.
				const string __id = "getPayload.()Lorg/json/JSONObject;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']/method[@name='getResponse' and count(parameter)=0]"
		public unsafe global::Com.Tealium.Remotecommands.RemoteCommand.Response? Response {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("getResponse", "()Lcom/tealium/remotecommands/RemoteCommand$Response;", "")]
			get {
				// Returns the Java RemoteCommand$Response object as its managed wrapper, taking
				// over the local reference.
				const string __id = "getResponse.()Lcom/tealium/remotecommands/RemoteCommand$Response;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Remotecommands.RemoteCommand.Response> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommands']/class[@name='RemoteCommandRequest']/method[@name='isRequest' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("isRequest", "(Ljava/lang/String;)Z", "")]
		public static unsafe bool IsRequest (string? url)
		{
			// This is a static call, so no instance handle is involved. The URL is passed as a
			// Java string, the boolean test is made entirely by the Java method, and the temporary
			// string is deleted in the finally block.
			const string __id = "isRequest.(Ljava/lang/String;)Z";
			IntPtr native_url = global::Android.Runtime.JNIEnv.NewString (url);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_url);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_url);
			}
		}

	}
}
