#pragma warning disable 1591

namespace Bravavel.Mobile.MyBravavel.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Font
		{
			
			public const int montserrat_bold = 2131296256;
			
			static Font() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Font() {
			}
		}
	}
}
#pragma warning restore 1591
