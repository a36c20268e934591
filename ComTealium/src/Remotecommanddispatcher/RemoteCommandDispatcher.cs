/*
 * Exposes a Java remote-command dispatcher class, its companion factory and its listener interface
 * to .NET through JNI. The wrapper members turn their arguments into JNI values, call the Java
 * method by name and signature through a static JniPeerMembers table per type, and wrap any
 * returned Java reference in a managed peer. The listener invoker works in both directions. Java
 * reaches managed listeners through the static n_ callbacks, and managed code calls a Java
 * listener through method IDs cached on first use. From managed code a dispatcher is obtained by
 * wrapping an existing handle, for example the one Companion.Create returns, because its only
 * constructor is internal.
 */
#nullable enable

using Android.Runtime;
using System;
using System.Collections.Generic;
using System.Text;
using Java.Interop;
using Java.Lang;
using Java.Util;
using Kotlin.Coroutines;
using Kotlin.Jvm.Internal;

namespace Com.Tealium.Remotecommanddispatcher {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/interface[@name='RemoteCommandDispatcherListener']"
	[Register ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcherListener", "", "Com.Tealium.Remotecommanddispatcher.IRemoteCommandDispatcherListenerInvoker")]
	internal interface IRemoteCommandDispatcherListener : global::Com.Tealium.Dispatcher.IDispatcherListener {
	}

	/// <summary>
	/// Wraps a Java object that already implements the listener interface so managed code can call
	/// it like any IRemoteCommandDispatcherListener. DoNotGenerateAcw means no Java-callable
	/// wrapper class is produced for this type, because the Java side already exists.
	/// </summary>
	[global::Android.Runtime.Register ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcherListener", DoNotGenerateAcw=true)]
	internal class IRemoteCommandDispatcherListenerInvoker : global::Java.Lang.Object, IRemoteCommandDispatcherListener {
		/// <summary>
		/// This is the interface's own class and is read from _members. Validate uses it for its
		/// instance check. class_ref below is the concrete runtime class of the wrapped object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "JNI types are preserved by JniTypeManager")]
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "JNI types are preserved by JniTypeManager")]
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Returns the object's concrete class rather than the interface class, so the lookups
			// in SuccessfulTrack and UnsuccessfulTrack resolve against the real implementation.
			get { return class_ref; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "JNI types are preserved by JniTypeManager")]
		[global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// This is a JNI global reference owned by this invoker. It is created in the constructor,
		/// deleted in Dispose, and reset to zero afterwards.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer for the handle, reusing an existing one when there is one.
		/// transfer tells whether the caller's reference is taken over or left alone.
		/// </summary>
		public static new IRemoteCommandDispatcherListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IRemoteCommandDispatcherListener> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor initializer, before the base constructor takes the handle.
		/// An object that is not an instance of the Java interface is therefore rejected with an
		/// InvalidCastException naming its actual Java class, before this wrapper owns anything.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.tealium.remotecommanddispatcher.RemoteCommandDispatcherListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The zero check makes a repeated Dispose harmless. Clearing the field before
			// base.Dispose keeps the deleted global reference from being used again by the
			// method-ID lookups.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IRemoteCommandDispatcherListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is only valid in the current JNI
			// frame. Promoting it to a global reference keeps it usable on later calls and other
			// threads. The local copy is deleted at once so it does not occupy the local reference
			// table.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The delegate is built at most once per process when the null check finds none, then
		/// cached in a static shared by every invoker. It is the entry Java uses to reach
		/// n_SuccessfulTrack.
		/// </summary>
		static Delegate? cb_successfulTrack;
		static Delegate GetSuccessfulTrackHandler ()
		{
			if (cb_successfulTrack == null)
				cb_successfulTrack = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_SuccessfulTrack);
			return cb_successfulTrack;
		}

		/// <summary>
		/// Entry point called from Java. It looks up the managed object for native__this with
		/// DoNotTransfer, because JNI owns the argument references, and forwards to its
		/// SuccessfulTrack.
		/// </summary>
		static void n_SuccessfulTrack (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<IRemoteCommandDispatcherListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SuccessfulTrack ();
		}

		/// <summary>
		/// Method ID cache for this instance, where zero means not yet resolved. It is filled on
		/// the first SuccessfulTrack call from class_ref; "()V" means no parameters and a void
		/// return.
		/// </summary>
		IntPtr id_successfulTrack;
		public unsafe void SuccessfulTrack ()
		{
			if (id_successfulTrack == IntPtr.Zero)
				id_successfulTrack = JNIEnv.GetMethodID (class_ref, "successfulTrack", "()V");
			JNIEnv.CallVoidMethod (Handle, id_successfulTrack);
		}

		static Delegate? cb_unsuccessfulTrack_Ljava_lang_String_;
		static Delegate GetUnsuccessfulTrack_Ljava_lang_String_Handler ()
		{
			if (cb_unsuccessfulTrack_Ljava_lang_String_ == null)
				cb_unsuccessfulTrack_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_UnsuccessfulTrack_Ljava_lang_String_);
			return cb_unsuccessfulTrack_Ljava_lang_String_;
		}

		/// <summary>
		/// Same bridge as n_SuccessfulTrack with one string argument. The Java string is copied
		/// into a managed string without releasing the JNI-owned reference, then passed on.
		/// </summary>
		static void n_UnsuccessfulTrack_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_message)
		{
			var __this = global::Java.Lang.Object.GetObject<IRemoteCommandDispatcherListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var message = JNIEnv.GetString (native_message, JniHandleOwnership.DoNotTransfer)!;
			__this.UnsuccessfulTrack (message);
		}

		IntPtr id_unsuccessfulTrack_Ljava_lang_String_;
		/// <summary>
		/// Resolves the method ID once against the signature taking a java.lang.String. Each call
		/// then creates a Java string local reference, passes it in a one-element stack-allocated
		/// JValue array, and deletes the reference after the call because it is needed only for the
		/// duration of the call.
		/// </summary>
		public unsafe void UnsuccessfulTrack (string? message)
		{
			if (id_unsuccessfulTrack_Ljava_lang_String_ == IntPtr.Zero)
				id_unsuccessfulTrack_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "unsuccessfulTrack", "(Ljava/lang/String;)V");
			IntPtr native_message = JNIEnv.NewString (message);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_message);
			JNIEnv.CallVoidMethod  (Handle, id_unsuccessfulTrack_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_message);
		}

		/// <summary>
		/// Binds the Java interface name to this invoker type. Both java_class_ref and
		/// JniPeerMembers read from this single static table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcherListener", typeof (IRemoteCommandDispatcherListenerInvoker));
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']"
	[global::Android.Runtime.Register ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcher", DoNotGenerateAcw=true)]
	public sealed class RemoteCommandDispatcher : global::Java.Lang.Object, global::Com.Tealium.Core.ICollector, global::Com.Tealium.Core.IModule, global::Com.Tealium.Core.Messaging.IRemoteCommandListener, global::Com.Tealium.Dispatcher.IDispatcher {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/class[@name='RemoteCommandDispatcher.Companion']"
		[global::Android.Runtime.Register ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcher$Companion", DoNotGenerateAcw=true)]
		public sealed class Companion : global::Java.Lang.Object, global::Com.Tealium.Core.IDispatcherFactory {

			/// <summary>
			/// Companion wraps the Java companion object that carries the dispatcher factory.
			/// class_ref only reads the handle owned by _members, so nothing is created or freed
			/// here.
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
			/// Used when wrapping a Java companion that already exists, such as the one
			/// CompanionInstance reads from the static field.
			/// </summary>
			internal Companion (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// The $ in the JNI name marks the companion as a nested class of the dispatcher.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcher$Companion", typeof (Companion));

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/class[@name='RemoteCommandDispatcher.Companion']/constructor[@name='RemoteCommandDispatcher.Companion' and count(parameter)=1 and parameter[1][@type='kotlin.jvm.internal.DefaultConstructorMarker']]"
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Constructor requires dynamic invoke.")]
			[global::Android.Runtime.Register (".ctor", "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
			public unsafe Companion (global::Kotlin.Jvm.Internal.DefaultConstructorMarker? _constructor_marker) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero handle at this point means a Java peer is already attached, so
				// construction stops instead of creating a second Java object.
				if (Handle != IntPtr.Zero)
					return;

				try {
					var __args = stackalloc JniArgumentValue [1];
					// The marker only selects Kotlin's synthetic constructor overload and carries
					// no data. A null marker is passed as a Java null reference.
					__args [0] = new JniArgumentValue (_constructor_marker == null ? IntPtr.Zero : ((global::Java.Lang.Object) _constructor_marker).Handle);
					// Creation is split in two. StartCreateInstance yields the Java object,
					// SetHandle takes ownership of its local reference, and FinishCreateInstance
					// completes construction with the handle already bound to this wrapper.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", ((object) this).GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", this, __args);
				} finally {
					// Only the raw handle sits in __args, so the marker wrapper is kept reachable
					// until the JNI call has finished with it.
					global::System.GC.KeepAlive (_constructor_marker);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/class[@name='RemoteCommandDispatcher.Companion']/method[@name='create' and count(parameter)=2 and parameter[1][@type='com.tealium.core.TealiumContext'] and parameter[2][@type='com.tealium.core.messaging.AfterDispatchSendCallbacks']]"
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("create", "(Lcom/tealium/core/TealiumContext;Lcom/tealium/core/messaging/AfterDispatchSendCallbacks;)Lcom/tealium/dispatcher/Dispatcher;", "")]
			public unsafe global::Com.Tealium.Dispatcher.IDispatcher Create (global::Com.Tealium.Core.TealiumContext? context, global::Com.Tealium.Core.Messaging.IAfterDispatchSendCallbacks? callbacks)
			{
				// The key is the Java method name, a dot, then its JNI signature. _members uses it
				// to look up and cache the method ID.
				const string __id = "create.(Lcom/tealium/core/TealiumContext;Lcom/tealium/core/messaging/AfterDispatchSendCallbacks;)Lcom/tealium/dispatcher/Dispatcher;";
				try {
					var __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
					__args [1] = new JniArgumentValue (callbacks == null ? IntPtr.Zero : ((global::Java.Lang.Object) callbacks).Handle);
					// Invokes create virtually on the Java companion with the context and
					// callbacks handles, where null arguments become Java nulls. The returned
					// local reference is handed to GetObject with TransferLocalRef, which wraps it
					// as an IDispatcher and takes over that reference.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Tealium.Dispatcher.IDispatcher> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps both argument wrappers alive until the call has returned, since only
					// their raw handles were passed.
					global::System.GC.KeepAlive (context);
					global::System.GC.KeepAlive (callbacks);
				}
			}

		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/field[@name='Companion']"
		[Register ("Companion")]
		public static global::Com.Tealium.Remotecommanddispatcher.RemoteCommandDispatcher.Companion CompanionInstance {
			// Reads the static Java field Companion on every access rather than caching it. The
			// local reference from GetObjectValue is handed to GetObject, which wraps or reuses
			// the peer.
			get {
				const string __id = "Companion.Lcom/tealium/remotecommanddispatcher/RemoteCommandDispatcher$Companion;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Remotecommanddispatcher.RemoteCommandDispatcher.Companion> (__v.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>The MODULE_VERSION field</summary>
		[Register ("MODULE_VERSION")]
		public const string ModuleVersion = (string) "1.2.1";

		/// <summary>
		/// Reads the dispatcher's Java class handle from _members without creating or freeing a
		/// reference.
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
		/// The only dispatcher constructor. It wraps an existing Java handle and is reached, for
		/// example, when Companion.Create's result is wrapped.
		/// </summary>
		internal RemoteCommandDispatcher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Static method table for the Java dispatcher class. Every member below resolves its Java
		/// method through it by the __id key.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/remotecommanddispatcher/RemoteCommandDispatcher", typeof (RemoteCommandDispatcher));

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='getEnabled' and count(parameter)=0]"
		public unsafe bool Enabled {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("getEnabled", "()Z", "")]
			get {
				// Calls the Java getter virtually with no arguments and returns its boolean result
				// directly.
				const string __id = "getEnabled.()Z";
				var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
				return __rm;
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("setEnabled", "(Z)V", "")]
			set {
				// The managed bool is packed into a single JniArgumentValue and passed to the Java
				// setter.
				const string __id = "setEnabled.(Z)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='getName' and count(parameter)=0]"
		public unsafe string? Name {
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
			[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
			[global::Android.Runtime.Register ("getName", "()Ljava/lang/String;", "")]
			get {
				// GetString with TransferLocalRef copies the Java string into a managed string and
				// releases the returned local reference.
				const string __id = "getName.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='add' and count(parameter)=3 and parameter[1][@type='com.tealium.remotecommands.RemoteCommand'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("add", "(Lcom/tealium/remotecommands/RemoteCommand;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public unsafe void Add (global::Com.Tealium.Remotecommands.RemoteCommand? remoteCommand, string? filename, string? remoteUrl)
		{
			// Both Java strings are created before the try so the finally block can always delete
			// them. InvokeNonvirtualVoidMethod calls the add method declared on this Java class
			// instead of dispatching virtually, with the command handle, or a Java null, as the
			// first argument.
			const string __id = "add.(Lcom/tealium/remotecommands/RemoteCommand;Ljava/lang/String;Ljava/lang/String;)V";
			IntPtr native_filename = global::Android.Runtime.JNIEnv.NewString (filename);
			IntPtr native_remoteUrl = global::Android.Runtime.JNIEnv.NewString (remoteUrl);
			try {
				var __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (remoteCommand == null ? IntPtr.Zero : ((global::Java.Lang.Object) remoteCommand).Handle);
				__args [1] = new JniArgumentValue (native_filename);
				__args [2] = new JniArgumentValue (native_remoteUrl);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			} finally {
				// Local references are released here whether add succeeds or throws. KeepAlive
				// keeps the command wrapper valid for the call, because only its raw handle was
				// passed.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_filename);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_remoteUrl);
				global::System.GC.KeepAlive (remoteCommand);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='collect' and count(parameter)=1 and parameter[1][@type='kotlin.coroutines.Continuation']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("collect", "(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
		public unsafe global::Java.Lang.Object? Collect (global::Kotlin.Coroutines.IContinuation? _completion)
		{
			// Java sees collect as a Kotlin suspend function: the Continuation is the extra last
			// parameter and the return type is Object. The result is either the value itself or
			// Kotlin's suspension marker, in which case the real outcome is delivered later
			// through _completion.
			const string __id = "collect.(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (_completion == null ? IntPtr.Zero : ((global::Java.Lang.Object) _completion).Handle);
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (_completion);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='onBatchDispatchSend' and count(parameter)=2 and parameter[1][@type='java.util.List&lt;com.tealium.dispatcher.Dispatch&gt;'] and parameter[2][@type='kotlin.coroutines.Continuation']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("onBatchDispatchSend", "(Ljava/util/List;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
		public unsafe global::Java.Lang.Object? OnBatchDispatchSend (global::System.Collections.Generic.IList<global::Com.Tealium.Dispatcher.IDispatch?>? dispatches, global::Kotlin.Coroutines.IContinuation? _completion)
		{
			const string __id = "onBatchDispatchSend.(Ljava/util/List;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;";
			// ToLocalJniHandle builds a Java list local reference from the managed list of
			// dispatches. It has to be deleted in the finally block once the call is done.
			IntPtr native_dispatches = global::Android.Runtime.JavaList<global::Com.Tealium.Dispatcher.IDispatch>.ToLocalJniHandle (dispatches);
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_dispatches);
				__args [1] = new JniArgumentValue (_completion == null ? IntPtr.Zero : ((global::Java.Lang.Object) _completion).Handle);
				// Uses the same suspend-function convention as Collect, with the Java list handle
				// first and the continuation second.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_dispatches);
				// Keeps the managed list and the continuation reachable until the Java call
				// returns.
				global::System.GC.KeepAlive (dispatches);
				global::System.GC.KeepAlive (_completion);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='onDispatchSend' and count(parameter)=2 and parameter[1][@type='com.tealium.dispatcher.Dispatch'] and parameter[2][@type='kotlin.coroutines.Continuation']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("onDispatchSend", "(Lcom/tealium/dispatcher/Dispatch;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
		public unsafe global::Java.Lang.Object? OnDispatchSend (global::Com.Tealium.Dispatcher.IDispatch? dispatch, global::Kotlin.Coroutines.IContinuation? _completion)
		{
			// Sends a single dispatch instead of a list, using the same suspend convention as
			// OnBatchDispatchSend. No temporary reference is created, so only KeepAlive is needed
			// in the finally block.
			const string __id = "onDispatchSend.(Lcom/tealium/dispatcher/Dispatch;Lkotlin/coroutines/Continuation;)Ljava/lang/Object;";
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (dispatch == null ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
				__args [1] = new JniArgumentValue (_completion == null ? IntPtr.Zero : ((global::Java.Lang.Object) _completion).Handle);
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (dispatch);
				global::System.GC.KeepAlive (_completion);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='onProcessRemoteCommand' and count(parameter)=1 and parameter[1][@type='com.tealium.dispatcher.Dispatch']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("onProcessRemoteCommand", "(Lcom/tealium/dispatcher/Dispatch;)V", "")]
		public unsafe void OnProcessRemoteCommand (global::Com.Tealium.Dispatcher.IDispatch? dispatch)
		{
			// A plain synchronous call with no continuation. The dispatch handle, or a Java null,
			// is passed to onProcessRemoteCommand through virtual dispatch.
			const string __id = "onProcessRemoteCommand.(Lcom/tealium/dispatcher/Dispatch;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (dispatch == null ? IntPtr.Zero : ((global::Java.Lang.Object) dispatch).Handle);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (dispatch);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='onRemoteCommandSend' and count(parameter)=1 and parameter[1][@type='com.tealium.remotecommands.RemoteCommandRequest']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("onRemoteCommandSend", "(Lcom/tealium/remotecommands/RemoteCommandRequest;)V", "")]
		public unsafe void OnRemoteCommandSend (global::Com.Tealium.Remotecommands.RemoteCommandRequest? request)
		{
			// Passes the request's handle, or a Java null, to onRemoteCommandSend through virtual
			// dispatch. KeepAlive keeps the request wrapper valid until the call returns.
			const string __id = "onRemoteCommandSend.(Lcom/tealium/remotecommands/RemoteCommandRequest;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (request == null ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (request);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='remove' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("remove", "(Ljava/lang/String;)V", "")]
		public unsafe void Remove (string? commandId)
		{
			// The command ID becomes a Java string local reference that is deleted in the finally
			// block. The call is nonvirtual, like Add, so it binds to this class's own remove
			// method.
			const string __id = "remove.(Ljava/lang/String;)V";
			IntPtr native_commandId = global::Android.Runtime.JNIEnv.NewString (commandId);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_commandId);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_commandId);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.remotecommanddispatcher']/class[@name='RemoteCommandDispatcher']/method[@name='removeAll' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is not possible to know statically which overload will be used.")]
		[global::System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Methods can only be registered to JNI-valid *overridable* types.")]
		[global::Android.Runtime.Register ("removeAll", "()V", "")]
		public unsafe void RemoveAll ()
		{
			// Passes null as the argument array because removeAll takes no parameters. The call
			// binds nonvirtually like Add and Remove.
			const string __id = "removeAll.()V";
			_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
		}
	}
}
