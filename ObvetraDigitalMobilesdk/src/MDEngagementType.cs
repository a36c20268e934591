/*
 * Exposes the constants and static lookups of a Java enum to managed code. AppRating and Form read
 * Java static fields. ValueOf and FromString send a name string to Java static methods, and Values
 * turns the Java array of constants into a managed array. All of these go through the shared
 * _members table for the enum's class.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Obvetra.Digital.Mobilesdk;

/// <summary>
/// Wraps the Java enum com.obvetra.digital.mobilesdk.MDEngagementType. The class is sealed and its
/// constructor is internal, so managed code cannot add constants.
/// </summary>
[global::Android.Runtime.Register ("com/obvetra/digital/mobilesdk/MDEngagementType", DoNotGenerateAcw=true)]
public sealed class MDEngagementType : global::Java.Lang.Enum {


	// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDEngagementType']/field[@name='appRating']"
	[Register ("appRating")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.MDEngagementType AppRating {
		get {
			const string __id = "appRating.Lcom/obvetra/digital/mobilesdk/MDEngagementType;";
			try {
				// The static field is read again on every get. GetObject then wraps the result and
				// takes over its local reference.
				var __rm = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDEngagementType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}

	// Metadata.xml XPath field reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDEngagementType']/field[@name='form']"
	[Register ("form")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.MDEngagementType Form {
		get {
			const string __id = "form.Lcom/obvetra/digital/mobilesdk/MDEngagementType;";
			try {
				var __rm = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDEngagementType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}

	/// <summary>
	/// Holds the enum's class reference and caches its field and method IDs, which every member of
	/// this class uses.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("com/obvetra/digital/mobilesdk/MDEngagementType", typeof (MDEngagementType));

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
	/// Only the runtime creates instances, by wrapping the references that the fields and methods
	/// of this class return.
	/// </summary>
	internal MDEngagementType (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDEngagementType']/method[@name='fromString' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
	[Register ("fromString", "(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/MDEngagementType;", "")]
	static unsafe global::Obvetra.Digital.Mobilesdk.MDEngagementType FromString (string? p0)
	{
		const string __id = "fromString.(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/MDEngagementType;";
		// The name becomes a local Java string, which the finally block deletes once the static
		// call returns.
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDEngagementType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDEngagementType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
	[Register ("valueOf", "(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/MDEngagementType;", "")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.MDEngagementType ValueOf (string? p0)
	{
		const string __id = "valueOf.(Ljava/lang/String;)Lcom/obvetra/digital/mobilesdk/MDEngagementType;";
		IntPtr native_p0 = JNIEnv.NewString (p0);
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (native_p0);
			// Java's valueOf takes the exact constant name, so ValueOf("appRating") yields the
			// constant that AppRating reads. Java throws for an unknown name or a null name, and
			// that exception reaches the managed caller.
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			return global::Java.Lang.Object.GetObject<global::Obvetra.Digital.Mobilesdk.MDEngagementType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		} finally {
			JNIEnv.DeleteLocalRef (native_p0);
		}
	}

	// Metadata.xml XPath method reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/class[@name='MDEngagementType']/method[@name='values' and count(parameter)=0]"
	[Register ("values", "()[Lcom/obvetra/digital/mobilesdk/MDEngagementType;", "")]
	public static unsafe global::Obvetra.Digital.Mobilesdk.MDEngagementType[] Values ()
	{
		const string __id = "values.()[Lcom/obvetra/digital/mobilesdk/MDEngagementType;";
		try {
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
			// JNIEnv.GetArray builds a managed array that wraps each element as MDEngagementType,
			// and it takes over the array's local reference.
			return (global::Obvetra.Digital.Mobilesdk.MDEngagementType[]?) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Obvetra.Digital.Mobilesdk.MDEngagementType));
		} finally {
		}
	}

}
