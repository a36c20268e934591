/*
 * Android home tile plugin that reports its visibility and inflates its tile view, optionally tied
 * to a lifecycle owner.
 */
namespace Bravavel.Mobile.Features.Android.Plugin.Interfaces
{
    using global::Android.Views;
    using AndroidX.Lifecycle;
    using Bravavel.Mobile.Features.Shared.Plugin.Interfaces;

    public interface INativeHomeTilePlugin : IHomeTilePlugin
    {
        bool IsVisible { get; }

        View GetHomeTileView(LayoutInflater inflater, ILifecycleOwner? lifecycleOwner);
    }
}
