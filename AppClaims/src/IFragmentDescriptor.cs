/*
 * Describes a fragment's tag, back stack name and ViewState; GetFragmentTag can also derive a tag
 * from an activity.
 */
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;

namespace App.Claims
{
    public interface IFragmentDescriptor
    {
        ViewState FragmentViewState { get; }
        string FragmentTag { get; }
        string BackstackName { get; }
        string GetFragmentTag(Android.App.Activity activity);
    }
}
