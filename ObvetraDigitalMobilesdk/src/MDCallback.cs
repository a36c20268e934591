using System;
using Android.Runtime;
using Java.Interop;


namespace Obvetra.Digital.Mobilesdk {


	/// <summary>
	/// <para>A base interface for all types of callback. callbacks will be implemented by the public API classes and provded as parameters of the public API to be invoked to notify about success or failure of the relevant API.</para>
	/// </summary>
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/interface[@name='MDCallback']"
	[Register ("com/obvetra/digital/mobilesdk/MDCallback", "", "Obvetra.Digital.Mobilesdk.IMDCallbackInvoker")]
	public interface IMDCallback : IJavaObject {
		/// <summary>
		/// <para>Triggered in case of failure of the relevant API.</para>
		/// </summary>
		/// <java-name>onError</java-name>
		[Register ("onError", "(Lcom/obvetra/digital/mobilesdk/MDExternalError;)V", "GetOnError_Lcom_obvetra_digital_mobilesdk_MDExternalError_Handler:Obvetra.Digital.Mobilesdk.IMDCallbackInvoker, MeldaLin.Android")]
		void OnError (global::Obvetra.Digital.Mobilesdk.MDExternalError? p0);

		/// <summary>
		/// <para>Triggered in case of success of a certain API to notify the user that execution is completed.</para>
		/// </summary>
		/// <java-name>onSuccess</java-name>
		[Register ("onSuccess", "(Ljava/lang/String;)V", "GetOnSuccess_Ljava_lang_String_Handler:Obvetra.Digital.Mobilesdk.IMDCallbackInvoker, MeldaLin.Android")]
		void OnSuccess (string? p0);
	}
}
