/*
 * Opens an address in whichever installed app handles geo: URIs, and checks whether any such app
 * exists.
 */
using System;

using Android.App;
using Android.Content;
using Android.Net;

using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class MapNavigationService : IMapNavigator
    {
        public void NavigateTo(string address)
        {
            // The address is percent-encoded into the q query, so "10 Main St" becomes
            // q=10%20Main%20St; the 0,0 coordinates let the query decide the location.
            var geoUri = Android.Net.Uri.Parse($"geo:0,0?q={Android.Net.Uri.Encode(address)}");
            var mapIntent = new Intent(Intent.ActionView, geoUri);
            var currentActivityContext = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;

            // With no current activity the request is dropped silently.
            if (currentActivityContext is null)
            {
                return;
            }

            currentActivityContext.StartActivity(mapIntent);
        }

        public bool CheckMapNavigationCapability()
        {
            var geoUri = Android.Net.Uri.Parse("geo:0,0");
            var mapIntent = new Intent(Intent.ActionView, geoUri);
            // Falls back to the application context because this check needs only a
            // PackageManager, not an activity.
            var currentActivityContext = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ?? global::Android.App.Application.Context;

            // A null result means no installed app can handle geo: URIs.
            return mapIntent.ResolveActivity(currentActivityContext.PackageManager) != null;
        }
    }
}
