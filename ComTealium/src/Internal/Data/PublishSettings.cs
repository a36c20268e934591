/*
 * Wraps a Java settings class and its nested DisabledLibraryException for .NET callers. The string
 * constants repeat the Java class's KEY_ fields as literals. Each property getter calls the
 * matching Java getter by a name-and-signature string through the shared _members table, returning
 * primitive results directly and converting string results through JNIEnv.GetString. There is no
 * public constructor: callers obtain instances from the two static From overloads, which call Java
 * factory methods with a string or a JSONObject and wrap the object that comes back.
 * ToString(string) passes an indentation string to a Java toString overload.
 */
using System;
using Android.Runtime;
using Java.Interop;

#pragma warning disable CA1416
namespace Com.Tealium.Internal.Data {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']"
	[global::Android.Runtime.Register ("com/tealium/internal/data/PublishSettings", DoNotGenerateAcw=true)]
	public sealed partial class PublishSettings : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings.DisabledLibraryException']"
		[global::Android.Runtime.Register ("com/tealium/internal/data/PublishSettings$DisabledLibraryException", DoNotGenerateAcw=true)]
		public partial class DisabledLibraryException : global::Java.Lang.Exception {
			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings.DisabledLibraryException']/constructor[@name='PublishSettings.DisabledLibraryException' and count(parameter)=0]"
			[Register (".ctor", "()V", "")]
			public unsafe DisabledLibraryException () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero Handle means a Java object is already bound to this instance, so no
				// second one is created.
				if (Handle != IntPtr.Zero)
					return;

				// StartCreateInstance creates the Java object for the ()V constructor, SetHandle
				// binds it to this instance and takes over the local reference, and
				// FinishCreateInstance completes construction; the three steps must stay in this
				// order.
				try {
					var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
				} finally {
				}
			}

			/// <summary>
			/// Peer-member table for the nested Java exception class, kept apart from the outer
			/// class's table so its lookups resolve against the exception's own class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/internal/data/PublishSettings$DisabledLibraryException", typeof (PublishSettings.DisabledLibraryException));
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

			/// <summary>
			/// Wraps an existing Java exception reference; transfer tells the base class whether it
			/// takes over that reference.
			/// </summary>
			protected DisabledLibraryException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
		/// <summary>
		/// Peer-member table for the outer Java class; every property, From overload and ToString
		/// call below resolves its method through it by a string made of the Java name, a dot and
		/// the JNI signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/internal/data/PublishSettings", typeof (PublishSettings));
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

		/// <summary>
		/// Only code in this assembly can wrap a handle directly; other callers get instances from
		/// From.
		/// </summary>
		internal PublishSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// The KEY_ values are compile-time constants: consuming assemblies embed the literal when
		/// they are built, and nothing here reads the Java fields at run time, so these literals
		/// must be kept equal to the Java values by hand.
		/// </summary>
		const string _js0 = @"battery_saver";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_BATTERY_SAVER']"
		[Register ("KEY_BATTERY_SAVER")]
		public const string KeyBatterySaver = (string) _js0;

		const string _js1 = @"enable_collect";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_COLLECT_ENABLED']"
		[Register ("KEY_COLLECT_ENABLED")]
		public const string KeyCollectEnabled = (string) _js1;

		const string _js2 = @"dispatch_expiration";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_DISPATCH_EXPIRATION']"
		[Register ("KEY_DISPATCH_EXPIRATION")]
		public const string KeyDispatchExpiration = (string) _js2;

		const string _js3 = @"event_batch_size";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_EVENT_BATCH_SIZE']"
		[Register ("KEY_EVENT_BATCH_SIZE")]
		public const string KeyEventBatchSize = (string) _js3;

		const string _js4 = @"minutes_between_refresh";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_MINUTES_BETWEEN_REFRESH']"
		[Register ("KEY_MINUTES_BETWEEN_REFRESH")]
		public const string KeyMinutesBetweenRefresh = (string) _js4;

		const string _js5 = @"offline_dispatch_limit";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_OFFLINE_DISPATCH_LIMIT']"
		[Register ("KEY_OFFLINE_DISPATCH_LIMIT")]
		public const string KeyOfflineDispatchLimit = (string) _js5;

		const string _js6 = @"override_log";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_OVERRIDE_LOG']"
		[Register ("KEY_OVERRIDE_LOG")]
		public const string KeyOverrideLog = (string) _js6;

		const string _js7 = @"enable_s2s_legacy";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_S2S_LEGACY_ENABLED']"
		[Register ("KEY_S2S_LEGACY_ENABLED")]
		public const string KeyS2sLegacyEnabled = (string) _js7;

		const string _js8 = @"enable_tag_management";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_TAG_MANAGEMENT_ENABLED']"
		[Register ("KEY_TAG_MANAGEMENT_ENABLED")]
		public const string KeyTagManagementEnabled = (string) _js8;

		const string _js9 = @"wifi_only_sending";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/field[@name='KEY_WIFI_ONLY_SENDING']"
		[Register ("KEY_WIFI_ONLY_SENDING")]
		public const string KeyWifiOnlySending = (string) _js9;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='getDispatchExpiration' and count(parameter)=0]"
		public unsafe float DispatchExpiration {
			// Maps the getter to the Java method getDispatchExpiration with signature ()F, a float
			// result.
			[Register ("getDispatchExpiration", "()F", "")]
			get {
				// The id joins the Java method name and its JNI signature with a dot; if either
				// part stops matching the Java class, the method cannot be found at run time.
				const string __id = "getDispatchExpiration.()F";
				try {
					// InvokeAbstractSingleMethod resolves the method through _members, dispatches
					// it virtually on this object and returns the Java float as a C# float.
					var __rm = _members.InstanceMethods.InvokeAbstractSingleMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='getEventBatchSize' and count(parameter)=0]"
		public unsafe int EventBatchSize {
			[Register ("getEventBatchSize", "()I", "")]
			get {
				const string __id = "getEventBatchSize.()I";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='isBatterySaver' and count(parameter)=0]"
		public unsafe bool IsBatterySaver {
			[Register ("isBatterySaver", "()Z", "")]
			get {
				const string __id = "isBatterySaver.()Z";
				try {
					// Java boolean (Z) results come back as C# bool; IsCollectEnabled,
					// IsS2SLegacyEnabled, IsTagManagementEnabled and IsWifiOnlySending below
					// follow the same pattern with their own ids.
					var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='isCollectEnabled' and count(parameter)=0]"
		public unsafe bool IsCollectEnabled {
			[Register ("isCollectEnabled", "()Z", "")]
			get {
				const string __id = "isCollectEnabled.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='isS2SLegacyEnabled' and count(parameter)=0]"
		public unsafe bool IsS2SLegacyEnabled {
			[Register ("isS2SLegacyEnabled", "()Z", "")]
			get {
				const string __id = "isS2SLegacyEnabled.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='isTagManagementEnabled' and count(parameter)=0]"
		public unsafe bool IsTagManagementEnabled {
			[Register ("isTagManagementEnabled", "()Z", "")]
			get {
				const string __id = "isTagManagementEnabled.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='isWifiOnlySending' and count(parameter)=0]"
		public unsafe bool IsWifiOnlySending {
			[Register ("isWifiOnlySending", "()Z", "")]
			get {
				const string __id = "isWifiOnlySending.()Z";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='getMinutesBetweenRefresh' and count(parameter)=0]"
		public unsafe float MinutesBetweenRefresh {
			[Register ("getMinutesBetweenRefresh", "()F", "")]
			get {
				const string __id = "getMinutesBetweenRefresh.()F";
				try {
					// Float result, as for DispatchExpiration, here for getMinutesBetweenRefresh.
					var __rm = _members.InstanceMethods.InvokeAbstractSingleMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='getOfflineDispatchLimit' and count(parameter)=0]"
		public unsafe int OfflineDispatchLimit {
			[Register ("getOfflineDispatchLimit", "()I", "")]
			get {
				const string __id = "getOfflineDispatchLimit.()I";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='getOverrideLog' and count(parameter)=0]"
		public unsafe string? OverrideLog {
			[Register ("getOverrideLog", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getOverrideLog.()Ljava/lang/String;";
				try {
					// Object results arrive as a local JNI reference rather than as a value.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// GetString copies the Java string into a managed string and, because of
					// TransferLocalRef, deletes the local reference; a null Java reference gives
					// null.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='getSource' and count(parameter)=0]"
		public unsafe string? Source {
			[Register ("getSource", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getSource.()Ljava/lang/String;";
				try {
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// Same conversion as OverrideLog, for getSource.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='from' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("from", "(Ljava/lang/String;)Lcom/tealium/internal/data/PublishSettings;", "")]
		public static unsafe global::Com.Tealium.Internal.Data.PublishSettings? From (string? source)
		{
			// NewString makes a Java string from source as a local reference that this method
			// owns; the finally block deletes it whether the call returns or throws.
			IntPtr native_source = JNIEnv.NewString (source);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_source);
				// Static call resolved through _members by name and signature; GetObject wraps the
				// returned local reference as PublishSettings and, with TransferLocalRef, takes
				// ownership of it.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("from.(Ljava/lang/String;)Lcom/tealium/internal/data/PublishSettings;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.PublishSettings> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_source);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='from' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
		[Register ("from", "(Lorg/json/JSONObject;)Lcom/tealium/internal/data/PublishSettings;", "")]
		public static unsafe global::Com.Tealium.Internal.Data.PublishSettings? From (global::Org.Json.JSONObject? source)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null source is passed as a zero handle, which Java sees as null; otherwise the
				// object's existing handle is passed without making a new reference, so nothing
				// needs deleting afterwards.
				__args [0] = new JniArgumentValue ((source == null) ? IntPtr.Zero : ((global::Java.Lang.Object) source).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("from.(Lorg/json/JSONObject;)Lcom/tealium/internal/data/PublishSettings;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Internal.Data.PublishSettings> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// KeepAlive holds source reachable until the Java call has returned, so its handle
				// cannot be released by collection while Java is still using it.
				GC.KeepAlive (source);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.internal.data']/class[@name='PublishSettings']/method[@name='toString' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("toString", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public unsafe string? ToString (string? indentation)
		{
			// Overloads ToString rather than overriding it: the indentation goes to the Java
			// toString(String) method, and the local reference made for it is freed in the finally
			// block.
			IntPtr native_indentation = JNIEnv.NewString (indentation);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_indentation);
				// Instance call dispatched virtually on this object; the string result is
				// converted and its local reference released as in OverrideLog.
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("toString.(Ljava/lang/String;)Ljava/lang/String;", this, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_indentation);
			}
		}

	}
}
#pragma warning restore CA1416
