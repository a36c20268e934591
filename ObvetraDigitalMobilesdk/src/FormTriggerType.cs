/*
 * Binds a Java enum whose constants are the lowercase Java fields code and mobileInvitation,
 * exposed as the properties Code and MobileInvitation. The constant properties fetch their static
 * field on each read. ValueOf and Values use the standard Java enum methods, and FromString passes
 * a string to the Java fromString method. All Java access goes through the shared _members table,
 * keyed by name and JNI signature. The constructor is internal, so the only wrappers are built
 * around existing Java constants.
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



// Metadata.xml XPath class reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormTriggerType']"
[global::Android.Runtime.Register("com/obvetra/digital/mobilesdk/FormTriggerType", DoNotGenerateAcw=true)]
public sealed partial class FormTriggerType : global::Java.Lang.Enum {

	// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormTriggerType']/field[@name='code']"
	[Register ("code")]
	public static global::Obvetra.Digital.Mobilesdk.FormTriggerType Code {
		// The lookup uses the Java field name code in lowercase. JNI field lookup is
		// case-sensitive, so writing CODE here would not find the field.
		get {
			const string __id = "code.Lcom/obvetra/digital/mobilesdk/FormTriggerType;";
			var __v = _members.StaticFields.GetObjectValue (__id);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormTriggerType> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormTriggerType']/field[@name='mobileInvitation']"
	[Register ("mobileInvitation")]
	public static global::Obvetra.Digital.Mobilesdk.FormTriggerType MobileInvitation {
		// Reads mobileInvitation the same way. The wrapper takes over the local reference returned
		// for the field.
		get {
			const string __id = "mobileInvitation.Lcom/obvetra/digital/mobilesdk/FormTriggerType;";
			var __v = _members.StaticFields.GetObjectValue (__id);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormTriggerType> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
		}
	}

	/// <summary>
	/// Lookup table for the fields and static methods of this enum.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/FormTriggerType", typeof (FormTriggerType));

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
	/// Internal, so C# code cannot create new members of this enum.
	/// </summary>
	internal FormTriggerType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormTriggerType']/method[@name='fromString' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("fromString", "(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/FormTriggerType;", "")]
	static unsafe global::Obvetra.Digital.Mobilesdk.FormTriggerType FromString (string? p0)
	{
		// FromString has no access modifier, so it is private to this class. It converts the
		// argument to a Java string, passes it to the Java fromString method and wraps the
		// constant that comes back. The finally block deletes the local string reference whether
		// or not Java throws.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			var __rm = _members.StaticMethods.InvokeObjectMethod ("fromString.(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/FormTriggerType;", __args);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormTriggerType> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormTriggerType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("valueOf", "(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/FormTriggerType;", "")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.FormTriggerType ValueOf (string? p0)
	{
		// Unlike FromString, this is Java's built-in enum lookup and needs the exact constant
		// name. For example, "mobileInvitation" matches, while "MobileInvitation" makes Java throw
		// IllegalArgumentException.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/FormTriggerType;", __args);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.FormTriggerType> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		} finally {
			// Runs after the lookup returns or throws, so the temporary Java string never outlives
			// the call.
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='FormTriggerType']/method[@name='values' and count(parameter)=0]"
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067:UnrecognizedReflectionPattern",
	                Justification = "https://github.com/dotnet/linker/issues/2979 Conditional dependency size optimization is not effective in Java.Interop.JniPeerMembers")]
	[Register ("values", "()[Lcom/obvetra/digital/mobilesdk/FormTriggerType;", "")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.FormTriggerType[] Values ()
	{
		// Each call gets a new Java array from values(). It is converted into a managed array, in
		// the order Java declares the constants.
		const string __id = "values.()[Lcom/obvetra/digital/mobilesdk/FormTriggerType;";
		var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
		return (global::Obvetra.Digital.Mobilesdk.FormTriggerType[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Obvetra.Digital.Mobilesdk.FormTriggerType));
	}

}
