/*
 * Loads an icon into an ImageView, chosen by extras category, group, item kind or icon name.
 */
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public interface IIconLoader
    {
        void LoadIconInto(ExtrasCategory category, Android.Widget.ImageView imageView);
        void LoadIconInto(ExtrasGroup group, Android.Widget.ImageView imageView);
        void LoadIconInto(SupportedItemKind itemKind, Android.Widget.ImageView imageView);
        /// <summary>
        /// The string overload lets a caller name an icon directly, without any of the typed keys.
        /// </summary>
        void LoadIconInto(string iconName, Android.Widget.ImageView imageView);
    }
}
