/*
 * Binds a Java enum with the constants CODE and NOTIFICATION as a sealed managed class. Each
 * constant property reads its static Java field on every access and wraps the returned object.
 * ValueOf and Values call the standard Java enum lookup methods through the shared _members table.
 * Java enum constants are single instances, so the wrappers from all these paths point at the same
 * Java objects.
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
using Debug = System.Diagnostics.Debug;
using Object = Java.Lang.Object;
using String = System.String;

namespace Obvetra.Digital.Mobilesdk;



// Metadata.xml XPath class reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormDisplayType']"
[global::Android.Runtime.Register("com/obvetra/digital/mobilesdk/FormDisplayType", DoNotGenerateAcw=true)]
public sealed partial class FormDisplayType : global::Java.Lang.Enum {

	// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormDisplayType']/field[@name='CODE']"
	[Register ("CODE")]
	public static global::Obvetra.Digital.Mobilesdk.FormDisplayType Code {
		// Reads the static CODE field on every access rather than caching it. TransferLocalRef
		// hands the field's local reference to the wrapper. The ! relies on a Java enum constant
		// never being null.
		get {
			const string __id = "CODE.Lcom/obvetra/digital/mobilesdk/FormDisplayType;";
			var __v = _members.StaticFields.GetObjectValue (__id);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormDisplayType> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormDisplayType']/field[@name='NOTIFICATION']"
	[Register ("NOTIFICATION")]
	public static global::Obvetra.Digital.Mobilesdk.FormDisplayType Notification {
		// Same lookup for NOTIFICATION. The name inside the id string must match the Java field
		// exactly, including case.
		get {
			const string __id = "NOTIFICATION.Lcom/obvetra/digital/mobilesdk/FormDisplayType;";
			var __v = _members.StaticFields.GetObjectValue (__id);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormDisplayType> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}

	/// <summary>
	/// Lookup table shared by the constant properties and the static methods below.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/FormDisplayType", typeof (FormDisplayType));

	/// <summary>
	/// JNI class handle for this enum type.
	/// </summary>
	internal new static IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	/// <summary>
	/// Supplies this enum's lookup table to the base Java.Lang.Enum code.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	/// <summary>
	/// ThresholdClass and ThresholdType identify the declaring Java class and managed type for the
	/// runtime's dispatch checks.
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
	/// Internal, so only the binding runtime wraps Java constants, and C# code cannot create new
	/// members of this enum.
	/// </summary>
	internal FormDisplayType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormDisplayType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("valueOf", "(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/FormDisplayType;", "")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.FormDisplayType ValueOf (string? p0)
	{
		// Converts the name into a Java string. The finally block deletes it even when valueOf
		// throws.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			// Java's valueOf needs the exact constant name. For example, "CODE" returns the CODE
			// constant, while "code" matches nothing and Java throws IllegalArgumentException,
			// which surfaces as a managed exception.
			var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/FormDisplayType;", __args);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormDisplayType> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormDisplayType']/method[@name='values' and count(parameter)=0]"
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("values", "()[Lcom/obvetra/digital/mobilesdk/FormDisplayType;", "")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.FormDisplayType[] Values ()
	{
		// Java's values() returns a new array on each call. GetArray converts it into a managed
		// array of wrappers, in the order Java declares the constants.
		const string __id = "values.()[Lcom/obvetra/digital/mobilesdk/FormDisplayType;";
		var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
		return (global::Obvetra.Digital.Mobilesdk.FormDisplayType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Obvetra.Digital.Mobilesdk.FormDisplayType));
	}

}
