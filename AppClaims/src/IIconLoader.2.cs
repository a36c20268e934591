using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// Loads icons into image views.
    /// </summary>
    public interface IIconLoader
    {
        /// <summary>
        /// Loads the icon into the image view.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="imageView">The image view.</param>
        void LoadIconInto(FileIconKey icon, ImageView imageView);

        /// <summary>
        /// Loads the icon into the image view.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="imageView">The image view.</param>
        void LoadIconInto(ResourceIconKey icon, ImageView imageView);

        /// <summary>
        /// Loads the icon into the image view.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="imageView">The image view.</param>
        void LoadIconInto(IconType icon, ImageView imageView);

        /// <summary>
        /// Loads the icon into the image view.
        /// </summary>
        /// <param name="icon">The icon.</param>
        /// <param name="imageView">The image view.</param>
        void LoadIconInto(string icon, ImageView imageView);
    }
}
