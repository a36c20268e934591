using Android.Runtime;
using Java.Interop;



namespace Obvetra.Digital.Mobilesdk {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.obvetra.digital.mobilesdk']/interface[@name='MDFailureCallback']"
	[Register ("com/obvetra/digital/mobilesdk/MDFailureCallback", "", "Obvetra.Digital.Mobilesdk.IMDFailureCallbackInvoker")]
	public interface IMDFailureCallback : IJavaObject {
		/// <summary>
		/// <para>Triggered when initialization failed.</para>
		/// </summary>
		/// <java-name>onError</java-name>
		[Register ("onError", "(Lcom/obvetra/digital/mobilesdk/MDExternalError;)V", "GetOnError_Lcom_obvetra_digital_mobilesdk_MDExternalError_Handler:Obvetra.Digital.Mobilesdk.IMDFailureCallbackInvoker, MeldaLin.Android")]
		void OnError (global::Obvetra.Digital.Mobilesdk.MDExternalError? p0);
	}
}
