/*
 * Adapts C# event handlers to the listener interface: a Java-side peer object receives network
 * callbacks and raises the matching handler with the stored sender.
 */
using System;
using Android.Runtime;

namespace Com.Tealium.Core.Network
{
	// This class cannot be derived in Java code.  Use Com.Tealium.Core.Network.INetworkClientListenerInvoker if you need to access it in Java code.
	[global::Android.Runtime.Register ("mono/com/tealium/core/network/NetworkClientListenerImplementor")]
	sealed class INetworkClientListenerImplementor : global::Java.Lang.Object, global::Com.Tealium.Core.Network.INetworkClientListener {
		public INetworkClientListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/tealium/core/network/NetworkClientListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			// Completes the Java peer built by StartCreateInstance with its no-argument
			// constructor.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		object sender;
		public EventHandler<NetworkErrorEventArgs> OnNetworkErrorHandler;
		public EventHandler<NetworkResponseEventArgs> OnNetworkResponseHandler;
		public void OnNetworkError (string message)
		{
			// Copying to a local first means a handler removed after the null check is still not
			// called as null.
			var __h = OnNetworkErrorHandler;
			if (__h != null)
				__h (sender, new NetworkErrorEventArgs(message));
		}
		public void OnNetworkResponse (int status, string response)
		{
			var __h = OnNetworkResponseHandler;
			if (__h != null)
				__h (sender, new NetworkResponseEventArgs(status, response));
		}
		/// <summary>
		/// True only when both handlers are null.
		/// </summary>
		internal static bool __IsEmpty (INetworkClientListenerImplementor value)
		{
			return
				value.OnNetworkErrorHandler == null &&
				value.OnNetworkResponseHandler == null;
		}
	}
}
