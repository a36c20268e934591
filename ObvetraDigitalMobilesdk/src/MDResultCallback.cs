using Android.Runtime;
using Java.Interop;



namespace Obvetra.Digital.Mobilesdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/interface[@name='MDResultCallback']"
	[Register ("com/obvetra/digital/mobilesdk/MDResultCallback", "", "Obvetra.Digital.Mobilesdk.IMDResultCallbackInvoker")]
	public interface IMDResultCallback : IJavaObject {
		/// <summary>
		/// <para>Triggered in case of failure of the relevant API.</para>
		/// </summary>
		/// <java-name>onError</java-name>
		[Register ("onError", "(Lcom/obvetra/digital/mobilesdk/MDExternalError;)V", "GetOnError_Lcom_obvetra_digital_mobilesdk_MDExternalError_Handler:Obvetra.Digital.Mobilesdk.IMDResultCallbackInvoker, MeldaLin.Android")]
		void OnError (global::Obvetra.Digital.Mobilesdk.MDExternalError? p0);

		/// <summary>
		/// <para>Triggered to indicate a success in executing a certain API.</para>
		/// </summary>
		/// <java-name>onSuccess</java-name>
		[Register ("onSuccess", "()V", "GetOnSuccessHandler:Obvetra.Digital.Mobilesdk.IMDResultCallbackInvoker, MeldaLin.Android")]
		void OnSuccess ();
	}
}
