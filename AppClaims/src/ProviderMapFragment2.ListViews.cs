/*
 * Builds the row and item views used by this fragment's list adapters: provider types, categories,
 * suburbs, filters and practice results. It also rebuilds the map's marker clustering and reacts
 * to suburb, bottom sheet and zoom events. The view factories reuse a passed-in convertView and
 * inflate a layout only when they cannot reuse one. The factories with a placeholder never reuse
 * the shared placeholderView. The cluster manager is shared between ReleaseMap, which disposes and
 * recreates it, and AddPracticeMarkers, which fills it; both work under a lock on it. Camera and
 * header work is posted to the UI thread.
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
using AndroidX.Core.Content;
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
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback,
        ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Empty gets the shared placeholderView instead of a text row. Every other type gets an
        /// inflated or reused row whose text is the localized type name.
        /// </summary>
        private View CreateProviderTypeView(int position, ProviderType value, View convertView)
        {
            if (value == ProviderType.Empty)
            {
                return placeholderView;
            }

            // A convertView that is the placeholder must not be reused, because writing a type
            // name into it would change the view shown for Empty.
            if (convertView == null || convertView == placeholderView)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.find_provider_other_provider_item, (ViewGroup)ContentRoot, false);
            }

            // If the layout root is not a TextView, the row is returned without text.
            if (convertView is TextView viewText)
            {
                viewText.Text = ProviderTypeNames.GetLocalizedTypeName(value);
            }

            return convertView;
        }

        /// <summary>
        /// Has no placeholder case: every value, Empty included, gets a text row, and any non-null
        /// convertView is reused.
        /// </summary>
        private View CreateProviderTypeItemView(int position, ProviderType value, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.find_provider_medical_provider_type_item, (ViewGroup)ContentRoot, false);
            }

            if (convertView is TextView viewText)
            {
                viewText.Text = ProviderTypeNames.GetLocalizedTypeName(value);
            }

            return convertView;
        }

        private View CreateProviderCategoryView(int position, ProviderCategory value, View convertView)
        {
            // The placeholder is chosen by position, not by value, so whatever category sits at
            // position 0 is never shown as text by this method.
            if (position == 0)
            {
                return placeholderView;
            }

            if (convertView == null || convertView == placeholderView)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.find_provider_other_provider_item,
                    (ViewGroup)ContentRoot, false);
            }

            if (convertView is TextView viewText)
            {
                viewText.Text =
                    value.ProviderCategoryLabel();
            }

            return convertView;
        }

        /// <summary>
        /// Like CreateProviderTypeItemView, this has no placeholder branch, so position 0 is
        /// rendered as a normal category label.
        /// </summary>
        private View CreateProviderCategoryItemView(int position, ProviderCategory value, View convertView)
        {
            if (convertView == null)
            {
                convertView =
                    LayoutInflater.Inflate(
                        Resource.Layout.find_provider_provider_category_item, (ViewGroup)ContentRoot, false);
            }

            if (convertView is TextView viewText)
            {
                viewText.Text =
                    value.ProviderCategoryLabel();
            }

            return convertView;
        }

        private View CreateSuburbItemView(int position, PostcodeSuburb value, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.find_provider_other_provider_item,
                    (ViewGroup)ContentRoot, false);
            }

            if (convertView is TextView viewText)
            {
                // Formats the row as postcode, a dash, then the suburb name passed through
                // ToPascalCase with false, for example "2000 - " followed by the converted name.
                viewText.Text = $@"{value.PostCode} - {StringExtensions2.ToPascalCase(value.SuburbName, false)}";
            }

            return convertView;
        }

        /// <summary>
        /// Rows are recycled, so each bind resets every label and visibility it touches; nothing
        /// from the previous item may be left showing.
        /// </summary>
        private void BindPracticeView(ItemViewHolder2 holder, Practice item, int index)
        {
            var titleLabel = holder.GetView<TextView>(Resource.Id.provider_item_name);
            var distanceLabel = holder.GetView<TextView>(Resource.Id.provider_item_distance);
            var addressLabel = holder.GetView<TextView>(Resource.Id.provider_item_address);
            var attributesLabel = holder.GetView<TextView>(Resource.Id.provider_item_attributes);
            var phoneNumberButton = holder.GetView<ImageView>(Resource.Id.provider_item_call);
            var partnerLabel = holder.GetView<TextView>(Resource.Id.partner_label);
            // The white text colour is set after the text appearance so it takes precedence over
            // any colour the style sets.
            partnerLabel.SetTextAppearance(Resource.Style.FindProviderPartnerLabel);
            partnerLabel.SetTextColor(Color.White);
            var typeImageView = holder.GetView<ImageView>(Resource.Id.provider_type_image);

            titleLabel.Text = item.Name;
            var number = item.Distance.ToDistanceText();
            distanceLabel.Text = number;
            addressLabel.Text = item.Address;
            attributesLabel.Text = item.Attributes;
            // Hidden by default so that a recycled row from an ExtraProvider search does not keep
            // its partner label in other categories.
            partnerLabel.Visibility = ViewStates.Gone;

            if (ViewModel.ProviderCategory == ProviderCategory.ExtraProvider)
            {
                var type = item.Type;
                // The label is visible for MembersFirstPlatinum, Partner, MembersFirstUltimate and
                // MembersFirst, the types the switch below gives a text and colour.
                partnerLabel.Visibility = type == PartnershipType.MembersFirstPlatinum ||
                                          type == PartnershipType.Partner ||
                                          type == PartnershipType.MembersFirstUltimate ||
                                          type == PartnershipType.MembersFirst
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                // The default case is only reached for types outside the four listed above, and
                // for those the label is already Gone, so its transparent background is never
                // seen.
                Color paint;
                switch (type)
                {
                    case PartnershipType.MembersFirstPlatinum:
                        partnerLabel.Text = GetString(Resource.String.find_provider_members_first_platinum);
                        paint = PlatinumColor;
                        break;
                    case PartnershipType.Partner:
                        partnerLabel.Text = GetString(Resource.String.find_provider_partner);
                        paint = PartnerColor;
                        break;
                    case PartnershipType.MembersFirst:
                        partnerLabel.Text = GetString(Resource.String.find_provider_members_first);
                        paint = DefaultClusterColor2;
                        break;
                    case PartnershipType.MembersFirstUltimate:
                        partnerLabel.Text = GetString(Resource.String.find_provider_members_first_ultimate);
                        paint = HighlightClusterColor;
                        break;
                    default:
                        partnerLabel.Text = string.Empty;
                        paint = Color.Transparent;
                        break;
                }

                // A new rounded background is built on each bind with the chosen colour; the 200
                // px corner radius rounds the ends fully on labels up to 400 px tall.
                var change = new GradientDrawable();
                change.SetColor((int) paint);
                change.SetCornerRadius(200);
                partnerLabel.Background = change;
            }

            // Invisible, not Gone, keeps the distance column's space in the layout when the user
            // is outside Australia.
            distanceLabel.Visibility = ViewModel.IsLocatedInAustralia ? ViewStates.Visible : ViewStates.Invisible;
            attributesLabel.Visibility = string.IsNullOrEmpty(item.Attributes) ? ViewStates.Gone : ViewStates.Visible;
            phoneNumberButton.Visibility =
                string.IsNullOrEmpty(item.PhoneNumber) ? ViewStates.Gone : ViewStates.Visible;

            // Removing the handler before adding it leaves exactly one subscription on a recycled
            // button; otherwise each rebind would add another handler, and one tap would run the
            // call command several times.
            phoneNumberButton.Click -= OnPracticeCallClicked;
            phoneNumberButton.Click += OnPracticeCallClicked;
            // OnPracticeCallClicked reads this tag back with a cast to string, so PracticeId must
            // be a string or that cast throws.
            phoneNumberButton.Tag = item.PracticeId;

            typeImageView.SetImageResource(ShouldShowHospitalIcon(item)
                ? Bravavel.Mobile.MyBravavel.Droid.Resource.Drawable.ic_hospital_image
                : Bravavel.Mobile.MyBravavel.Droid.Resource.Drawable.ic_medical_provider);
        }

        /// <summary>
        /// Shares its filter-to-string mapping with CreateFilterLabelView but uses the title layout
        /// and the filter title colour. Any filter not listed falls back to the "all" text.
        /// </summary>
        private View CreateFilterTitleView(int position, ProviderFilter value, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.find_provider_filter_title_item, (ViewGroup)ContentRoot, false);
            }

            // A root that is not a TextView is returned untouched, without colour or text.
            if (convertView is not TextView viewText)
            {
                return convertView;
            }

            viewText.SetTextColor(new Color(ContextCompat.GetColor(Context, Resource.Color.find_provider_filter_title)));
            switch (value)
            {
                case ProviderFilter.MembersFirst:
                    viewText.Text = GetString(Resource.String.find_provider_filter_members_first);
                    break;

                case ProviderFilter.MembersFirstPlatinum:
                    viewText.Text = GetString(Resource.String.find_provider_filter_platinum);
                    break;

                case ProviderFilter.MembersFirstUltimate:
                    viewText.Text = GetString(Resource.String.find_provider_members_first_ultimate);
                    break;

                default:
                    viewText.Text = GetString(Resource.String.find_provider_filter_all);
                    break;
            }

            return viewText;
        }

        /// <summary>
        /// Same text mapping as CreateFilterTitleView, but with the generic item layout and the
        /// layout's own text colour.
        /// </summary>
        private View CreateFilterLabelView(int position, ProviderFilter value, View convertView)
        {
            if (convertView == null)
            {
                convertView = LayoutInflater.Inflate(Resource.Layout.find_provider_other_provider_item, (ViewGroup)ContentRoot, false);
            }

            if (convertView is not TextView viewText)
            {
                return convertView;
            }

            switch (value)
            {
                case ProviderFilter.MembersFirst:
                    viewText.Text = GetString(Resource.String.find_provider_filter_members_first);
                    break;

                case ProviderFilter.MembersFirstPlatinum:
                    viewText.Text = GetString(Resource.String.find_provider_filter_platinum);
                    break;

                case ProviderFilter.MembersFirstUltimate:
                    viewText.Text = GetString(Resource.String.find_provider_members_first_ultimate);
                    break;

                default:
                    viewText.Text = GetString(Resource.String.find_provider_filter_all);
                    break;
            }

            return viewText;
        }

        /// <summary>
        /// Doctor and MedicalProvider never get the hospital icon, and Hospital always does.
        /// ExtraProvider gets it only when item.IsPractice is true; for example, an ExtraProvider
        /// item with IsPractice false shows the medical icon. Any other category also gets the
        /// medical icon.
        /// </summary>
        private bool ShouldShowHospitalIcon(Practice item)
        {
            if (ViewModel.ProviderCategory == ProviderCategory.Doctor ||
                ViewModel.ProviderCategory == ProviderCategory.MedicalProvider)
            {
                return false;
            }

            if (ViewModel.ProviderCategory == ProviderCategory.Hospital)
            {
                return true;
            }

            return ViewModel.ProviderCategory == ProviderCategory.ExtraProvider && item.IsPractice;
        }

        private void OnPracticeCallClicked(object sender, EventArgs e)
        {
            // Throws if the sender is not an ImageView or its tag is not a string; the tag is set
            // in BindPracticeView.
            var number = (string)((ImageView)sender).Tag;
            ViewModel.CallProviderCommand.Execute(number);
        }

        private void NavigateBack()
        {
            // Pops synchronously, so the previous fragment is back on screen when this returns.
            Activity.SupportFragmentManager.PopBackStackImmediate();
        }

        /// <summary>
        /// Does nothing without a map. Otherwise it clears the map's callbacks, disposes the old
        /// cluster manager and algorithm, then creates new ones bound to the current map, so
        /// earlier markers do not carry over.
        /// </summary>
        private void ReleaseMap()
        {
            if (Map == null)
            {
                return;
            }

            Map.SetOnMapLoadedCallback(null);
            IsLocationGranted = true;
            if (clusterManager != null)
            {
                // Removing listeners and disposing run under the same lock AddPracticeMarkers
                // takes, so items are not added to a manager while it is torn down. The lock
                // object is the old instance; the new manager is a separate lock object.
                lock (clusterManager)
                {
                    Map.SetOnMarkerClickListener(null);
                    Map.SetOnInfoWindowClickListener(null);
                    clusterManager.Dispose();
                    clusterManager = null;
                }
            }

            if (ClusterAlgorithm != null)
            {
                ClusterAlgorithm.Dispose();
                ClusterAlgorithm = null;
            }

            // A fresh algorithm is created every time, after any previous one has been disposed.
            ClusterAlgorithm = new PreCachingAlgorithmDecorator(new NonHierarchicalDistanceBasedAlgorithm());

            // The renderer calls ConfigureMarker for each rendered item, picks cluster colours
            // through GetClusterColor and reads the filter flag from IsExtraProviderCategory.
            var renderer = new ClusterMarkerContext
            {
                OnItemRenderedAction = ConfigureMarker,
                ClusterColorSelector = new WeakReferenceFunc<StaticCluster, Color>(GetClusterColor, false),
                FilterEnabled = new WeakReferenceFunc<bool>(IsExtraProviderCategory, false)
            };

            // The fragment itself receives item and cluster clicks through its listener
            // interfaces; no info window click listener is set.
            clusterManager = new ClusterManager(Context, Map, renderer, ClusterAlgorithm)
            {
                ClusterItemInfoWindowClickListener = null,
                ClusterItemClickListener = this,
                ClusterClickListener = this
            };

            // Posted rather than called directly, so padding and camera are updated after the new
            // manager is fully in place.
            MainThread.BeginInvokeOnMainThread(UpdateMapPaddingAndCamera);
        }

        /// <summary>
        /// Does nothing until ReleaseMap has created a manager. Items are added to those already
        /// present, and Cluster() then recomputes the clusters.
        /// </summary>
        private void AddPracticeMarkers(IEnumerable<Practice> results)
        {
            if (clusterManager == null)
            {
                return;
            }

            lock (clusterManager)
            {
                // Duplicates are removed by Practice equality, and practices without a valid
                // location are dropped before they are wrapped as cluster items.
                var items = results.ToList().Distinct().Where(x => x.HasValidLocation()).Select(item => new ProviderClusterItem(item)).ToList();
                clusterManager.AddItems(items);
                clusterManager.Cluster();
            }
        }

        #region Event Handling

        /// <summary>
        /// Handles the list view suburb item selected event.
        /// </summary>
        private void OnSuburbItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // A negative position means no row and is ignored. The position indexes
            // ViewModel.Results directly, so the adapter's order must match Results.
            if (e.Position < 0)
            {
                return;
            }

            ViewModel.SelectedSuburb = ViewModel.Results[e.Position];
            HideKeyboard();
        }

        /// <summary>
        /// Refreshes the suburb list when its data changes.
        /// </summary>
        private void OnSuburbDataChanged(object sender, EventArgs e)
        {
            SuburbAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Handles changes to the bottom sheet state.
        /// </summary>
        private void OnSheetStateChanged(object sender, BottomSheetStateChangedEventArgs e)
        {
            // We only need to do anything if the state changed
            if (MapCameraMode == e.State)
            {
                return;
            }

            // MapCameraMode is updated right after this is posted, before the header update runs,
            // so a repeated event with the same state returns early.
            Activity.RunOnUiThread(() =>
            {
                HandleSearchTopView(e.State);
            });

            // Update state
            MapCameraMode = e.State;
        }

        /// <summary>
        /// Called when the selected suburb changes
        /// </summary>
        private void OnSelectedSuburbChanged()
        {
            // Marks data as loaded and clears boundary polygons whether or not a suburb is
            // selected.
            IsDataLoaded = true;
            if (ViewModel.SelectedSuburb != null)
            {
                if (Map != null)
                {
                    // The camera moves only when the map already exists; otherwise the selection
                    // causes no camera move.
                    MainThread.BeginInvokeOnMainThread(MoveCameraToSuburb);
                }
            }

            ClearBoundaryPolygons();
        }

        /// <summary>
        /// Zoom camera to the given positions
        /// </summary>
        /// <param name="obj">Enumerable list</param>
        private void ZoomToPositions(IEnumerable<IList<Position>> polygons)
        {
            // Gathers every valid point from all polygons into one bounds, so the camera frames
            // them all together.
            var bc = new LatLngBounds.Builder();
            var hasPoints = false;

            foreach (var item in polygons)
            {
                for (var i = 0; i < item.Count; i++)
                {
                    var position = item[i];
                    // Null positions are skipped, along with null coordinates where their type
                    // allows null.
                    if (position?.Latitude == null || position?.Longitude == null)
                    {
                        continue;
                    }

                    bc.Include(PositionExtensions.ToLatLng(position));
                    hasPoints = true;
                }
            }

            // Building bounds with no included point throws, so an empty or all-null input returns
            // here. For example, two polygons holding one null entry and one point each still give
            // bounds spanning the two points.
            if (!hasPoints)
            {
                return;
            }

            var bounds = bc.Build();
            if (bounds == null)
            {
                return;
            }

            // 7 dp in pixels; on a screen with density 3 that is about 21 px of margin around the
            // bounds.
            var padding = (int)DisplayExtensions.DpToPixels(7f); // offset from edges of the map in pixels
            CameraUpdate cu = CameraUpdateFactory.NewLatLngBounds(bounds, padding);

            // Map is read again when the posted action runs, so the animation is skipped if the
            // map is gone by then.
            MainThread.BeginInvokeOnMainThread(() => { Map?.AnimateCamera(cu); });
        }
        #endregion
    }
}
