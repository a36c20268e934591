/*
 * Wraps a Java messenger service so .NET code can add and remove listeners. Subscribe and
 * Unsubscribe each send the listener's Java handle to the matching Java method and keep the
 * managed listener reachable until that call returns. The constructor is internal, so instances
 * come only from existing Java references.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Tealium.Core.Messaging
{

	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.messaging']/class[@name='MessengerService']"
	[global::Android.Runtime.Register ("com/tealium/core/messaging/MessengerService", DoNotGenerateAcw=true)]
	public sealed partial class MessengerService : global::Java.Lang.Object, global::Com.Tealium.Core.Messaging.ISubscribable {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/messaging/MessengerService", typeof (MessengerService));

		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>Used internally for marshaling and should not be referenced by user code</summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>Used internally for marshaling and should not be referenced by user code</summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		internal MessengerService (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Maps to Java subscribe, which takes a Listener and returns void.
		/// </summary>
		[global::Android.Runtime.Register ("subscribe", "(Lcom/tealium/core/messaging/Listener;)V", "")]
		public unsafe void Subscribe (global::Com.Tealium.Core.Messaging.IListener listener)
		{
			const string __id = "subscribe.(Lcom/tealium/core/messaging/Listener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null listener becomes a zero handle; any other listener must be a
				// Java.Lang.Object, or the cast throws InvalidCastException.
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				// The method is resolved virtually, so the Java object's own subscribe
				// implementation runs.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener reachable until the Java call returns, so the garbage
				// collector cannot collect it and release its handle while Java still uses the raw
				// handle in __args.
				global::System.GC.KeepAlive (listener);
			}
		}

		[global::Android.Runtime.Register ("unsubscribe", "(Lcom/tealium/core/messaging/Listener;)V", "")]
		public unsafe void Unsubscribe (global::Com.Tealium.Core.Messaging.IListener listener)
		{
			const string __id = "unsubscribe.(Lcom/tealium/core/messaging/Listener;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((listener == null) ? IntPtr.Zero : ((global::Java.Lang.Object) listener).Handle);
				// Same pattern as Subscribe but calls Java unsubscribe, with the same null
				// handling and the same reachability guarantee in the finally block.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (listener);
			}
		}

	}
}
