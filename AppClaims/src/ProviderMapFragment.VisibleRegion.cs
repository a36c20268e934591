/*
 * Performs a visible-region update of the map on the main thread and lets the caller await it from
 * any thread. The awaited task finishes only when the completion source handed to
 * VisibleRegionClosure is completed.
 */
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Views;
using GoogleMapsUtils.Android.Clustering;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>, GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        private async Task LoadVisibleRegionAsync()
        {
            var completion = new TaskCompletionSource<int>();
            MainThread.BeginInvokeOnMainThread(() => new VisibleRegionClosure { owner = this, completion = completion }.RunVisibleRegionUpdate());
            await completion.Task;
        }
    }
}
