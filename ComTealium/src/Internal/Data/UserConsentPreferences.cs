/*
 * Wraps a Java class that holds consent state: a status string and a set of consented category
 * names. An instance is built either by the public constructor or by the static Create factory,
 * both of which pass a config object to Java. The managed class keeps no instance state of its
 * own: ConsentStatus reads and writes the status on the Java object, ConsentedCategories and
 * SetConsentCategories read and replace the category set, and ResetConsentPreferences calls the
 * Java reset. Arguments are passed as JNI references, calls go through the shared _members table,
 * and local references created here are freed in finally blocks.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

#pragma warning disable CA1416
namespace Com.Tealium.Internal.Data {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']"
	[global::Android.Runtime.Register ("com/tealium/internal/data/UserConsentPreferences", DoNotGenerateAcw=true)]
	public sealed partial class UserConsentPreferences : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/internal/data/UserConsentPreferences", typeof (UserConsentPreferences));
		internal static new IntPtr class_ref {
			get {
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

		internal UserConsentPreferences (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/constructor[@name='UserConsentPreferences' and count(parameter)=1 and parameter[1][@type='com.tealium.library.Tealium.Config']]"
		[Register (".ctor", "(Lcom/tealium/library/Tealium$Config;)V", "")]
		public unsafe UserConsentPreferences (global::Com.Tealium.Library.Tealium.Config? config) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java object is already bound, so construction stops here.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null config reaches Java as a null argument; otherwise its existing handle is
				// passed without making a new reference.
				__args [0] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
				// The same argument array goes to StartCreateInstance and FinishCreateInstance,
				// with SetHandle binding the new Java object in between; the constructor signature
				// string must match in both calls.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/tealium/library/Tealium$Config;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/tealium/library/Tealium$Config;)V", this, __args);
			} finally {
				// Keeps config reachable until the Java constructor has returned, so its handle
				// stays valid for the whole call.
				GC.KeepAlive (config);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/method[@name='getConsentStatus' and count(parameter)=0]"
		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/method[@name='setConsentStatus' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		public unsafe string? ConsentStatus {
			[Register ("getConsentStatus", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getConsentStatus.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			[Register ("setConsentStatus", "(Ljava/lang/String;)V", "")]
			set {
				const string __id = "setConsentStatus.(Ljava/lang/String;)V";
				// The new value is copied into a Java string whose local reference is deleted in
				// the finally block, after the Java setter has run.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/method[@name='getConsentedCategories' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.ICollection<string>? ConsentedCategories {
			[Register ("getConsentedCategories", "()Ljava/util/Set;", "")]
			get {
				const string __id = "getConsentedCategories.()Ljava/util/Set;";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// FromJniHandle wraps the returned Java Set as an ICollection<string> and
					// takes over its local reference.
					return global::Android.Runtime.JavaSet<string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/method[@name='create' and count(parameter)=1 and parameter[1][@type='com.tealium.library.Tealium.Config']]"
		[Register ("create", "(Lcom/tealium/library/Tealium$Config;)Lcom/tealium/internal/data/UserConsentPreferences;", "")]
		public static unsafe global::Com.Tealium.Internal.Data.UserConsentPreferences? Create (global::Com.Tealium.Library.Tealium.Config? config)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((config == null) ? IntPtr.Zero : ((global::Java.Lang.Object) config).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("create.(Lcom/tealium/library/Tealium$Config;)Lcom/tealium/internal/data/UserConsentPreferences;", __args);
				// The object here comes from the static Java method create rather than from a
				// constructor call; GetObject wraps it and takes over the returned local
				// reference.
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.UserConsentPreferences> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (config);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/method[@name='resetConsentPreferences' and count(parameter)=0]"
		[Register ("resetConsentPreferences", "()V", "")]
		public unsafe void ResetConsentPreferences ()
		{
			const string __id = "resetConsentPreferences.()V";
			try {
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='UserConsentPreferences']/method[@name='setConsentCategories' and count(parameter)=1 and parameter[1][@type='java.util.Set']]"
		[Register ("setConsentCategories", "(Ljava/util/Set;)V", "")]
		public unsafe void SetConsentCategories (global::System.Collections.Generic.ICollection<string>? categories)
		{
			const string __id = "setConsentCategories.(Ljava/util/Set;)V";
			// ToLocalJniHandle produces a local reference to a Java Set for the categories; the
			// finally block deletes that reference and keeps the managed collection reachable
			// until the Java call has returned.
			IntPtr native_categories = global::Android.Runtime.JavaSet<string>.ToLocalJniHandle (categories);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_categories);
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_categories);
				GC.KeepAlive (categories);
			}
		}

	}
}
#pragma warning restore CA1416
