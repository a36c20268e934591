/*
 * Exposes a Java event-trigger interface to .NET as IEventTrigger, which has an event-name getter
 * and start and stop checks that each take a dispatch. Each member is registered to a Java method
 * signature and names a handler factory in IEventTriggerInvoker, which Java uses when it calls
 * into a .NET implementation. The obsolete abstract class EventTrigger is registered to the same
 * Java type name. The nested Companion wraps the Java companion object. Its forEventName factory
 * turns three managed strings into Java strings, calls the Java method and wraps the result as an
 * IEventTrigger.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable 1591

namespace Com.Tealium.Core.Events
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.events']/class[@name='EventTrigger']"
	[global::Android.Runtime.Register ("com/tealium/core/events/EventTrigger", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Tealium.Core.Events.IEventTrigger' type. This class will be removed in a future release.")]
	public abstract partial class EventTrigger : global::Java.Lang.Object {
		/// <summary>
		/// Being internal, this constructor stops code outside this assembly from deriving from or
		/// creating the obsolete class.
		/// </summary>
		internal EventTrigger ()
		{
		}
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='EventTrigger']"
	[global::Android.Runtime.Register ("com/tealium/core/events/EventTrigger", "", "Com.Tealium.Core.Events.IEventTriggerInvoker")]
	public partial interface IEventTrigger : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {
		/// <summary>
		/// Static peer-member lookup for the Java interface type, held once on the interface rather
		/// than per implementer.
		/// </summary>
		private static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/events/EventTrigger", typeof (IEventTrigger), true);

		string? EventName {
			// Ties the getter to Java getEventName, which returns a String, and names the static
			// factory that supplies the callback used when Java reads the name from a .NET
			// implementation.
			[global::Android.Runtime.Register ("getEventName", "()Ljava/lang/String;", "GetGetEventNameHandler:Com.Tealium.Core.Events.IEventTriggerInvoker, Tealium.Platform.Droid")]
			get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='EventTrigger']/method[@name='shouldStart' and count(parameter)=1 and parameter[1][@type='com.tealium.dispatcher.Dispatch']]"
		[global::Android.Runtime.Register ("shouldStart", "(Lcom/tealium/dispatcher/Dispatch;)Z", "GetShouldStart_Lcom_tealium_dispatcher_Dispatch_Handler:Com.Tealium.Core.Events.IEventTriggerInvoker, Tealium.Platform.Droid")]
		bool ShouldStart (global::Com.Tealium.Dispatcher.IDispatch? dispatch);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='EventTrigger']/method[@name='shouldStop' and count(parameter)=1 and parameter[1][@type='com.tealium.dispatcher.Dispatch']]"
		[global::Android.Runtime.Register ("shouldStop", "(Lcom/tealium/dispatcher/Dispatch;)Z", "GetShouldStop_Lcom_tealium_dispatcher_Dispatch_Handler:Com.Tealium.Core.Events.IEventTriggerInvoker, Tealium.Platform.Droid")]
		bool ShouldStop (global::Com.Tealium.Dispatcher.IDispatch? dispatch);

		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.events']/class[@name='EventTrigger.Companion']"
		[global::Android.Runtime.Register ("com/tealium/core/events/EventTrigger$Companion", DoNotGenerateAcw=true)]
		public sealed partial class Companion : global::Java.Lang.Object {
			/// <summary>
			/// Peer members are keyed by the JNI name of the nested companion class; the '$'
			/// separates the outer and inner Java class names.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/events/EventTrigger$Companion", typeof (Companion));

			internal new static IntPtr class_ref {
				get {
					// Resolves the companion's JNI class handle through _members; 'new' hides the
					// inherited class_ref member.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Instances can only be made from an existing Java reference; transfer decides whether
			/// this wrapper takes ownership of that handle.
			/// </summary>
			internal Companion (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/class[@name='EventTrigger.Companion']/method[@name='forEventName' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("forEventName", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Lcom/tealium/core/events/EventTrigger;", "")]
			public unsafe global::Com.Tealium.Core.Events.IEventTrigger? ForEventName (string? startEvent, string? stopEvent, string? eventName)
			{
				// The id joins the Java method name and its JNI signature; _members uses it to
				// resolve the method on the Java class.
				const string __id = "forEventName.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Lcom/tealium/core/events/EventTrigger;";
				// Each managed argument becomes a JNI local reference, which must be released in
				// the finally block below.
				IntPtr native_startEvent = JNIEnv.NewString (startEvent);
				IntPtr native_stopEvent = JNIEnv.NewString (stopEvent);
				IntPtr native_eventName = JNIEnv.NewString (eventName);
				try {
					// Arguments go into a three-slot stack buffer in the signature's order: start,
					// stop, then name. Swapping slots would silently swap the meanings on the Java
					// side.
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (native_startEvent);
					__args [1] = new JniArgumentValue (native_stopEvent);
					__args [2] = new JniArgumentValue (native_eventName);
					// A nonvirtual call runs the companion class's own forEventName, not an
					// override on a subclass.
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
					// TransferLocalRef hands the returned local reference to the wrapper, so no
					// separate delete is needed for the result.
					return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Events.IEventTrigger> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs even if the Java call throws, so the three string references never stay
					// in the JNI local reference table for the rest of the native frame.
					JNIEnv.DeleteLocalRef (native_startEvent);
					JNIEnv.DeleteLocalRef (native_stopEvent);
					JNIEnv.DeleteLocalRef (native_eventName);
				}
			}
		}

	}
}
