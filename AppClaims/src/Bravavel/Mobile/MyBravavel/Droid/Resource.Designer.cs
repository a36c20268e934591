#pragma warning disable 1591

namespace Bravavel.Mobile.MyBravavel.Droid {
	
	
	/// <summary>
	///  Rsher class that binds application-defined resource IDs to resource values and provides
	///  information about those resources.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.99.3")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
