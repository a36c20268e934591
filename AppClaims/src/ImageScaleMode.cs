/*
 * How an image scales into its bounds; Fit is zero.
 */
namespace App.Claims
{
    public enum ImageScaleMode
    {
        Fit,
        Fill,
        Crop,
        Stretch,
    }
}
