/*
 * Lets .NET code supply a listener that Java calls when feedback is submitted, by subclassing
 * MDFeedbackListener and overriding OnFeedbackSubmitted. Calls from Java arrive at a static native
 * entry point, obtained through the connector method named in the Register attribute. That entry
 * point finds the managed wrapper and dispatches to the override, while calling the base method
 * goes out to the Java implementation. MDFeedbackListenerInvoker is a concrete type for wrapping
 * Java instances of the abstract class that have no managed subclass.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDFeedbackListener']"
	[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDFeedbackListener", DoNotGenerateAcw=true)]
	public abstract partial class MDFeedbackListener : global::Java.Lang.Object {

		/// <summary>
		/// Cached callback delegate, built on first request by the connector below and reused for
		/// later registrations.
		/// </summary>
		static Delegate cb_onFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_;
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected MDFeedbackListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDFeedbackListener", typeof (MDFeedbackListener));

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDFeedbackListener']/constructor[@name='MDFeedbackListener' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe MDFeedbackListener () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// There are no arguments, so null stands in for the argument block. GetType() lets a
			// subclass be created as its own Java type.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// Binds the handle before Finish runs the Java constructor, so callbacks made during
			// construction find this wrapper.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Named in the Register attribute on OnFeedbackSubmitted. The runtime calls it to obtain
		/// the native function when a managed subclass overrides that method.
		/// </summary>
		static Delegate GetOnFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_Handler ()
		{
			if (cb_onFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_ == null)
				cb_onFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_);
			return cb_onFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_;
		}

		/// <summary>
		/// Java-to-managed entry point; it receives the JNI environment, the listener's Java
		/// reference and the data argument.
		/// </summary>
		static void n_OnFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// DoNotTransfer is used because these references belong to the Java caller's frame and
			// the wrappers must not delete them. A Java null argument arrives as a null p0.
			global::Obvetra.Digital.Mobilesdk.MDFeedbackListener __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDFeedbackListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Obvetra.Digital.Mobilesdk.MDFeedbackListenerData? p0 = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDFeedbackListenerData> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// A virtual call, so a managed override runs.
			__this.OnFeedbackSubmitted (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDFeedbackListener']/method[@name='onFeedbackSubmitted' and count(parameter)=1 and parameter[1][@type='com.obvetra.digital.mobilesdk.MDFeedbackListenerData']]"
		[Register ("onFeedbackSubmitted", "(Lcom/obvetra/digital/mobilesdk/MDFeedbackListenerData;)V", "GetOnFeedbackSubmitted_Lcom_obvetra_digital_mobilesdk_MDFeedbackListenerData_Handler")]
		public virtual unsafe void OnFeedbackSubmitted (global::Obvetra.Digital.Mobilesdk.MDFeedbackListenerData? p0)
		{
			// The base implementation invokes the Java onFeedbackSubmitted. When an override
			// reaches it through base, the peer members use a non-virtual call so control does not
			// loop back into the override.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onFeedbackSubmitted.(Lcom/obvetra/digital/mobilesdk/MDFeedbackListenerData;)V", this, __args);
			} finally {
				// Keeps p0 alive until Java has used its handle.
				global::System.GC.KeepAlive (p0);
			}
		}
	}

	[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDFeedbackListener", DoNotGenerateAcw=true)]
	internal partial class MDFeedbackListenerInvoker : global::Obvetra.Digital.Mobilesdk.MDFeedbackListener {

		/// <summary>
		/// Wraps a Java listener that has no managed subclass. It adds no overrides, so calls go
		/// through the base's Java invocation.
		/// </summary>
		public MDFeedbackListenerInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) {}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Same Java class name as the abstract type, but typed to the invoker, so ThresholdType
		/// reports the invoker.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDFeedbackListener", typeof (MDFeedbackListenerInvoker));
	}
}
