/*
 * Binds a Java settings object that holds a Long delay, three string lists, two integer font
 * sizes, three boolean flags and a JSON export. Each getter calls the matching Java getter through
 * _members and converts the result: a Java ArrayList becomes a JavaList<string>, a java.lang.Long
 * becomes a nullable Long, and a Java string becomes a managed string. Each getter also has a
 * cached delegate and a static n_ method. When Java calls that getter on a managed subclass, the
 * managed override supplies the value, and it is converted back to a Java object. An instance
 * either wraps an existing Java object or builds a new one from a Long plus one or two string
 * lists.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Inflater = Android.Views.LayoutInflater;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.Text;
using Debug = System.Diagnostics.Debug;
using Object = Java.Lang.Object;
using String = System.String;

namespace Obvetra.Digital.Mobilesdk;



// Metadata.xml XPath class reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormConfigurations']"
[global::Android.Runtime.Register("com/obvetra/digital/mobilesdk/FormConfigurations", DoNotGenerateAcw=true)]
public partial class FormConfigurations : global::Java.Lang.Object {
	/// <summary>
	/// Per-class lookup table. Every id string below is resolved against it, so a misspelled name
	/// or signature fails only when that member is first used.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/FormConfigurations", typeof (FormConfigurations));

	/// <summary>
	/// JNI class handle for this type. It hides the inherited class_ref.
	/// </summary>
	internal new static IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	/// <summary>
	/// Supplies this class's lookup table to the base Java.Lang.Object code.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// ThresholdClass and ThresholdType identify the declaring Java class and managed type. The
	/// runtime uses them to tell this wrapper apart from a managed subclass.
	/// </summary>
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	protected override IntPtr ThresholdClass {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	protected override global::System.Type ThresholdType {
		get {
			return _members.ManagedPeerType;
		}
	}

	/// <summary>
	/// Wraps a Java object that already exists, with no Java constructor run.
	/// </summary>
	protected FormConfigurations (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	/// <summary>
	/// Builds a new Java object from a Long and one string list. The base constructor gets
	/// IntPtr.Zero, so the peer has no handle until the Java object exists.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register (".ctor", "(Ljava/lang/Long;Ljava/util/ArrayList;)V", "")]
	protected unsafe FormConfigurations (global::Java.Lang.Long? p0, global::System.Collections.Generic.IList<string?>? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// A non-zero handle means a Java object is already bound to this peer, as when
		// construction began on the Java side. In that case no second Java object is created.
		if (Handle != IntPtr.Zero)
			return;

		// Copies the managed list into a local Java ArrayList reference. The finally block
		// releases it whether or not construction succeeds.
		IntPtr native_p1 = global::Android.Runtime.JavaList<string?>.ToLocalJniHandle (p1);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			// A null Long reaches the Java constructor as a null reference.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (native_p1);
			// Allocates the Java object for the runtime type, which may be a managed subclass. The
			// handle is attached before FinishCreateInstance runs the Java constructor, so any
			// callback made from that constructor finds this peer.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/Long;Ljava/util/ArrayList;)V", this.GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/Long;Ljava/util/ArrayList;)V", this, __args);
		} finally {
			// Only the temporary list reference is deleted here. The KeepAlive calls keep the
			// managed arguments reachable until JNI has finished with their handles.
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
			GC.KeepAlive (p0);
			GC.KeepAlive (p1);
		}
	}

	/// <summary>
	/// Same steps as the two-argument constructor, plus a second string list. The second list gets
	/// its own local ArrayList reference and its own release.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register (".ctor", "(Ljava/lang/Long;Ljava/util/ArrayList;Ljava/util/ArrayList;)V", "")]
	protected unsafe FormConfigurations (global::Java.Lang.Long? p0, global::System.Collections.Generic.IList<string?>? p1, global::System.Collections.Generic.IList<string?>? p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		if (Handle != IntPtr.Zero)
			return;

		IntPtr native_p1 = global::Android.Runtime.JavaList<string?>.ToLocalJniHandle (p1);
		IntPtr native_p2 = global::Android.Runtime.JavaList<string?>.ToLocalJniHandle (p2);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (native_p1);
			__args [2] = new JniArgumentValue (native_p2);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/Long;Ljava/util/ArrayList;Ljava/util/ArrayList;)V", this.GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/Long;Ljava/util/ArrayList;Ljava/util/ArrayList;)V", this, __args);
		} finally {
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p2);
			GC.KeepAlive (p0);
			GC.KeepAlive (p1);
			GC.KeepAlive (p2);
		}
	}

	/// <summary>
	/// Delegate for Java callbacks into getFeedbackPayloadExcludedTypes, built on the first
	/// request. Each getter below follows the same cached-delegate pattern.
	/// </summary>
	static Delegate cb_getFeedbackPayloadExcludedTypes;
	static Delegate GetGetFeedbackPayloadExcludedTypesHandler ()
	{
		if (cb_getFeedbackPayloadExcludedTypes == null)
			cb_getFeedbackPayloadExcludedTypes = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFeedbackPayloadExcludedTypes);
		return cb_getFeedbackPayloadExcludedTypes;
	}

	/// <summary>
	/// When Java asks a managed subclass for the excluded types, the managed list is turned into a
	/// new local ArrayList reference, which Java receives as the return value.
	/// </summary>
	static IntPtr n_GetFeedbackPayloadExcludedTypes (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return global::Android.Runtime.JavaList<string?>.ToLocalJniHandle (__this.FeedbackPayloadExcludedTypes);
	}

	/// <summary>
	/// Calls the Java getter and takes over the returned local reference. FromJniHandle with
	/// TransferLocalRef wraps the ArrayList as an IList&lt;string&gt; without leaking that
	/// reference. The nullable return type allows for a Java null.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	protected virtual unsafe global::System.Collections.Generic.IList<string?>? FeedbackPayloadExcludedTypes {
		[Register ("getFeedbackPayloadExcludedTypes", "()Ljava/util/ArrayList;", "GetGetFeedbackPayloadExcludedTypesHandler")]
		get {
			const string __id = "getFeedbackPayloadExcludedTypes.()Ljava/util/ArrayList;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Android.Runtime.JavaList<string?>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate cb_getFeedbackPayloadTypes;
	static Delegate GetGetFeedbackPayloadTypesHandler ()
	{
		if (cb_getFeedbackPayloadTypes == null)
			cb_getFeedbackPayloadTypes = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFeedbackPayloadTypes);
		return cb_getFeedbackPayloadTypes;
	}

	/// <summary>
	/// Same conversion as n_GetFeedbackPayloadExcludedTypes, applied to the managed
	/// FeedbackPayloadTypes list.
	/// </summary>
	static IntPtr n_GetFeedbackPayloadTypes (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return global::Android.Runtime.JavaList<string?>.ToLocalJniHandle (__this.FeedbackPayloadTypes);
	}

	/// <summary>
	/// Reads getFeedbackPayloadTypes in the same way as FeedbackPayloadExcludedTypes. Each access
	/// makes a fresh JNI call.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	protected virtual unsafe global::System.Collections.Generic.IList<string?>? FeedbackPayloadTypes {
		[Register ("getFeedbackPayloadTypes", "()Ljava/util/ArrayList;", "GetGetFeedbackPayloadTypesHandler")]
		get {
			const string __id = "getFeedbackPayloadTypes.()Ljava/util/ArrayList;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Android.Runtime.JavaList<string?>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	/// <summary>
	/// The boolean getters below need no conversion, because a JNI boolean maps straight to a C#
	/// bool in both directions.
	/// </summary>
	static Delegate cb_isInheritOrientation;
	static Delegate GetIsInheritOrientationHandler ()
	{
		if (cb_isInheritOrientation == null)
			cb_isInheritOrientation = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsInheritOrientation);
		return cb_isInheritOrientation;
	}

	static bool n_IsInheritOrientation (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.IsInheritOrientation;
	}

	/// <summary>
	/// Protected, so only subclasses can read it from C#. Java callers still reach a managed
	/// override through n_IsInheritOrientation.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	protected virtual unsafe bool IsInheritOrientation {
		[Register ("isInheritOrientation", "()Z", "GetIsInheritOrientationHandler")]
		get {
			const string __id = "isInheritOrientation.()Z";
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		}
	}

	static Delegate cb_isPinchGestureEnabled;
	static Delegate GetIsPinchGestureEnabledHandler ()
	{
		if (cb_isPinchGestureEnabled == null)
			cb_isPinchGestureEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsPinchGestureEnabled);
		return cb_isPinchGestureEnabled;
	}

	static bool n_IsPinchGestureEnabled (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.IsPinchGestureEnabled;
	}

	/// <summary>
	/// Public, unlike the orientation and vuln flags, so any C# caller can read this flag.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	public virtual unsafe bool IsPinchGestureEnabled {
		[Register ("isPinchGestureEnabled", "()Z", "GetIsPinchGestureEnabledHandler")]
		get {
			const string __id = "isPinchGestureEnabled.()Z";
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		}
	}

	static Delegate cb_isVulnEnabled;
	static Delegate GetIsVulnEnabledHandler ()
	{
		if (cb_isVulnEnabled == null)
			cb_isVulnEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsVulnEnabled);
		return cb_isVulnEnabled;
	}

	static bool n_IsVulnEnabled (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.IsVulnEnabled;
	}

	/// <summary>
	/// Reads isVulnEnabled through a virtual call. A managed subclass override therefore replaces
	/// the Java value for C# callers, and for Java callers through n_IsVulnEnabled.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	protected virtual unsafe bool IsVulnEnabled {
		[Register ("isVulnEnabled", "()Z", "GetIsVulnEnabledHandler")]
		get {
			const string __id = "isVulnEnabled.()Z";
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		}
	}

	static Delegate cb_getLoadFormIndicatorDelay;
	static Delegate GetGetLoadFormIndicatorDelayHandler ()
	{
		if (cb_getLoadFormIndicatorDelay == null)
			cb_getLoadFormIndicatorDelay = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetLoadFormIndicatorDelay);
		return cb_getLoadFormIndicatorDelay;
	}

	/// <summary>
	/// Returns the managed Long as a new local reference for Java. A null delay becomes a Java
	/// null.
	/// </summary>
	static IntPtr n_GetLoadFormIndicatorDelay (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.ToLocalJniHandle (__this.LoadFormIndicatorDelay);
	}

	/// <summary>
	/// The delay is a boxed java.lang.Long, so it can be null and callers must check before reading
	/// it. GetObject with TransferLocalRef takes over the returned reference.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	protected virtual unsafe global::Java.Lang.Long? LoadFormIndicatorDelay {
		[Register ("getLoadFormIndicatorDelay", "()Ljava/lang/Long;", "GetGetLoadFormIndicatorDelayHandler")]
		get {
			const string __id = "getLoadFormIndicatorDelay.()Ljava/lang/Long;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Long> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate cb_getMaxFontSize;
	static Delegate GetGetMaxFontSizeHandler ()
	{
		if (cb_getMaxFontSize == null)
			cb_getMaxFontSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetMaxFontSize);
		return cb_getMaxFontSize;
	}

	/// <summary>
	/// A Java int maps directly to a C# int, so the managed value goes back unchanged.
	/// </summary>
	static int n_GetMaxFontSize (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.MaxFontSize;
	}

	/// <summary>
	/// Read from Java on every access. Nothing here caches the value or checks it against
	/// MinFontSize.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	public virtual unsafe int MaxFontSize {
		[Register ("getMaxFontSize", "()I", "GetGetMaxFontSizeHandler")]
		get {
			const string __id = "getMaxFontSize.()I";
			var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			return __rm;
		}
	}

	static Delegate cb_getMinFontSize;
	static Delegate GetGetMinFontSizeHandler ()
	{
		if (cb_getMinFontSize == null)
			cb_getMinFontSize = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetMinFontSize);
		return cb_getMinFontSize;
	}

	static int n_GetMinFontSize (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.MinFontSize;
	}

	/// <summary>
	/// Counterpart of MaxFontSize, fetched the same way through getMinFontSize.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	public virtual unsafe int MinFontSize {
		[Register ("getMinFontSize", "()I", "GetGetMinFontSizeHandler")]
		get {
			const string __id = "getMinFontSize.()I";
			var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			return __rm;
		}
	}

	static Delegate cb_getRedirectLinks;
	static Delegate GetGetRedirectLinksHandler ()
	{
		if (cb_getRedirectLinks == null)
			cb_getRedirectLinks = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetRedirectLinks);
		return cb_getRedirectLinks;
	}

	/// <summary>
	/// Converts the managed RedirectLinks list into a new local ArrayList reference for the Java
	/// caller.
	/// </summary>
	static IntPtr n_GetRedirectLinks (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return global::Android.Runtime.JavaList<string?>.ToLocalJniHandle (__this.RedirectLinks);
	}

	/// <summary>
	/// Public string list from getRedirectLinks, wrapped the same way as the feedback type lists.
	/// Each read makes a new JNI call.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	public virtual unsafe global::System.Collections.Generic.IList<string?>? RedirectLinks {
		[Register ("getRedirectLinks", "()Ljava/util/ArrayList;", "GetGetRedirectLinksHandler")]
		get {
			const string __id = "getRedirectLinks.()Ljava/util/ArrayList;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return global::Android.Runtime.JavaList<string?>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}
	}

	static Delegate cb_toJsonString;
	static Delegate GetToJsonStringHandler ()
	{
		if (cb_toJsonString == null)
			cb_toJsonString = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ToJsonString);
		return cb_toJsonString;
	}

	/// <summary>
	/// Turns the managed override's string into a new Java string reference for the Java caller.
	/// </summary>
	static IntPtr n_ToJsonString (IntPtr jnienv, IntPtr native__this)
	{
		global::Obvetra.Digital.Mobilesdk.FormConfigurations __this = global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormConfigurations> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return JNIEnv.NewString (__this.ToJsonString ());
	}

	/// <summary>
	/// Calls the Java toJsonString and converts the result with GetString, which also releases the
	/// returned local reference. A Java null comes back as null.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("toJsonString", "()Ljava/lang/String;", "GetToJsonStringHandler")]
	protected virtual unsafe string? ToJsonString ()
	{
		const string __id = "toJsonString.()Ljava/lang/String;";
		var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
		return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
	}

}
