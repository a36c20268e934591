/*
 * Managed proxy for the Java ResourceRetriever class. Each constructor creates the Java object
 * through JNI and binds its handle to this instance, and every property and method then forwards
 * to the matching Java member. Each forwarding member identifies its target with an id string of
 * the form "name.signature" and calls it through _members.InstanceMethods with nonvirtual
 * dispatch. Reference arguments are passed as raw handles, with null sent as a null reference, and
 * GC.KeepAlive holds the managed objects until the call returns. Fetch and ShouldFetchIfModified
 * take a Kotlin Continuation and return Object, the JVM shape of a Kotlin suspending function.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Tealium.Core.Network {

	[global::Android.Runtime.Register ("com/tealium/core/network/ResourceRetriever", DoNotGenerateAcw=true)]
	public sealed class ResourceRetriever : global::Java.Lang.Object {
		/// <summary>
		/// All member lookups and object creation below resolve against the Java class named here.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/network/ResourceRetriever", typeof (ResourceRetriever));

		/// <summary>
		/// Hides the base class_ref and exposes the Java class handle held by _members.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Uses the Java class from _members, so the threshold is ResourceRetriever itself.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "_members.JniPeerType is annotated as preserving the constructor.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "_members.JniPeerType is annotated as preserving the constructor.")]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object, for example one returned from a Java call, instead of
		/// creating a new one.
		/// </summary>
		internal ResourceRetriever (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/constructor[@name='ResourceRetriever' and count(parameter)=3 and parameter[1][@type='com.tealium.core.TealiumConfig'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.tealium.core.network.NetworkClient']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::Android.Runtime.Register (".ctor", "(Lcom/tealium/core/TealiumConfig;Ljava/lang/String;Lcom/tealium/core/network/NetworkClient;)V", "")]
		public unsafe ResourceRetriever (global::Com.Tealium.Core.TealiumConfig? config, string resourceUrlString, global::Com.Tealium.Core.Network.INetworkClient? networkClient)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already bound, the Java object exists and is not created a second
			// time.
			if (Handle != IntPtr.Zero)
				return;

			// The URL becomes a Java string held as a local reference, which the finally block
			// deletes whether creation succeeds or throws.
			var native_resourceUrlString = global::Android.Runtime.JNIEnv.NewString (resourceUrlString);
			try {
				// The id is the JNI constructor signature: config, URL string and network client,
				// returning void.
				const string __id = "(Lcom/tealium/core/TealiumConfig;Ljava/lang/String;Lcom/tealium/core/network/NetworkClient;)V";
				var __args = stackalloc JniArgumentValue [3];
				// Slot order must match the signature. A null config or network client is sent as
				// a null reference; network client is an interface, so its peer is cast to
				// Java.Lang.Object to read the handle.
				__args [0] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
				__args [1] = new JniArgumentValue (native_resourceUrlString);
				__args [2] = new JniArgumentValue ((networkClient == null) ? IntPtr.Zero : ((global::Java.Lang.Object) networkClient).Handle);
				// StartCreateInstance is given the runtime type of this object. SetHandle binds
				// the returned reference and takes over the local ref before FinishCreateInstance
				// completes construction for this peer.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_resourceUrlString);
				// Only raw handles went into __args, so config and networkClient are kept
				// reachable until the JNI calls above have finished.
				global::System.GC.KeepAlive (config);
				global::System.GC.KeepAlive (networkClient);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/constructor[@name='ResourceRetriever' and count(parameter)=5 and parameter[1][@type='com.tealium.core.TealiumConfig'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.tealium.core.network.NetworkClient'] and parameter[4][@type='int'] and parameter[5][@type='kotlin.jvm.internal.DefaultConstructorMarker']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::Android.Runtime.Register (".ctor", "(Lcom/tealium/core/TealiumConfig;Ljava/lang/String;Lcom/tealium/core/network/NetworkClient;ILkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
		public unsafe ResourceRetriever (global::Com.Tealium.Core.TealiumConfig? p0, string p1, global::Com.Tealium.Core.Network.INetworkClient? p2, int p3, global::Kotlin.Jvm.Internal.DefaultConstructorMarker? p4)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same guard as the three-argument constructor: an already bound handle means no new
			// Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			var native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				// This signature has the Kotlin default-arguments shape. Under Kotlin's
				// convention, p3 is a bitmask whose set bits mark parameters that take their
				// declared defaults, so 4 (bit 2) would replace p2 with its default. p4 is the
				// marker type that keeps the signature distinct.
				const string __id = "(Lcom/tealium/core/TealiumConfig;Ljava/lang/String;Lcom/tealium/core/network/NetworkClient;ILkotlin/jvm/internal/DefaultConstructorMarker;)V";
				var __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// The int bitmask is passed by value; only reference arguments need KeepAlive
				// below.
				__args [3] = new JniArgumentValue (p3);
				__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// Takes ownership of the new object's local reference, as in the other
				// constructor.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// The string local ref is freed and the three reference arguments are kept alive
				// until creation is done, even if it throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				global::System.GC.KeepAlive (p0);
				global::System.GC.KeepAlive (p2);
				global::System.GC.KeepAlive (p4);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='getMaxRetries' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		public unsafe int MaxRetries {
			[global::Android.Runtime.Register ("getMaxRetries", "()I", "")]
			get {
				// Calls the Java getter directly with no arguments; the nonvirtual call reaches
				// ResourceRetriever's own implementation.
				const string __id = "getMaxRetries.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::Android.Runtime.Register ("setMaxRetries", "(I)V", "")]
			set {
				// The int value is passed in a single JNI argument slot.
				const string __id = "setMaxRetries.(I)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='getNetworkClient' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		public unsafe global::Com.Tealium.Core.Network.INetworkClient? NetworkClient {
			[global::Android.Runtime.Register ("getNetworkClient", "()Lcom/tealium/core/network/NetworkClient;", "")]
			get {
				// The returned local reference is handed to GetObject with TransferLocalRef, so
				// the resulting peer owns it and no separate delete is needed.
				const string __id = "getNetworkClient.()Lcom/tealium/core/network/NetworkClient;";
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Network.INetworkClient> (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::Android.Runtime.Register ("setNetworkClient", "(Lcom/tealium/core/network/NetworkClient;)V", "")]
			set {
				// A null value clears the client on the Java side by passing a null reference; the
				// finally block keeps value alive until the call returns.
				const string __id = "setNetworkClient.(Lcom/tealium/core/network/NetworkClient;)V";
				try {
					var __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
				} finally {
					global::System.GC.KeepAlive (value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='getRefreshInterval' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		public unsafe int RefreshInterval {
			[global::Android.Runtime.Register ("getRefreshInterval", "()I", "")]
			get {
				// Read straight from the Java getter; the value is not cached in managed code.
				const string __id = "getRefreshInterval.()I";
				return _members.InstanceMethods.InvokeNonvirtualInt32Method (__id, this, null);
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::Android.Runtime.Register ("setRefreshInterval", "(I)V", "")]
			set {
				// Forwards the new interval to the Java setter unchanged; any range check is left
				// to the Java side.
				const string __id = "setRefreshInterval.(I)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='getUseIfModifed' and count(parameter)=0]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		public unsafe bool UseIfModifed {
			[global::Android.Runtime.Register ("getUseIfModifed", "()Z", "")]
			get {
				// The Java boolean "Z" return maps to a managed bool.
				const string __id = "getUseIfModifed.()Z";
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, null);
			}
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
			[global::Android.Runtime.Register ("setUseIfModifed", "(Z)V", "")]
			set {
				// Passes the flag to the Java setter, which stores it on the Java object.
				const string __id = "setUseIfModifed.(Z)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='fetch' and count(parameter)=1 and parameter[1][@type='kotlin.coroutines.Continuation']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::Android.Runtime.Register ("fetch", "(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
		public unsafe global::Java.Lang.Object? Fetch (global::Kotlin.Coroutines.IContinuation? _completion)
		{
			// The Java method takes a Continuation and returns Object, so the managed caller must
			// supply the continuation and interpret the raw result.
			const string __id = "fetch.(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((_completion == null) ? IntPtr.Zero : ((global::Java.Lang.Object) _completion).Handle);
				// The result may be the fetched value or a suspension marker, depending on whether
				// the Java side completed synchronously.
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
				// Ownership of the returned local reference passes to the wrapping peer.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (_completion);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='shouldFetchFromTimestamp' and count(parameter)=1 and parameter[1][@type='java.lang.Long']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::Android.Runtime.Register ("shouldFetchFromTimestamp", "(Ljava/lang/Long;)Z", "")]
		public unsafe bool ShouldFetchFromTimestamp (global::Java.Lang.Long? timestamp)
		{
			// The timestamp is a boxed Java Long, so a null argument reaches Java as a null
			// reference rather than a number.
			const string __id = "shouldFetchFromTimestamp.(Ljava/lang/Long;)Z";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((timestamp == null) ? IntPtr.Zero : ((global::Java.Lang.Object) timestamp).Handle);
				// The decision is made entirely in Java; this call only marshals the argument and
				// the boolean result.
				return _members.InstanceMethods.InvokeNonvirtualBooleanMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (timestamp);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.network']/class[@name='ResourceRetriever']/method[@name='shouldFetchIfModified' and count(parameter)=1 and parameter[1][@type='kotlin.coroutines.Continuation']]"
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("AOT", "IL3050", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "The base class is annotated as preserving all members that are being reported by the XPath below.")]
		[global::Android.Runtime.Register ("shouldFetchIfModified", "(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;", "")]
		public unsafe global::Java.Lang.Object? ShouldFetchIfModified (global::Kotlin.Coroutines.IContinuation? _completion)
		{
			// Same suspending shape as Fetch: a continuation in and an Object result that may
			// signal suspension.
			const string __id = "shouldFetchIfModified.(Lkotlin/coroutines/Continuation;)Ljava/lang/Object;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((_completion == null) ? IntPtr.Zero : ((global::Java.Lang.Object) _completion).Handle);
				var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
				// The returned reference is wrapped with TransferLocalRef, and the finally block
				// keeps the continuation alive until the call has returned.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (_completion);
			}
		}

	}
}
