/*
 * Lets managed code work with two Java types over JNI. ITimedEventsInvoker wraps a Java object
 * that implements the timed-events interface and forwards each ITimedEvents call to it.
 * ConsentCategory exposes a Java enum's constants, its value string and its companion helpers. For
 * calls from managed code into Java, each invoker method looks up its method ID once, turns
 * managed arguments into local JNI references, calls through JNI, wraps any returned object and
 * deletes the local references it made. For calls from Java into managed code, a static
 * Get...Handler builds and caches a delegate to an n_ method, which rebuilds the managed peer and
 * arguments from raw handles and calls the interface member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using System.CodeDom.Compiler;
using Com.Tealium.Core.Events;
using Com.Tealium.Core.Validation;
using Com.Tealium.Core.Consent;
using Org.Json;
namespace Com.Tealium.Core.Events {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='TimedEvents']"
	[Register ("com/tealium/core/events/TimedEvents", DoNotGenerateAcw=true)]
	internal class ITimedEventsInvoker : Java.Lang.Object, ITimedEvents {
		/// <summary>
		/// Cached JNI method IDs, one per interface method. Each starts as IntPtr.Zero, is filled
		/// by GetMethodID on the first call of its method, and is then reused. They are per
		/// instance because they are looked up against this instance's class_ref rather than a
		/// shared class.
		/// </summary>
		IntPtr id_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_;
		IntPtr id_cancelTimedEvent_Ljava_lang_String_;
		IntPtr id_removeEventTrigger_Ljava_lang_String_;
		IntPtr id_startTimedEvent_Ljava_lang_String_Ljava_util_Map_;
		IntPtr id_stopTimedEvent_Ljava_lang_String_;

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='TimedEvents']/method[@name='addEventTrigger' and count(parameter)=1 and parameter[1][@type='com.tealium.core.events.EventTrigger...']]"
		[Register ("addEventTrigger", "([Lcom/tealium/core/events/EventTrigger;)V", "GetAddEventTrigger_arrayLcom_tealium_core_events_EventTrigger_Handler")]
		public unsafe void AddEventTrigger (params IEventTrigger[]? trigger)
		{
			// Lazily resolves the method ID against this object's runtime class. The JNI signature
			// string must match the Java declaration exactly or the lookup fails.
			if (id_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_ == IntPtr.Zero)
				id_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_ = JNIEnv.GetMethodID (class_ref, "addEventTrigger", "([Lcom/tealium/core/events/EventTrigger;)V");
			// Copies the managed array into a new Java array local reference. Because the
			// parameter is params, calling AddEventTrigger() with no arguments passes an empty
			// array, not null.
			IntPtr native_trigger = JNIEnv.NewArray (trigger);
			// A one-slot argument buffer on the stack, valid only while this call runs.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_trigger);
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_, __args);
			// After the Java call returns, elements the Java side changed are copied back into the
			// caller's managed array, and only then is the local reference freed. When trigger is
			// null, neither step runs.
			if (trigger != null) {
				JNIEnv.CopyArray (native_trigger, trigger);
				JNIEnv.DeleteLocalRef (native_trigger);
			}
		}

		/// <summary>
		/// Cached delegate for Java-to-managed calls of addEventTrigger. It is null until the
		/// handler getter first runs, and the same delegate is handed out on every later request.
		/// </summary>
		static Delegate? cb_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_;
#pragma warning disable 0169
		/// <summary>
		/// Returns the native callback named in the Register attribute above. The _JniMarshal_PPL_V
		/// cast fixes its shape as JNI env, this and one reference argument, returning void.
		/// </summary>
		static unsafe Delegate GetAddEventTrigger_arrayLcom_tealium_core_events_EventTrigger_Handler ()
		{
			if (cb_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_ == null)
				cb_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddEventTrigger_arrayLcom_tealium_core_events_EventTrigger_);
			return cb_addEventTrigger_arrayLcom_tealium_core_events_EventTrigger_;
		}

		/// <summary>
		/// Entry point when Java calls addEventTrigger on a managed implementation. It fetches the
		/// managed peer for native__this, converts the Java array to a managed IEventTrigger array,
		/// calls the interface method, then writes possibly changed elements back into the Java
		/// array. DoNotTransfer is used because JNI still owns both incoming references.
		/// </summary>
		static unsafe void n_AddEventTrigger_arrayLcom_tealium_core_events_EventTrigger_ (IntPtr jnienv, IntPtr native__this, IntPtr native_trigger)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.ITimedEvents> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var trigger = (Com.Tealium.Core.Events.IEventTrigger[]?) JNIEnv.GetArray (native_trigger, JniHandleOwnership.DoNotTransfer, typeof (Com.Tealium.Core.Events.IEventTrigger));
			__this.AddEventTrigger (trigger!);
			if (trigger != null) {
				JNIEnv.CopyArray (trigger, native_trigger);
			}
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='TimedEvents']/method[@name='cancelTimedEvent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("cancelTimedEvent", "(Ljava/lang/String;)V", "GetCancelTimedEvent_Ljava_lang_String_Handler")]
		public unsafe void CancelTimedEvent (string? name)
		{
			// Resolved once per instance on first use, like the other cached IDs.
			if (id_cancelTimedEvent_Ljava_lang_String_ == IntPtr.Zero)
				id_cancelTimedEvent_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "cancelTimedEvent", "(Ljava/lang/String;)V");
			// Creates a Java string local reference. Nothing keeps it after the call, so it is
			// deleted straight after CallVoidMethod.
			IntPtr native_name = JNIEnv.NewString (name);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_name);
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_cancelTimedEvent_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_name);
		}

		/// <summary>
		/// Delegate cache for Java-to-managed cancelTimedEvent calls, filled on first request by
		/// the getter below.
		/// </summary>
		static Delegate? cb_cancelTimedEvent_Ljava_lang_String_;
#pragma warning disable 0169
		static unsafe Delegate GetCancelTimedEvent_Ljava_lang_String_Handler ()
		{
			if (cb_cancelTimedEvent_Ljava_lang_String_ == null)
				cb_cancelTimedEvent_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_CancelTimedEvent_Ljava_lang_String_);
			return cb_cancelTimedEvent_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for cancelTimedEvent. The Java string is read into a managed string
		/// without taking ownership of its reference, then passed to the managed implementation.
		/// </summary>
		static unsafe void n_CancelTimedEvent_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.ITimedEvents> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			__this.CancelTimedEvent (name!);
		}
#pragma warning restore 0169

		/// <summary>
		/// JNI class reference for the declared Java interface, taken from the shared member table.
		/// Validate checks incoming handles against it, whereas the instance field class_ref holds
		/// the wrapped object's concrete runtime class.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the shared member table to the base Java.Lang.Object machinery so its lookups use
		/// this interface's Java type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Uses this instance's runtime class reference, so base-class calls resolve against the
		/// actual class of the wrapped object.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// The managed type registered in the member table, which is ITimedEventsInvoker.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='TimedEvents']/method[@name='removeEventTrigger' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("removeEventTrigger", "(Ljava/lang/String;)V", "GetRemoveEventTrigger_Ljava_lang_String_Handler")]
		public unsafe void RemoveEventTrigger (string? name)
		{
			// Lazily resolved on the first RemoveEventTrigger call for this instance.
			if (id_removeEventTrigger_Ljava_lang_String_ == IntPtr.Zero)
				id_removeEventTrigger_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "removeEventTrigger", "(Ljava/lang/String;)V");
			// The string reference lives only for this call and is deleted once Java returns.
			IntPtr native_name = JNIEnv.NewString (name);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_name);
			JNIEnv.CallVoidMethod  (((global::Java.Lang.Object) this).Handle, id_removeEventTrigger_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_name);
		}

		/// <summary>
		/// Delegate cache for Java-to-managed removeEventTrigger calls.
		/// </summary>
		static Delegate? cb_removeEventTrigger_Ljava_lang_String_;
#pragma warning disable 0169
		static unsafe Delegate GetRemoveEventTrigger_Ljava_lang_String_Handler ()
		{
			if (cb_removeEventTrigger_Ljava_lang_String_ == null)
				cb_removeEventTrigger_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveEventTrigger_Ljava_lang_String_);
			return cb_removeEventTrigger_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for removeEventTrigger. It borrows the Java string without owning
		/// it and forwards the managed copy to the managed implementation.
		/// </summary>
		static unsafe void n_RemoveEventTrigger_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.ITimedEvents> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			__this.RemoveEventTrigger (name!);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='TimedEvents']/method[@name='startTimedEvent' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.util.Map']]"
		[Register ("startTimedEvent", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/Long;", "GetStartTimedEvent_Ljava_lang_String_Ljava_util_Map_Handler")]
		public unsafe Java.Lang.Long? StartTimedEvent (string? name, global::System.Collections.Generic.IDictionary<string, Java.Lang.Object>? data)
		{
			// The cached ID carries the full signature, including the java.lang.Long return type.
			// A mismatch there would fail the lookup.
			if (id_startTimedEvent_Ljava_lang_String_Ljava_util_Map_ == IntPtr.Zero)
				id_startTimedEvent_Ljava_lang_String_Ljava_util_Map_ = JNIEnv.GetMethodID (class_ref, "startTimedEvent", "(Ljava/lang/String;Ljava/util/Map;)Ljava/lang/Long;");
			IntPtr native_name = JNIEnv.NewString (name);
			// Builds a java.util.Map local reference from the managed dictionary so Java receives
			// a real Map.
			IntPtr native_data = JavaDictionary<string, Java.Lang.Object>.ToLocalJniHandle (data);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_name);
			__args [1] = new JValue (native_data);
			// The returned java.lang.Long local reference goes to GetObject with TransferLocalRef,
			// so the wrapper adopts it and no separate delete is needed. A null Java result yields
			// a null managed value.
			Java.Lang.Long? __ret = global::Java.Lang.Object.GetObject<Java.Lang.Long> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_startTimedEvent_Ljava_lang_String_Ljava_util_Map_, __args), JniHandleOwnership.TransferLocalRef);
			// Both argument references are released only after the call returns, since Java may
			// read them until then.
			JNIEnv.DeleteLocalRef (native_name);
			JNIEnv.DeleteLocalRef (native_data);
			return __ret;
		}

		/// <summary>
		/// Delegate cache for Java-to-managed startTimedEvent calls.
		/// </summary>
		static Delegate? cb_startTimedEvent_Ljava_lang_String_Ljava_util_Map_;
#pragma warning disable 0169
		/// <summary>
		/// _JniMarshal_PPLL_L means two reference arguments and a reference return, matching the
		/// name and Map parameters and the Long result.
		/// </summary>
		static unsafe Delegate GetStartTimedEvent_Ljava_lang_String_Ljava_util_Map_Handler ()
		{
			if (cb_startTimedEvent_Ljava_lang_String_Ljava_util_Map_ == null)
				cb_startTimedEvent_Ljava_lang_String_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_StartTimedEvent_Ljava_lang_String_Ljava_util_Map_);
			return cb_startTimedEvent_Ljava_lang_String_Ljava_util_Map_;
		}

		/// <summary>
		/// Java-to-managed path for startTimedEvent. It wraps the incoming Map as a JavaDictionary
		/// view without owning the reference, calls the managed implementation, and returns its
		/// Long as a new local reference for the Java caller.
		/// </summary>
		static unsafe IntPtr n_StartTimedEvent_Ljava_lang_String_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name, IntPtr native_data)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.ITimedEvents> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			var data = JavaDictionary<string, Java.Lang.Object>.FromJniHandle (native_data, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.StartTimedEvent (name!, data!));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.events']/interface[@name='TimedEvents']/method[@name='stopTimedEvent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("stopTimedEvent", "(Ljava/lang/String;)Ljava/lang/Long;", "GetStopTimedEvent_Ljava_lang_String_Handler")]
		public unsafe Java.Lang.Long? StopTimedEvent (string? name)
		{
			// Lazily resolved on the first StopTimedEvent call for this instance.
			if (id_stopTimedEvent_Ljava_lang_String_ == IntPtr.Zero)
				id_stopTimedEvent_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "stopTimedEvent", "(Ljava/lang/String;)Ljava/lang/Long;");
			IntPtr native_name = JNIEnv.NewString (name);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_name);
			// Adopts the returned Long reference, as in StartTimedEvent. Only the argument string
			// still needs an explicit delete.
			Java.Lang.Long? __ret = global::Java.Lang.Object.GetObject<Java.Lang.Long> (JNIEnv.CallObjectMethod  (((global::Java.Lang.Object) this).Handle, id_stopTimedEvent_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_name);
			return __ret;
		}

		/// <summary>
		/// Delegate cache for Java-to-managed stopTimedEvent calls.
		/// </summary>
		static Delegate? cb_stopTimedEvent_Ljava_lang_String_;
#pragma warning disable 0169
		static unsafe Delegate GetStopTimedEvent_Ljava_lang_String_Handler ()
		{
			if (cb_stopTimedEvent_Ljava_lang_String_ == null)
				cb_stopTimedEvent_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_StopTimedEvent_Ljava_lang_String_);
			return cb_stopTimedEvent_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for stopTimedEvent. It returns the managed result converted to a
		/// fresh local reference, or a zero handle when that result is null.
		/// </summary>
		static unsafe IntPtr n_StopTimedEvent_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Tealium.Core.Events.ITimedEvents> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.StopTimedEvent (name!));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Member table shared by all instances and the static properties. It binds the Java
		/// interface's JNI name to this managed type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/events/TimedEvents", typeof (ITimedEventsInvoker));

		/// <summary>
		/// Global reference to the wrapped object's runtime class. The constructor creates it so it
		/// outlives any single JNI frame, method-ID lookups use it, and Dispose releases it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed peer for a handle. The transfer argument decides whether the
		/// caller's reference is adopted.
		/// </summary>
		public static new ITimedEvents? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<ITimedEvents> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor, so a handle whose object does not implement the Java
		/// interface is refused with InvalidCastException before any wrapper is built.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.tealium.core.events.TimedEvents"));
			return handle;
		}

		/// <summary>
		/// Frees the class global reference before the base disposes the object handle. Resetting
		/// it to zero makes a repeated Dispose skip the delete.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Order matters here. The handle is validated, the base takes it under transfer, then the
		/// object's class is fetched as a local reference, promoted to a global one for class_ref,
		/// and the local reference is deleted.
		/// </summary>
		public ITimedEventsInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}
	}
} // namespace Com.Tealium.Core.Events
namespace Com.Tealium.Core.Consent {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']"
	[global::Android.Runtime.Register ("com/tealium/core/consent/ConsentCategory", DoNotGenerateAcw=true)]
	public sealed class ConsentCategory : global::Java.Lang.Enum {

		/// <summary>
		/// Each constant getter reads the static Java field by its name and JNI type string on
		/// every access, with no caching in this class. The returned local reference is adopted
		/// through TransferLocalRef.
		/// </summary>
		[Register ("AFFILIATES")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Affiliates {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("AFFILIATES.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("ANALYTICS")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Analytics {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("ANALYTICS.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("BIG_DATA")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory BigData {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("BIG_DATA.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("CDP")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Cdp {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("CDP.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("COOKIEMATCH")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Cookiematch {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("COOKIEMATCH.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("CRM")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Crm {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("CRM.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("DISPLAY_ADS")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory DisplayAds {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("DISPLAY_ADS.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("EMAIL")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Email {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("EMAIL.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("ENGAGEMENT")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Engagement {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("ENGAGEMENT.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("MISC")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Misc {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("MISC.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("MOBILE")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Mobile {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("MOBILE.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("MONITORING")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Monitoring {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("MONITORING.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("PERSONALIZATION")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Personalization {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("PERSONALIZATION.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("SEARCH")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Search {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("SEARCH.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("SOCIAL")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory Social {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (_members.StaticFields.GetObjectValue ("SOCIAL.Lcom/tealium/core/consent/ConsentCategory;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Reads the Kotlin companion object holding the enum's helper functions. The field type
		/// string must name the nested ConsentCategory$Companion class.
		/// </summary>
		[Register ("Companion")]
		public static global::Com.Tealium.Core.Consent.ConsentCategory.Companion CompanionInstance {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory.Companion> (_members.StaticFields.GetObjectValue ("Companion.Lcom/tealium/core/consent/ConsentCategory$Companion;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/method[@name='getValue' and count(parameter)=0]"
		public unsafe string? Value {
			// Calls getValue nonvirtually on this constant, so the Java class's own implementation
			// runs. GetString adopts the result reference and releases it after copying the text.
			[Register ("getValue", "()Ljava/lang/String;", "")]
			get {
				const string __id = "getValue.()Ljava/lang/String;";
				return JNIEnv.GetString (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Static class reference for the Java enum type, hiding the base class's member of the
		/// same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Used when wrapping an existing Java enum constant. The transfer argument decides whether
		/// the given reference is adopted.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE0060:Remove unused parameter", Justification = "Unused parameter exists to make this ctor unique from the public API ctor for subclassing purposes.")]
		internal ConsentCategory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Member table binding the Java enum's JNI name to this type. Field, instance-method and
		/// static-method lookups above all go through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/consent/ConsentCategory", typeof (ConsentCategory));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Unlike the invoker, ConsentCategory uses the declared enum class here rather than a
			// per-instance runtime class.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/tealium/core/consent/ConsentCategory;", "")]
		public static unsafe global::Com.Tealium.Core.Consent.ConsentCategory? ValueOf (string? value)
		{
			// Calls the enum's static valueOf with a Java string. For a standard Java enum the
			// match is exact, so "ANALYTICS" gives the Analytics constant while "analytics" makes
			// Java throw.
			const string __id = "valueOf.(Ljava/lang/String;)Lcom/tealium/core/consent/ConsentCategory;";
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// The finally block frees the argument string even when the Java call throws.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/tealium/core/consent/ConsentCategory;", "")]
		public static unsafe global::Com.Tealium.Core.Consent.ConsentCategory? []? Values ()
		{
			// Calls the static values(), which returns a Java array of the constants in
			// declaration order. The array reference is adopted and its elements are wrapped into
			// a new managed array.
			const string __id = "values.()[Lcom/tealium/core/consent/ConsentCategory;";
			return (global::Com.Tealium.Core.Consent.ConsentCategory? []?) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Tealium.Core.Consent.ConsentCategory));
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/class[@name='ConsentCategory.Companion']"
		[global::Android.Runtime.Register ("com/tealium/core/consent/ConsentCategory$Companion", DoNotGenerateAcw=true)]
		public sealed class Companion : global::Java.Lang.Object {

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/class[@name='ConsentCategory.Companion']/constructor[@name='ConsentCategory.Companion' and count(parameter)=1 and parameter[1][@type='kotlin.jvm.internal.DefaultConstructorMarker']]"
			[Register (".ctor", "(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", "")]
			public unsafe Companion (global::Kotlin.Jvm.Internal.DefaultConstructorMarker? _constructor_marker) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a handle is already set, the Java object exists and construction stops here.
				if (Handle != IntPtr.Zero)
					return;

				// Otherwise the Java constructor runs in two stages. StartCreateInstance allocates
				// the object, SetHandle binds it to this wrapper, then FinishCreateInstance runs
				// the constructor with the same arguments.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null marker is passed to Java as a null reference.
					__args [0] = new JniArgumentValue ((_constructor_marker == null) ? IntPtr.Zero : ((global::Java.Lang.Object) _constructor_marker).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lkotlin/jvm/internal/DefaultConstructorMarker;)V", this, __args);
				} finally {
					// Keeps the marker wrapper reachable until the JNI calls are over, so its
					// handle stays valid while in use.
					global::System.GC.KeepAlive (_constructor_marker);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/class[@name='ConsentCategory.Companion']/method[@name='getALL' and count(parameter)=0]"
			public unsafe global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.Consent.ConsentCategory> ALL {
				// Wraps the returned java.util.Set as a managed collection view backed by the Java
				// set, adopting the reference.
				[Register ("getALL", "()Ljava/util/Set;", "")]
				get {
					const string __id = "getALL.()Ljava/util/Set;";
					return global::Android.Runtime.JavaSet<global::Com.Tealium.Core.Consent.ConsentCategory>.FromJniHandle (_members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/class[@name='ConsentCategory.Companion']/method[@name='consentCategories' and count(parameter)=1 and parameter[1][@type='java.util.Set&lt;java.lang.String&gt;']]"
			[Register ("consentCategories", "(Ljava/util/Set;)Ljava/util/Set;", "")]
			public unsafe global::System.Collections.Generic.ICollection<global::Com.Tealium.Core.Consent.ConsentCategory> ConsentCategories (global::System.Collections.Generic.ICollection<string>? categories)
			{
				// Converts the string collection into a java.util.Set local reference, calls
				// consentCategories on this companion, and wraps the returned set of constants.
				const string __id = "consentCategories.(Ljava/util/Set;)Ljava/util/Set;";
				IntPtr native_categories = global::Android.Runtime.JavaSet<string>.ToLocalJniHandle (categories);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_categories);
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
					return global::Android.Runtime.JavaSet<global::Com.Tealium.Core.Consent.ConsentCategory>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Frees the argument set whether or not the call throws.
					JNIEnv.DeleteLocalRef (native_categories);
					// Keeps the managed collection reachable until the Java call has finished with
					// the set built from it.
					global::System.GC.KeepAlive (categories);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tealium.core.consent']/class[@name='ConsentCategory']/class[@name='ConsentCategory.Companion']/method[@name='consentCategory' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("consentCategory", "(Ljava/lang/String;)Lcom/tealium/core/consent/ConsentCategory;", "")]
			public unsafe global::Com.Tealium.Core.Consent.ConsentCategory? ConsentCategory (string? category)
			{
				// Single-name lookup on the companion. The Java string argument is always released
				// in the finally block, and a null Java result yields a null managed value.
				const string __id = "consentCategory.(Ljava/lang/String;)Lcom/tealium/core/consent/ConsentCategory;";
				IntPtr native_category = JNIEnv.NewString (category);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_category);
					var __rm = _members.InstanceMethods.InvokeNonvirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Tealium.Core.Consent.ConsentCategory> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_category);
				}
			}

			/// <summary>
			/// Member table for the nested companion class, which is separate from the enum's own
			/// table.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tealium/core/consent/ConsentCategory$Companion", typeof (Companion));
			/// <summary>
			/// Static class reference for the companion type, hiding the base member of the same
			/// name.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Used when wrapping an existing companion object, such as the one returned by
			/// CompanionInstance.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE0060:Remove unused parameter", Justification = "Unused parameter exists to make this ctor unique from the public API ctor for subclassing purposes.")]
			internal Companion (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Hands the companion's member table to the base machinery.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Resolves base-class calls against the declared companion class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed type registered for the companion, which is Companion.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

		}
	}
}
