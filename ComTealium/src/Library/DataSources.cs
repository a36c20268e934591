/*
 * Exposes a Java class and two nested Java classes to .NET through JNI bindings. The nested
 * classes hold string constants for data keys and event types, and the outer class wraps a live
 * Java object that holds session, visitor and data-source state. Every member goes through a
 * per-class JniPeerMembers table keyed by the JNI class name, so each call is found by method name
 * plus JNI signature. No constructor here creates a Java instance; the runtime wraps existing Java
 * objects through the handle constructors. Strings, longs, maps and SharedPreferences cross the
 * boundary by turning returned local references into managed values or into wrappers that take
 * ownership of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using IntPtr = System.IntPtr;

using Android.Runtime;
using Java.Interop;
using Android.Content;
using Com.Tealium.Internal.Data;

namespace Com.Tealium.Library
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']"
	[global::Android.Runtime.Register ("com/tealium/library/DataSources", DoNotGenerateAcw=true)]
	public sealed class DataSources : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']"
		[global::Android.Runtime.Register ("com/tealium/library/DataSources$EventTypeValue", DoNotGenerateAcw=true)]
		public class EventTypeValue : global::Java.Lang.Object {

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']/field[@name='ACTIVITY_EVENT_TYPE']"
			[Register ("ACTIVITY_EVENT_TYPE")]
			public const string ActivityEventType = (string) "activity";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']/field[@name='CONVERSION_EVENT_TYPE']"
			[Register ("CONVERSION_EVENT_TYPE")]
			public const string ConversionEventType = (string) "conversion";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']/field[@name='DERIVED_EVENT_TYPE']"
			[Register ("DERIVED_EVENT_TYPE")]
			public const string DerivedEventType = (string) "derived";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']/field[@name='INTERACTION_EVENT_TYPE']"
			[Register ("INTERACTION_EVENT_TYPE")]
			public const string InteractionEventType = (string) "interaction";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']/field[@name='VIEW_EVENT_TYPE']"
			[Register ("VIEW_EVENT_TYPE")]
			public const string ViewEventType = (string) "view";
			/// <summary>
			/// Raw JNI class handle for the nested Java class EventTypeValue, read from the same
			/// peer-members table as every other member. The `new` modifier hides the inherited
			/// class_ref, so code that names this type gets the nested class and not the outer or
			/// base class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					// The reference is owned by the JniPeerType inside _members, so callers only
					// read it and must not release it.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Hidden from the debugger and the editor. The base Java.Lang.Object asks this
			/// property for the member table whenever it makes JNI calls for this type.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Returns the static table, so every EventTypeValue instance shares one set of
				// member lookups instead of holding its own.
				get { return _members; }
			}

			/// <summary>
			/// ThresholdClass and ThresholdType give the Java class and the managed type at which
			/// this binding sits. The base wrapper compares an instance's runtime type against them
			/// when it chooses between virtual and non-virtual JNI dispatch.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Same handle as class_ref, because the threshold for this class is the class
				// itself.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Managed type registered with _members, which is typeof(EventTypeValue). It is
				// not the runtime type of a given instance.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// The only way to get an EventTypeValue instance. The runtime passes an existing Java
			/// reference, and transfer says whether this wrapper takes over that reference and
			/// releases it later, or only borrows it.
			/// </summary>
			protected EventTypeValue (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.EventTypeValue']/method[@name='checkEventTypeValue' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("checkEventTypeValue", "(Ljava/lang/String;)Ljava/lang/String;", "")]
			public static unsafe string CheckEventTypeValue (string eventType)
			{
				// Turns the managed string into a new JNI local reference to a java.lang.String.
				// The finally block below deletes it, so the reference is released even when the
				// Java call throws.
				IntPtr native_eventType = JNIEnv.NewString (eventType);
				try {
					// One-slot argument buffer on the stack, matching the single String parameter
					// in the JNI signature. It lives only in this call frame and must not be kept
					// past the call.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Wraps the local reference as the jobject argument, so the Java method
					// receives the string created just above.
					__args [0] = new JniArgumentValue (native_eventType);
					// Calls the static Java method by name plus JNI signature: one String in, one
					// String out. Whatever the Java side returns or throws decides the result,
					// because no managed checking happens here.
					var __rm = _members.StaticMethods.InvokeObjectMethod ("checkEventTypeValue.(Ljava/lang/String;)Ljava/lang/String;", __args);
					// With TransferLocalRef, GetString copies the characters into a .NET string
					// and then deletes the returned local reference, so no reference is left over
					// per call. A null Java result becomes null.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases only the argument reference made above. The result reference is not
					// touched here because GetString already took ownership of it.
					JNIEnv.DeleteLocalRef (native_eventType);
				}
			}

			/// <summary>
			/// Member table for the nested class, built once when the type is initialized. Its key
			/// uses '$' to name a nested Java class. The string must match the Java class name
			/// exactly, or the member lookups fail.
			/// </summary>
			private static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/DataSources$EventTypeValue", typeof (EventTypeValue));
		}
		
		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']"
		[global::Android.Runtime.Register ("com/tealium/library/DataSources$Key", DoNotGenerateAcw=true)]
		public class Key : global::Java.Lang.Object {

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='APP_BUILD']"
			[Register ("APP_BUILD")]
			public const string AppBuild = (string) "app_build";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='APP_MEMORY_USAGE']"
			[Register ("APP_MEMORY_USAGE")]
			public const string AppMemoryUsage = (string) "app_memory_usage";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='APP_NAME']"
			[Register ("APP_NAME")]
			public const string AppName = (string) "app_name";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='APP_RDNS']"
			[Register ("APP_RDNS")]
			public const string AppRdns = (string) "app_rdns";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='APP_UUID']"
			[Register ("APP_UUID")]
			public const string AppUuid = (string) "app_uuid";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='APP_VERSION']"
			[Register ("APP_VERSION")]
			public const string AppVersion = (string) "app_version";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='ASSOCIATED_SCREEN_TITLE']"
			[Register ("ASSOCIATED_SCREEN_TITLE")]
			public const string AssociatedScreenTitle = (string) "associated_screen_title";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='AUTOTRACKED']"
			[Register ("AUTOTRACKED")]
			public const string Autotracked = (string) "autotracked";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CALL_TYPE']"
			[Register ("CALL_TYPE")]
			public const string CallType = (string) "call_type";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CARRIER']"
			[Register ("CARRIER")]
			public const string Carrier = (string) "carrier";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CARRIER_ISO']"
			[Register ("CARRIER_ISO")]
			public const string CarrierIso = (string) "carrier_iso";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CARRIER_MCC']"
			[Register ("CARRIER_MCC")]
			public const string CarrierMcc = (string) "carrier_mcc";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CARRIER_MNC']"
			[Register ("CARRIER_MNC")]
			public const string CarrierMnc = (string) "carrier_mnc";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CONNECTION_TYPE']"
			[Register ("CONNECTION_TYPE")]
			public const string ConnectionType = (string) "connection_type";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CONSENT_CATEGORIES']"
			[Register ("CONSENT_CATEGORIES")]
			public const string ConsentCategories = (string) "consent_categories";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CONSENT_STATUS']"
			[Register ("CONSENT_STATUS")]
			public const string ConsentStatus = (string) "consent_status";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CRASH_BUILD_ID']"
			[Register ("CRASH_BUILD_ID")]
			public const string CrashBuildId = (string) "crash_build_id";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CRASH_COUNT']"
			[Register ("CRASH_COUNT")]
			public const string CrashCount = (string) "crash_count";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CRASH_EXCEPTION_CAUSE']"
			[Register ("CRASH_EXCEPTION_CAUSE")]
			public const string CrashExceptionCause = (string) "crash_cause";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CRASH_EXCEPTION_NAME']"
			[Register ("CRASH_EXCEPTION_NAME")]
			public const string CrashExceptionName = (string) "crash_name";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CRASH_THREADS']"
			[Register ("CRASH_THREADS")]
			public const string CrashThreads = (string) "crash_threads";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='CRASH_UUID']"
			[Register ("CRASH_UUID")]
			public const string CrashUuid = (string) "crash_uuid";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE']"
			[Register ("DEVICE")]
			public const string Device = (string) "device";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_ARCHITECTURE']"
			[Register ("DEVICE_ARCHITECTURE")]
			public const string DeviceArchitecture = (string) "device_architecture";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_AVAILABLE_EXTERNAL_STORAGE']"
			[Register ("DEVICE_AVAILABLE_EXTERNAL_STORAGE")]
			public const string DeviceAvailableExternalStorage = (string) "device_free_external_storage";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_AVAILABLE_SYSTEM_STORAGE']"
			[Register ("DEVICE_AVAILABLE_SYSTEM_STORAGE")]
			public const string DeviceAvailableSystemStorage = (string) "device_free_system_storage";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_BATTERY_PERCENT']"
			[Register ("DEVICE_BATTERY_PERCENT")]
			public const string DeviceBatteryPercent = (string) "device_battery_percent";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_CPUTYPE']"
			[Register ("DEVICE_CPUTYPE")]
			public const string DeviceCputype = (string) "device_cputype";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_ISCHARGING']"
			[Register ("DEVICE_ISCHARGING")]
			public const string DeviceIscharging = (string) "device_ischarging";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_LANGUAGE']"
			[Register ("DEVICE_LANGUAGE")]
			public const string DeviceLanguage = (string) "device_language";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_ORIENTATION']"
			[Register ("DEVICE_ORIENTATION")]
			public const string DeviceOrientation = (string) "device_orientation";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_OS_BUILD']"
			[Register ("DEVICE_OS_BUILD")]
			public const string DeviceOsBuild = (string) "device_os_build";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_OS_VERSION']"
			[Register ("DEVICE_OS_VERSION")]
			public const string DeviceOsVersion = (string) "device_os_version";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_PUSH_TOKEN']"
			[Register ("DEVICE_PUSH_TOKEN")]
			public const string DevicePushToken = (string) "device_push_token";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_RESOLUTION']"
			[Register ("DEVICE_RESOLUTION")]
			public const string DeviceResolution = (string) "device_resolution";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='DEVICE_RUNTIME']"
			[Register ("DEVICE_RUNTIME")]
			public const string DeviceRuntime = (string) "device_android_runtime";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='EVENT_NAME']"
			[Register ("EVENT_NAME")]
			public const string EventName = (string) "event_name";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='EXCEPTION_NAME']"
			[Register ("EXCEPTION_NAME")]
			public const string ExceptionName = (string) "exception_name";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='EXCEPTION_REASON']"
			[Register ("EXCEPTION_REASON")]
			public const string ExceptionReason = (string) "exception_reason";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='EXCEPTION_TOTALCRASHCOUNT']"
			[Register ("EXCEPTION_TOTALCRASHCOUNT")]
			public const string ExceptionTotalcrashcount = (string) "exception_totalcrashcount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='EXCEPTION_TRACE']"
			[Register ("EXCEPTION_TRACE")]
			public const string ExceptionTrace = (string) "exception_trace";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIBRARY_VERSION']"
			[Register ("LIBRARY_VERSION")]
			public const string LibraryVersion = (string) "library_version";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_DAYOFWEEK_LOCAL']"
			[Register ("LIFECYCLE_DAYOFWEEK_LOCAL")]
			public const string LifecycleDayofweekLocal = (string) "lifecycle_dayofweek_local";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_DAYSSINCELASTWAKE']"
			[Register ("LIFECYCLE_DAYSSINCELASTWAKE")]
			public const string LifecycleDayssincelastwake = (string) "lifecycle_dayssincelastwake";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_DAYSSINCELAUNCH']"
			[Register ("LIFECYCLE_DAYSSINCELAUNCH")]
			public const string LifecycleDayssincelaunch = (string) "lifecycle_dayssincelaunch";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_DAYSSINCEUPDATE']"
			[Register ("LIFECYCLE_DAYSSINCEUPDATE")]
			public const string LifecycleDayssinceupdate = (string) "lifecycle_dayssinceupdate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_DIDDETECTCRASH']"
			[Register ("LIFECYCLE_DIDDETECTCRASH")]
			public const string LifecycleDiddetectcrash = (string) "lifecycle_diddetectcrash";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_FIRSTLAUNCHDATE']"
			[Register ("LIFECYCLE_FIRSTLAUNCHDATE")]
			public const string LifecycleFirstlaunchdate = (string) "lifecycle_firstlaunchdate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_FIRSTLAUNCHDATE_MMDDYYYY']"
			[Register ("LIFECYCLE_FIRSTLAUNCHDATE_MMDDYYYY")]
			public const string LifecycleFirstlaunchdateMmddyyyy = (string) "lifecycle_firstlaunchdate_MMDDYYYY";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_HOUROFDAY_LOCAL']"
			[Register ("LIFECYCLE_HOUROFDAY_LOCAL")]
			public const string LifecycleHourofdayLocal = (string) "lifecycle_hourofday_local";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_ISFIRSTLAUNCH']"
			[Register ("LIFECYCLE_ISFIRSTLAUNCH")]
			public const string LifecycleIsfirstlaunch = (string) "lifecycle_isfirstlaunch";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_ISFIRSTLAUNCHUPDATE']"
			[Register ("LIFECYCLE_ISFIRSTLAUNCHUPDATE")]
			public const string LifecycleIsfirstlaunchupdate = (string) "lifecycle_isfirstlaunchupdate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_ISFIRSTWAKEMONTH']"
			[Register ("LIFECYCLE_ISFIRSTWAKEMONTH")]
			public const string LifecycleIsfirstwakemonth = (string) "lifecycle_isfirstwakemonth";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_ISFIRSTWAKETODAY']"
			[Register ("LIFECYCLE_ISFIRSTWAKETODAY")]
			public const string LifecycleIsfirstwaketoday = (string) "lifecycle_isfirstwaketoday";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_LASTLAUNCHDATE']"
			[Register ("LIFECYCLE_LASTLAUNCHDATE")]
			public const string LifecycleLastlaunchdate = (string) "lifecycle_lastlaunchdate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_LASTSLEEPDATE']"
			[Register ("LIFECYCLE_LASTSLEEPDATE")]
			public const string LifecycleLastsleepdate = (string) "lifecycle_lastsleepdate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_LASTWAKEDATE']"
			[Register ("LIFECYCLE_LASTWAKEDATE")]
			public const string LifecycleLastwakedate = (string) "lifecycle_lastwakedate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_LAUNCHCOUNT']"
			[Register ("LIFECYCLE_LAUNCHCOUNT")]
			public const string LifecycleLaunchcount = (string) "lifecycle_launchcount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_PRIORSECONDSAWAKE']"
			[Register ("LIFECYCLE_PRIORSECONDSAWAKE")]
			public const string LifecyclePriorsecondsawake = (string) "lifecycle_priorsecondsawake";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_SECONDSAWAKE']"
			[Register ("LIFECYCLE_SECONDSAWAKE")]
			public const string LifecycleSecondsawake = (string) "lifecycle_secondsawake";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_SLEEPCOUNT']"
			[Register ("LIFECYCLE_SLEEPCOUNT")]
			public const string LifecycleSleepcount = (string) "lifecycle_sleepcount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_TOTALCRASHCOUNT']"
			[Register ("LIFECYCLE_TOTALCRASHCOUNT")]
			public const string LifecycleTotalcrashcount = (string) "lifecycle_totalcrashcount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_TOTALLAUNCHCOUNT']"
			[Register ("LIFECYCLE_TOTALLAUNCHCOUNT")]
			public const string LifecycleTotallaunchcount = (string) "lifecycle_totallaunchcount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_TOTALSECONDSAWAKE']"
			[Register ("LIFECYCLE_TOTALSECONDSAWAKE")]
			public const string LifecycleTotalsecondsawake = (string) "lifecycle_totalsecondsawake";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_TOTALSLEEPCOUNT']"
			[Register ("LIFECYCLE_TOTALSLEEPCOUNT")]
			public const string LifecycleTotalsleepcount = (string) "lifecycle_totalsleepcount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_TOTALWAKECOUNT']"
			[Register ("LIFECYCLE_TOTALWAKECOUNT")]
			public const string LifecycleTotalwakecount = (string) "lifecycle_totalwakecount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_TYPE']"
			[Register ("LIFECYCLE_TYPE")]
			public const string LifecycleType = (string) "lifecycle_type";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_UPDATELAUNCHDATE']"
			[Register ("LIFECYCLE_UPDATELAUNCHDATE")]
			public const string LifecycleUpdatelaunchdate = (string) "lifecycle_updatelaunchdate";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LIFECYCLE_WAKECOUNT']"
			[Register ("LIFECYCLE_WAKECOUNT")]
			public const string LifecycleWakecount = (string) "lifecycle_wakecount";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='LINK_ID']"
			[Register ("LINK_ID")]
			public const string LinkId = (string) "link_id";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='OBJECT_CLASS']"
			[Register ("OBJECT_CLASS")]
			public const string ObjectClass = (string) "object_class";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='ORIENTATION']"
			[Register ("ORIENTATION")]
			public const string Orientation = (string) "orientation";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='ORIGIN']"
			[Register ("ORIGIN")]
			public const string Origin = (string) "origin";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='OS_VERSION']"
			[Register ("OS_VERSION")]
			public const string OsVersion = (string) "os_version";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='PAGE_TYPE']"
			[Register ("PAGE_TYPE")]
			public const string PageType = (string) "page_type";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='PLATFORM']"
			[Register ("PLATFORM")]
			public const string Platform = (string) "platform";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='POLICY']"
			[Register ("POLICY")]
			public const string Policy = (string) "policy";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='SCREEN_TITLE']"
			[Register ("SCREEN_TITLE")]
			public const string ScreenTitle = (string) "screen_title";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='SELECTED_ROW']"
			[Register ("SELECTED_ROW")]
			public const string SelectedRow = (string) "selected_row";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='SELECTED_TITLE']"
			[Register ("SELECTED_TITLE")]
			public const string SelectedTitle = (string) "selected_title";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='SELECTED_VALUE']"
			[Register ("SELECTED_VALUE")]
			public const string SelectedValue = (string) "selected_value";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_ACCOUNT']"
			[Register ("TEALIUM_ACCOUNT")]
			public const string TealiumAccount = (string) "tealium_account";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_DATASOURCE_ID']"
			[Register ("TEALIUM_DATASOURCE_ID")]
			public const string TealiumDatasourceId = (string) "tealium_datasource";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_ENVIRONMENT']"
			[Register ("TEALIUM_ENVIRONMENT")]
			public const string TealiumEnvironment = (string) "tealium_environment";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_EVENT']"
			[Register ("TEALIUM_EVENT")]
			public const string TealiumEvent = (string) "tealium_event";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_EVENT_TYPE']"
			[Register ("TEALIUM_EVENT_TYPE")]
			public const string TealiumEventType = (string) "tealium_event_type";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_ID']"
			[Register ("TEALIUM_ID")]
			public const string TealiumId = (string) "tealium_id";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_LIBRARY_NAME']"
			[Register ("TEALIUM_LIBRARY_NAME")]
			public const string TealiumLibraryName = (string) "tealium_library_name";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_LIBRARY_VERSION']"
			[Register ("TEALIUM_LIBRARY_VERSION")]
			public const string TealiumLibraryVersion = (string) "tealium_library_version";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_PROFILE']"
			[Register ("TEALIUM_PROFILE")]
			public const string TealiumProfile = (string) "tealium_profile";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_RANDOM']"
			[Register ("TEALIUM_RANDOM")]
			public const string TealiumRandom = (string) "tealium_random";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_SESSION_ID']"
			[Register ("TEALIUM_SESSION_ID")]
			public const string TealiumSessionId = (string) "tealium_session_id";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_TIMESTAMP_EPOCH']"
			[Register ("TEALIUM_TIMESTAMP_EPOCH")]
			public const string TealiumTimestampEpoch = (string) "tealium_timestamp_epoch";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TEALIUM_VISITOR_ID']"
			[Register ("TEALIUM_VISITOR_ID")]
			public const string TealiumVisitorId = (string) "tealium_visitor_id";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TIMESTAMP']"
			[Register ("TIMESTAMP")]
			public const string Timestamp = (string) "timestamp";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TIMESTAMP_LOCAL']"
			[Register ("TIMESTAMP_LOCAL")]
			public const string TimestampLocal = (string) "timestamp_local";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TIMESTAMP_OFFSET']"
			[Register ("TIMESTAMP_OFFSET")]
			public const string TimestampOffset = (string) "timestamp_offset";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='TIMESTAMP_UNIX']"
			[Register ("TIMESTAMP_UNIX")]
			public const string TimestampUnix = (string) "timestamp_unix";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='UUID']"
			[Register ("UUID")]
			public const string Uuid = (string) "uuid";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='VIEW_HEIGHT']"
			[Register ("VIEW_HEIGHT")]
			public const string ViewHeight = (string) "view_height";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='VIEW_WIDTH']"
			[Register ("VIEW_WIDTH")]
			public const string ViewWidth = (string) "view_width";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='VISITOR_ID']"
			[Register ("VISITOR_ID")]
			public const string VisitorId = (string) "visitor_id";

			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='WAS_QUEUED']"
			[Register ("WAS_QUEUED")]
			public const string WasQueued = (string) "was_queued";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='WEBVIEW_SERVICETYPE']"
			[Register ("WEBVIEW_SERVICETYPE")]
			public const string WebviewServicetype = (string) "webview_servicetype";
			
			// Metadata.xml XPath field reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources.Key']/field[@name='WEBVIEW_URL']"
			[Register ("WEBVIEW_URL")]
			public const string WebviewUrl = (string) "webview_url";
			/// <summary>
			/// Same pattern as in EventTypeValue, but bound to the nested Key class. Key declares
			/// only constants and no methods, so in this code these members serve the base wrapper
			/// and not calls of its own.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					// Handle comes from Key's own table, not from the outer class, because each
					// nested class keeps a separate _members.
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Exposes Key's table to the base wrapper. It is needed even without methods, because
			/// the wrapper's identity and dispatch code reads it.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Static and shared by all Key wrappers.
				get { return _members; }
			}

			/// <summary>
			/// Threshold class for Key, used by the base wrapper in the same virtual/non-virtual
			/// decision as in EventTypeValue.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Equals Key.class_ref.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				// Reports typeof(Key) as registered in _members.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Key's constants are compile-time strings that are read without touching Java, so a
			/// Key wrapper is needed only when a Java Key object is handed to managed code through
			/// this constructor.
			/// </summary>
			protected Key (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Key's member table. The JNI name uses '$' for the nested class and must match the
			/// Java class name exactly.
			/// </summary>
			private static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/DataSources$Key", typeof (Key));
		}

		/// <summary>
		/// Handle of the outer DataSources class. Each nested class hides this member with its own,
		/// so DataSources.Key.class_ref does not return this value.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				// Owned by the peer type in _members; read it, never release it.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Table that the base wrapper uses for every JNI call on a DataSources instance.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Static and shared across all DataSources wrappers.
			get { return _members; }
		}

		/// <summary>
		/// Threshold class for DataSources. Because the class is sealed, no managed subclass can
		/// make an instance's type differ from this threshold.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Same handle as class_ref.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// typeof(DataSources), as registered with _members.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Internal, and the class is sealed, so only the runtime or this assembly wraps Java
		/// DataSources objects. Since nothing can subclass it, the plain virtual calls in the
		/// members below always reach the Java implementation.
		/// </summary>
		internal DataSources (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		/// <summary>
		/// Shared by all DataSources members below. Each accessor passes its own "name.signature"
		/// string to it.
		/// </summary>
		private static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/tealium/library/DataSources", typeof (DataSources));

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']/method[@name='getLastTrackEvent' and count(parameter)=0]"
		public unsafe long LastTrackEvent {
			// Getter and setter each carry their own Register attribute and bind to the separate
			// Java methods getLastTrackEvent and setLastTrackEvent. There is no managed backing
			// field, so every read crosses into Java.
			[Register ("getLastTrackEvent", "()J", "")]
			get {
				// Descriptor ()J means no arguments and a Java long result. A Java long maps to a
				// .NET long with the same signed 64-bit range.
				const string __id = "getLastTrackEvent.()J";
				// Plain virtual call on the wrapped Java object without a threshold check. The
				// null argument pointer matches the empty parameter list.
				return _members.InstanceMethods.InvokeAbstractInt64Method (__id, this, null);
			}
			// Setter bound to the Java method with descriptor (J)V: one long in, nothing out.
			[Register ("setLastTrackEvent", "(J)V", "")]
			set {
				// Identifies the Java setter by name plus signature.
				const string __id = "setLastTrackEvent.(J)V";
				// One jlong slot on the stack for the single parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The value is passed unchanged, so any 64-bit value reaches Java, including zero
				// and negatives. This binding applies no range check.
				__args [0] = new JniArgumentValue (value);
				// Void Java call. Nothing comes back, and any validation the Java setter does is
				// all the checking this property gets.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']/method[@name='getMinutesBetweenSessionId' and count(parameter)=0]"
		public unsafe long MinutesBetweenSessionId {
			// Bound to getMinutesBetweenSessionId. Like LastTrackEvent, it keeps no managed copy.
			[Register ("getMinutesBetweenSessionId", "()J", "")]
			get {
				// ()J: no arguments, long result.
				const string __id = "getMinutesBetweenSessionId.()J";
				// Each read asks Java again. For example, after setting 30, the next get returns
				// whatever getMinutesBetweenSessionId reports and not a value cached here.
				return _members.InstanceMethods.InvokeAbstractInt64Method (__id, this, null);
			}
			// Bound to setMinutesBetweenSessionId with descriptor (J)V.
			[Register ("setMinutesBetweenSessionId", "(J)V", "")]
			set {
				const string __id = "setMinutesBetweenSessionId.(J)V";
				// Single-slot stack buffer for the long argument.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passes the managed long unchanged as a jlong.
				__args [0] = new JniArgumentValue (value);
				// Void call into the Java setter on this object.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']/method[@name='getPersistentDataSources' and count(parameter)=0]"
		public unsafe ISharedPreferences PersistentDataSources {
			// Read-only: only a Java getter is bound, so there is no setter to assign a different
			// preferences object.
			[Register ("getPersistentDataSources", "()Landroid/content/SharedPreferences;", "")]
			get {
				// Descriptor returning android.content.SharedPreferences, which is the interface
				// that ISharedPreferences binds.
				const string __id = "getPersistentDataSources.()Landroid/content/SharedPreferences;";
				// GetObject wraps the returned local reference in an ISharedPreferences peer and
				// takes ownership of it because of TransferLocalRef. A null Java result gives null
				// instead of a wrapper.
				return global::Java.Lang.Object.GetObject<global::Android.Content.ISharedPreferences> (_members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']/method[@name='getVisitorId' and count(parameter)=0]"
		public unsafe string VisitorId {
			// Unrelated to the Key.VisitorId constant of the same name. That one is a fixed key
			// string, while this one asks the Java object for a value on every read.
			[Register ("getVisitorId", "()Ljava/lang/String;", "")]
			get {
				// ()Ljava/lang/String;: no arguments, String result.
				const string __id = "getVisitorId.()Ljava/lang/String;";
				// GetString copies the Java string into a .NET string and deletes the returned
				// local reference. A null result stays null.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']/method[@name='getVolatileDataSources' and count(parameter)=0]"
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> VolatileDataSources {
			// Bound to getVolatileDataSources, which returns a java.util.Map. It is read-only,
			// since no setter is bound.
			[Register ("getVolatileDataSources", "()Ljava/util/Map;", "")]
			get {
				// Descriptor names only the raw Map type. The string keys and Java.Lang.Object
				// values are the binding's view of it, not something JNI checks.
				const string __id = "getVolatileDataSources.()Ljava/util/Map;";
				// FromJniHandle wraps the returned Map as an IDictionary with string keys and Java
				// object values. Ownership of the local reference passes to the wrapper, and a
				// null map gives null.
				return global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (_members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.library']/class[@name='DataSources']/method[@name='refreshSessionIdIfNeeded' and count(parameter)=0]"
		[Register ("refreshSessionIdIfNeeded", "()V", "")]
		public unsafe void RefreshSessionIdIfNeeded ()
		{
			// Descriptor ()V: no arguments and no result. Any session change happens on the Java
			// side.
			const string __id = "refreshSessionIdIfNeeded.()V";
			// Plain virtual call with a null argument pointer. The managed side sees no outcome
			// except an exception raised from Java.
			_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, null);
		}

	}
}
