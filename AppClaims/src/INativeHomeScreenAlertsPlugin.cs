/*
 * Android alerts plugin that reports its visibility and builds its alerts container from a parent,
 * an inflater and an optional lifecycle owner.
 */
namespace Bravavel.Mobile.Features.Android.Plugin.Interfaces
{
    using global::Android.Views;
    using AndroidX.Lifecycle;
    using Bravavel.Mobile.Features.Shared.Plugin.Interfaces;

    public interface INativeHomeScreenAlertsPlugin : IHomeScreenAlertsPlugin
    {
        bool IsVisible { get; }

        ViewGroup GetAlertsContainerView(ViewGroup container, LayoutInflater inflater, ILifecycleOwner? lifecycleOwner);
    }
}
