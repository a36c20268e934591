/*
 * Builds a RecyclerView header row from a plain TextView, showing the help and support header
 * text, centred, styled as a drawer section header and padded on all sides.
 */
namespace App.Claims;

using Android.Content;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

public class HeaderViewHolder : RecyclerView.ViewHolder
{
  /// <summary>
  /// Private, so managed code can only get a header through CreateHeader.
  /// </summary>
  private HeaderViewHolder(global::Android.Views.View itemView)
    : base(itemView)
  {
  }

  /// <summary>
  /// The handle constructor lets the Android runtime wrap an existing Java instance.
  /// </summary>
  public HeaderViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
    : base(handle, transfer)
  {
  }

  public static HeaderViewHolder CreateHeader(Context context)
  {
    global::Android.Widget.TextView textView = new global::Android.Widget.TextView(context)
    {
      TextAlignment = global::Android.Views.TextAlignment.Center,
      Gravity = global::Android.Views.GravityFlags.CenterVertical,
      Text = context.GetString(Resource.String.help_support_header)
    };
    textView.SetTextAppearance(Resource.Style.Drawer_SectionHeader);
    // The cast truncates, so a conversion giving 137.5 pixels becomes 137.
    int horizontalPadding = (int) DensityExtensions.ToPixels(50f);
    // The dimension resource is already read in pixels, so no conversion is needed.
    int verticalPadding = context.Resources.GetDimensionPixelSize(Resource.Dimension.drawer_section_header_vertical_padding);
    textView.SetPadding(horizontalPadding, verticalPadding, horizontalPadding, verticalPadding);
    return new HeaderViewHolder(textView);
  }
}
