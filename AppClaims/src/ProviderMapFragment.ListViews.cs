/*
 * Turns provider types, categories, suburbs, filters and practices into list rows, and keeps the
 * map's clustering and camera in step with the fragment. Each row factory reuses the convertView
 * it is given when possible; otherwise it inflates a layout against contentRoot without attaching
 * it. The shared emptyView stands in for a placeholder entry and is never reused as a real row.
 * BindPracticeView stores the practice id in the call icon's Tag, and OnProviderCallClicked reads
 * it back from there. ReleaseMap builds a new cluster manager and algorithm, UpdateClusterItems
 * later adds practices to that manager, and both lock on the same manager object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using GoogleMapsUtils.Android.Clustering;
using GoogleMapsUtils.Android.Clustering.Algo;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>,
        GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback,
        ClusterManager.IOnClusterItemClickListener,
        ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener,
        IBackPressHandler
    {
        private View GetProviderTypeView(int position, ProviderType item, View convertView)
        {
            // An item equal to the enum's default value renders as the shared emptyView, so that
            // entry shows no text in the closed spinner.
            if (item == default(ProviderType))
            {
                return emptyView;
            }

            // emptyView is not reused here: writing a name into it would also change the
            // placeholder that is returned for default items.
            if (convertView == null || convertView == emptyView)
            {
                // Passing contentRoot with attachToRoot false gives the row the parent's layout
                // params, while the adapter still does the attaching.
                convertView = LayoutInflater.Inflate(Resource.Layout.CheckedTextViewWhiteBg, (ViewGroup)contentRoot, false);
            }

            // If the inflated root is not a TextView, the view is returned without text.
            if (convertView is TextView textView)
            {
                textView.Text = ProviderTypeNames.GetLocalizedTypeName(item);
            }

            return convertView;
        }

        /// <summary>
        /// The dropdown row has no placeholder case, so even the default value gets a row showing
        /// its localized name.
        /// </summary>
        private View GetProviderTypeRowView(int position, ProviderType item, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.FindProviderFilterTypeItem, (ViewGroup)contentRoot, false);
            }

            if (convertView is TextView textView)
            {
                textView.Text = ProviderTypeNames.GetLocalizedTypeName(item);
            }

            return convertView;
        }

        private View GetCategoryView(int position, ProviderCategory item, View convertView)
        {
            // Unlike provider types, the placeholder here is chosen by position, so the entry at
            // index 0 always shows emptyView whatever its value.
            if (position == 0)
            {
                return emptyView;
            }

            if (convertView == null || convertView == emptyView)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.CheckedTextViewWhiteBg, (ViewGroup)contentRoot, false);
            }

            if (convertView is TextView textView)
            {
                textView.Text = MembershipExtensions3.GetProviderCategoryLabel(item);
            }

            return convertView;
        }

        private View GetCategoryRowView(int position, ProviderCategory item, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.FindProviderCategoryItem, (ViewGroup)contentRoot, false);
            }

            if (convertView is TextView textView)
            {
                textView.Text = MembershipExtensions3.GetProviderCategoryLabel(item);
            }

            return convertView;
        }

        private View GetSuburbView(int position, SuburbInfo item, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.CheckedTextViewWhiteBg, (ViewGroup)contentRoot, false);
            }

            if (convertView is TextView textView)
            {
                // There is no space after the comma; for example post code 2000 gives "2000,"
                // followed by the Pascal-cased suburb name.
                textView.Text = item.PostCode + "," + StringExtensions.ToPascalCase(item.SuburbName, false);
            }

            return convertView;
        }

        private void BindPracticeView(ChoiceViewHolder listItem, Practice item, int position)
        {
            string distance;
            var providerName = listItem.FindViewById<TextView>(Resource.Id.item_result_title);
            var providerDistance = listItem.FindViewById<TextView>(Resource.Id.item_result_distance);
            var providerAddress = listItem.FindViewById<TextView>(Resource.Id.item_result_address);
            var providerAttributes = listItem.FindViewById<TextView>(Resource.Id.item_result_attribute_title);
            var callIcon = listItem.FindViewById<ImageView>(Resource.Id.item_result_icon_call_layout);
            var memberFirstLabel = listItem.FindViewById<TextView>(Resource.Id.item_result_member_first_under_title);
            // The text appearance can carry its own colour, so the white colour has to be set
            // after it to take effect.
            memberFirstLabel.SetTextAppearance(Resource.Style.FindProviderLabelTextAppearance);
            memberFirstLabel.SetTextColor(Color.White);
            var genericHospitalIcon = listItem.FindViewById<ImageView>(Resource.Id.item_result_icon_generic_hospital);

            providerName.Text = item.Name;

            distance = DistanceExtensions.ToDistanceText(item.Distance);
            providerDistance.Text = distance;
            providerAddress.Text = item.Address;
            providerAttributes.Text = item.Attributes;
            // Starting hidden matters for recycled rows: a row bound earlier for ExtraProvider
            // would otherwise keep its label under another category.
            memberFirstLabel.Visibility = ViewStates.Gone;

            if (ViewModel.ProviderCategory == ProviderCategory.ExtraProvider)
            {
                var partnerType = item.Type;

                // Visibility and text come from separate checks. Only the partner types that get
                // text and colour in the switch are shown.
                memberFirstLabel.Visibility = partnerType == PartnershipType.MembersFirstPlatinum || partnerType == PartnershipType.Partner || partnerType == PartnershipType.MembersFirstUltimate || partnerType == PartnershipType.MembersFirst
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                // The default branch assigns Transparent, so every path through the switch gives
                // color a value before the background is built.
                Color color;

                switch (partnerType)
                {
                    case PartnershipType.MembersFirstPlatinum:
                        memberFirstLabel.Text = GetString(Resource.String.find_provider_oon_foqus_partner_label);
                        color = AccentColor;
                        break;

                    case PartnershipType.Partner:
                        memberFirstLabel.Text = GetString(Resource.String.find_provider_txt_label_partner);
                        color = PartnerColor;
                        break;

                    case PartnershipType.MembersFirst:
                        memberFirstLabel.Text = GetString(Resource.String.find_provider_txt_label_members_first);
                        color = MembersFirstColor;
                        break;

                    case PartnershipType.MembersFirstUltimate:
                        memberFirstLabel.Text = GetString(Resource.String.find_provider_member_first_ultimate);
                        color = HighlightColor;
                        break;
                    default:
                        memberFirstLabel.Text = string.Empty;
                        color = Color.Transparent;
                        break;
                }

                // Each bind creates a new drawable, so rows never share a background. A 200-pixel
                // radius is larger than half the label's height, which rounds both ends fully.
                var shape = new GradientDrawable();
                shape.SetColor(color);
                shape.SetCornerRadius(200);
                memberFirstLabel.Background = shape;
            }

            // Invisible, unlike Gone, keeps the distance's space in the layout, so rows line up
            // whether or not distances are shown.
            providerDistance.Visibility = ViewModel.IsLocatedInAustralia ? ViewStates.Visible : ViewStates.Invisible;
            providerAttributes.Visibility = string.IsNullOrEmpty(item.Attributes) ? ViewStates.Gone : ViewStates.Visible;

            callIcon.Visibility = string.IsNullOrEmpty(item.PhoneNumber) ? ViewStates.Gone : ViewStates.Visible;

            // Removing the handler before adding it leaves exactly one handler on a recycled icon.
            // Without the removal, each rebind would add another call per tap.
            callIcon.Click -= OnProviderCallClicked;
            callIcon.Click += OnProviderCallClicked;
            // OnProviderCallClicked reads this Tag, so it must be refreshed on every bind to match
            // the practice now in the row.
            callIcon.Tag = item.PracticeId;

            // Chooses between the small and list hospital icons from IsHospitalPractice, which
            // depends mainly on the view model's category.
            genericHospitalIcon.SetImageResource(IsHospitalPractice(item) ? Resource.Drawable.generic_hospital_icon_small : Resource.Drawable.generic_hospital_icon_list);
        }

        private View GetFilterHeaderView(int position, ProviderFilter item, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.ProviderFilterListItem, (ViewGroup)contentRoot, false);
            }

            if (convertView is TextView textView)
            {
                // The colour is reapplied on each call, so a reused view always ends up with the
                // filter text colour.
                textView.SetTextColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.find_provider_filter_text_color)));
                // Any filter value not listed falls to the default and shows the generic provider
                // text.
                switch (item)
                {
                    case ProviderFilter.MembersFirst:
                        textView.Text = GetString(Resource.String.find_provider_partner);
                        break;
                    case ProviderFilter.MembersFirstPlatinum:
                        textView.Text = GetString(Resource.String.find_provider_member_first_platinum);
                        break;
                    case ProviderFilter.MembersFirstUltimate:
                        textView.Text = GetString(Resource.String.find_provider_member_first_ultimate);
                        break;
                    default:
                        textView.Text = GetString(Resource.String.find_provider_provider);
                        break;
                }
            }
            return convertView;
        }

        private View GetFilterView(int position, ProviderFilter item, View convertView)
        {
            if (convertView == null)
            {
                // Same text mapping as the header view, but with no colour override, so the
                // layout's own text colour applies.
                convertView = LayoutInflater.Inflate(Resource.Layout.CheckedTextViewWhiteBg, (ViewGroup)contentRoot, false);
            }

            if (convertView is TextView textView)
            {
                switch (item)
                {
                    case ProviderFilter.MembersFirst:
                        textView.Text = GetString(Resource.String.find_provider_partner);
                        break;
                    case ProviderFilter.MembersFirstPlatinum:
                        textView.Text = GetString(Resource.String.find_provider_member_first_platinum);
                        break;
                    case ProviderFilter.MembersFirstUltimate:
                        textView.Text = GetString(Resource.String.find_provider_member_first_ultimate);
                        break;
                    default:
                        textView.Text = GetString(Resource.String.find_provider_provider);
                        break;
                }
            }
            return convertView;
        }

        private bool IsHospitalPractice(Practice practice)
        {
            // Only ExtraProvider looks at the practice itself. Doctor and MedicalProvider are
            // never hospitals, Hospital always is, and any other category falls through to false.
            switch (ViewModel.ProviderCategory)
            {
                case ProviderCategory.Doctor:
                case ProviderCategory.MedicalProvider:
                    return false;

                case ProviderCategory.Hospital:
                    return true;

                case ProviderCategory.ExtraProvider:
                    return practice.IsPractice;
            }

            return false;
        }

        private void OnProviderCallClicked(object sender, EventArgs e)
        {
            // The sender is the call icon, whose Tag BindPracticeView set to the practice id.
            var selectedPracticeId = (string)((View)sender).Tag;
            ViewModel.CallProviderCommand.Execute(selectedPracticeId);
        }

        private void PopBackStack()
        {
            // Pops synchronously, so the fragment transaction has completed by the time this
            // returns.
            Activity.SupportFragmentManager.PopBackStackImmediate();
        }

        private void ReleaseMap()
        {
            // Without a map there is nothing to attach a cluster manager to, so no state is
            // touched.
            if (googleMap == null)
            {
                return;
            }

            googleMap.SetOnMapLoadedCallback(null);
            HasPendingSearch = true;

            // Taking the lock here means UpdateClusterItems cannot add items to a manager while it
            // is being disposed.
            if (clusterManager != null)
            {
                lock (clusterManager)
                {
                    // Listeners are cleared before disposal so the map does not call into the
                    // disposed manager.
                    googleMap.SetOnInfoWindowClickListener(null);
                    googleMap.SetOnMarkerClickListener(null);
                    clusterManager.Dispose();
                    clusterManager = null;
                }
            }

            if (clusterAlgorithm != null)
            {
                clusterAlgorithm.Dispose();
                clusterAlgorithm = null;
            }

            // A fresh distance-based algorithm is wrapped in the caching decorator each time, so
            // no clusters carry over from the previous manager.
            clusterAlgorithm = new PreCachingAlgorithmDecorator(new NonHierarchicalDistanceBasedAlgorithm());
            // The renderer calls back into this fragment for marker styling, cluster colour and
            // the extra-provider check.
            var renderer = new ProviderClusterRenderer
            {
                MarkerAction = ApplyMarkerStyle,
                ClusterColor = new WeakReferenceFunc<StaticCluster, Color>(GetClusterColor, false),
                PracticeFilter = new WeakReferenceFunc<bool>(IsExtraProvider, false)
            };
            // The fragment implements both click listener interfaces, so item and cluster taps
            // come back to it. No info-window listener is set.
            clusterManager = new ClusterManager(Context, googleMap, renderer, clusterAlgorithm)
            {
                ClusterItemInfoWindowClickListener = null, ClusterItemClickListener = this, ClusterClickListener = this
            };

            // The camera update is posted to the main thread and runs after this method returns.
            MainThread.BeginInvokeOnMainThread(UpdateMapCamera);
        }

        private void UpdateClusterItems(IEnumerable<Practice> practiceList)
        {
            // When the map has not been set up yet, the practices are dropped rather than queued.
            if (clusterManager == null)
            {
                return;
            }

            lock (clusterManager)
            {
                // Distinct uses Practice's equality. A practice is skipped if its location is null
                // or either coordinate is exactly zero; for example, latitude 0 with longitude
                // 151.2 is dropped. Items are added on top of those already in the manager.
                var listToBind = practiceList.ToList().Distinct()
                    .Where(item => item.Location != null && item.Location.Latitude != 0 && item.Location.Longitude != 0)
                    .Select(item => new ProviderClusterItem(item)).ToList();
                clusterManager.AddItems(listToBind);
                // Cluster recomputes and redraws the clusters so the new items appear.
                clusterManager.Cluster();
            }
        }

        private void OnSuburbSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A negative position carries no selection, so it is ignored.
            if (e.Position < 0)
            {
                return;
            }

            // The click position is used directly as an index into ViewModel.Results, so the list
            // must be bound to that same collection in the same order.
            ViewModel.SelectedSuburb = ViewModel.Results[e.Position];
            HideKeyboard();
        }

        private void OnResultsChanged(object sender, EventArgs e)
        {
            resultsAdapter.NotifyDataSetChanged();
        }

        private void OnViewModelStateChanged(object sender, SearchStateContainer state)
        {
            // Repeated notifications of the same state are ignored, so the location layer is only
            // updated on a real change.
            if (lastState == state.State)
            {
                return;
            }

            // lastState is updated straight away, before this posted work runs on the UI thread.
            Activity.RunOnUiThread(() => new LocationLayerUpdate { owner = this, permissionState = state }.ApplyMyLocationState());
            lastState = state.State;
        }

        private void ShowSelectedSuburb()
        {
            // The flag is set even when no camera move follows, so later code can treat the layout
            // as ready.
            isLayoutReady = true;
            if (ViewModel.SelectedSuburb != null && googleMap != null)
                MainThread.BeginInvokeOnMainThread(MoveCameraToSuburb);
            // The boundary fades out whether or not a suburb is selected.
            FadeOutBoundary();
        }

        private void ZoomToPositions(IEnumerable<IList<Position>> polygons)
        {
            var builder = new LatLngBounds.Builder();
            // Every point of every polygon is included, so the bounds cover all polygons together.
            foreach (var polygon in polygons)
            {
                for (var i = 0; i < polygon.Count; i++)
                {
                    var point = PositionExtensions.ToLatLng(polygon[i]);
                    builder.Include(point);
                }
            }

            var bounds = builder.Build();
            if (bounds == null)
            {
                return;
            }

            // A 7 dp padding is converted to pixels so the margin around the bounds looks the same
            // on every screen density.
            var padding = (int)DensityExtensions.ToPixels(7f);
            // The null-conditional skips the animation if googleMap is null when the posted
            // callback runs.
            MainThread.BeginInvokeOnMainThread(() => googleMap?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, padding)));
        }
    }
}
