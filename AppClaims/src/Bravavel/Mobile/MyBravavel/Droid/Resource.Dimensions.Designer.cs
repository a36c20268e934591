#pragma warning disable 1591

namespace Bravavel.Mobile.MyBravavel.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.0.99.3")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		private Resource()
		{
		}

		public partial class Dimension
		{
			static Dimension()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Dimension()
			{
			}
		}
	}
}

#pragma warning restore 1591
