/*
 * Manages the view side of the provider map screen. It caches map marker icons, applies window
 * insets, and rebuilds the toolbar, spinners, result list and suburb autocomplete from a saved
 * Bundle. It also draws suburb boundary polygons on the Google map with fade animations and maps
 * category spinner choices onto the view model. RestoreViewState wires the adapters to view-model
 * collections, applies any saved selections and map bounds, then requests the map with
 * GetMapAsync. Boundary drawing shares the transitionSet and searchAreaPolygons fields with the
 * fade-out path, so a redraw fades out and replaces the previous polygons.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using CommunityToolkit.Mvvm.Messaging;
using GoogleMapsUtils.Android.Clustering;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.MyBravavel.Droid;
using Newtonsoft.Json;
using Color = Android.Graphics.Color;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>,
        GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Gets the bitmap descriptor.
        /// </summary>
        /// <returns>The bitmap descriptor.</returns>
        /// <param name="partnershipType">Partnership type.</param>
        [SuppressMessage(
    "Style",
    "IDE0072:Add missing cases",
    Justification = "Too many enums to account for.")]
        private BitmapDescriptor GetPartnershipMarker(PartnershipType partnershipType)
        {
            // Icons are cached per partnership type in PartnershipMarkerIcons, so each drawable is
            // loaded from resources only on its first request. Types handled by the default branch
            // are not cached and get the shared DefaultMarkerIcon value.
            if (PartnershipMarkerIcons.TryGetValue(partnershipType, out var result))
            {
                return result;
            }

            switch (partnershipType)
            {
                case PartnershipType.Partner:
                    var partnerDescriptor = BitmapDescriptorFactory.FromResource(Resource.Drawable.map_pin_partner);
                    PartnershipMarkerIcons.Add(partnershipType, partnerDescriptor);
                    return partnerDescriptor;
                case PartnershipType.MembersFirstPlatinum:
                    var platinumDescriptor = BitmapDescriptorFactory.FromResource(Resource.Drawable.map_pin_platinum);
                    PartnershipMarkerIcons.TryAdd(partnershipType, platinumDescriptor);
                    return platinumDescriptor;
                case PartnershipType.MembersFirstUltimate:
                    // The ultimate tier is drawn with the same platinum drawable, but it is cached
                    // under its own key.
                    var ultimateDescriptor = BitmapDescriptorFactory.FromResource(Resource.Drawable.map_pin_platinum);
                    PartnershipMarkerIcons.TryAdd(partnershipType, ultimateDescriptor);
                    return ultimateDescriptor;
                default:
                    return DefaultMarkerIcon.Value;
            }
        }

        private bool IsExtraProvider()
        {
            return ViewModel.ProviderCategory == ProviderCategory.ExtraProvider;
        }

        private void HideKeyboard()
        {
            // Falls back to a new View when nothing has focus, so the window token is read from a
            // non-null view.
            View view = Activity.CurrentFocus ?? new View(this.Context);
            var inputMethodManager = Activity?.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager == null)
            {
                return;
            }

            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        private WindowInsetsCompat ApplyWindowInsets(WindowInsetsCompat insets)
        {
            // The static Equals treats two nulls as equal, so repeated identical insets skip the
            // padding work.
            if (Equals(windowInsets, insets))
            {
                return windowInsets;
            }

            windowInsets = insets;

            // Null insets give zero padding on both edges.
            var top = insets?.SystemWindowInsetTop ?? 0;
            var bottom = insets?.SystemWindowInsetBottom ?? 0;

            // The bottom sheet pads only its bottom edge, while the root view pads both top and
            // bottom to keep content clear of the system bars.
            bottomSheet?.SetPadding(0, 0, 0, bottom);
            View?.SetPadding(0, top, 0, bottom);

            return windowInsets;
        }

        private void SetWindowInsetsListener(View rootView)
        {
            // The listener is created once and reused if the root view is set up again.
            if (mapViewState == null)
            {
                mapViewState = new InsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(rootView, mapViewState);
        }

        private void RestoreViewState(Bundle savedInstanceState)
        {
            filterSpinner.Visibility = ViewStates.Gone;
            toolbar.Title = string.Empty;
            collapsingToolbar.Clickable = true;

            // The custom title bar and both category and type spinners are set up only when hosted
            // in an AppCompatActivity, because they live in the support action bar's custom view.
            if (Activity is AppCompatActivity compatActivity)
            {
                compatActivity.SetSupportActionBar(toolbar);

                compatActivity.SupportActionBar.SetCustomView(Resource.Layout.find_provider_titlebar);
                compatActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);

                positionSpinner = compatActivity.SupportActionBar.CustomView.FindViewById<AppCompatSpinner>(Resource.Id.spinner);
                memberBadge = compatActivity.SupportActionBar.CustomView.FindViewById<TextView>(Resource.Id.title);

                if (positionSpinner != null)
                {
                    positionSpinner.Adapter = BindingExtensions.BindItemsObservable<ProviderCategory>(
                        ViewModel.ProviderCategories,
                        GetCategoryRowView,
                        GetCategoryView);
                }

                providerTypeSpinner.Adapter = BindingExtensions.BindItemsObservable<ProviderType>(
                    ViewModel.ProviderTypes,
                    GetProviderTypeRowView,
                    GetProviderTypeView);
            }

            toolbar.SetNavigationIcon(Resource.Drawable.ic_close);

            toolbar.SetNavigationContentDescription(Resource.String.close);

            toolbar.SetCollapsible(false);

            var resultsLayoutManager = new LinearLayoutManager(Context);

            ResultsList.SetLayoutManager(resultsLayoutManager);

            var decorationColor = new Color(ContextCompat.GetColor(Context, Resource.Color.input_text_dark_gray));
            ResultsList.AddItemDecoration(
                new ItemSpacingDecoration(
                    decorationColor,
                    1f,
                    suburbInput.PaddingLeft,
                    suburbInput.PaddingRight,
                    AnimationTarget.Enter));

            // Each result row is bound by BindPracticeView from the
            // fragment_find_provider_layout_cell layout, and taps go to OnResultItemClick.
            ResultsList.SetAdapter(
                    RecyclerAdapterFactory.Create<Practice>(
                        ViewModel.ListResults,
                        BindPracticeView,
                        Resource.Layout.fragment_find_provider_layout_cell,
                        OnResultItemClick));

            providerListAdapter = new BottomSheetStateListener();

            ActiveBackgroundColor = new Color(ContextCompat.GetColor(Context, Resource.Color.success_green));
            InactiveBackgroundColor = new Color(ContextCompat.GetColor(Context, Resource.Color.white));

            providerFilterValue = BindingExtensions.BindItemsObservable<ProviderFilter>(
                ViewModel.ProviderFilters,
                GetFilterHeaderView,
                GetFilterView);

            filterSpinner.Adapter = providerFilterValue;

            if (savedInstanceState != null)
            {
                isFirstLoad = true;

                // -1 is the "nothing saved" marker for both spinner indexes and is checked again
                // before any selection is applied.
                var intIndexOfProviderType = savedInstanceState.GetInt("selectedProviderType", -1);
                var intIndexOfProviderCategory = savedInstanceState.GetInt("selectedProviderCategory", -1);

                // Refreshes the type list in the view model before a saved value is written back
                // into it.
                ViewModel.UpdateProviderTypes();

                if (intIndexOfProviderCategory != -1)
                {
                    ViewModel.ProviderType = (ProviderType)intIndexOfProviderCategory;
                }

                UpdateToggleVisibility();

                // Defaults of -91 and -181 lie just outside valid latitude and longitude, so a
                // missing key fails the range check below. In that case lastLocation and
                // bottomRightPosition keep their current values. A saved pair such as -33.87,
                // 151.21 passes.
                var intSouthwestLatitude = savedInstanceState.GetDouble("SouthwestLatitude", -91);
                var intSouthwestLongitude = savedInstanceState.GetDouble("SouthwestLongitude", -181);
                var intNortheastLatitude = savedInstanceState.GetDouble("NortheastLatitude", -91);
                var intNortheastLongitude = savedInstanceState.GetDouble("NortheastLongitude", -181);

                if (intSouthwestLatitude.IsInRange(-90, 90)
                    && intSouthwestLongitude.IsInRange(-180, 180)
                    && intNortheastLatitude.IsInRange(-90, 90)
                    && intNortheastLongitude.IsInRange(-180, 180))
                {
                    this.lastLocation = new Position() { Longitude = intSouthwestLongitude, Latitude = intSouthwestLatitude };
                    this.bottomRightPosition = new Position() { Longitude = intNortheastLongitude, Latitude = intNortheastLatitude };
                }

                // The same key holds either a JSON-serialised SuburbInfo or a plain search term.
                // Text like "Bondi" fails to parse and becomes the search term, as does JSON that
                // deserialises to null.
                searchText = savedInstanceState.GetString("SortedLocations", string.Empty);

                if (!string.IsNullOrEmpty(searchText))
                {
                    // A deserialisation failure also treats the text as a plain search term.
                    try
                    {
                        var deserialisedLocation = JsonConvert.DeserializeObject<SuburbInfo>(searchText);

                        if (deserialisedLocation != null)
                        {
                            ViewModel.SelectedSuburb = deserialisedLocation;
                        }
                        else
                        {
                            ViewModel.SearchTerm = searchText;
                        }
                    }
                    catch (Exception)
                    {
                        ViewModel.SearchTerm = searchText;
                    }
                }

                // GetFloat returns 0 when the key is absent.
                minZoomLevel = savedInstanceState.GetFloat("listViewSwitchValue");

                MapOverlayView.SetBackgroundColor(InactiveBackgroundColor);

                if (intIndexOfProviderType > -1)
                {
                    positionSpinner.SetSelection(intIndexOfProviderType);
                }

                if (intIndexOfProviderCategory > -1)
                {
                    providerTypeSpinner.SetSelection(intIndexOfProviderCategory);
                }

                // Without a saved value, the filter spinner selects its first entry.
                var intFilterSpinnerType = savedInstanceState.GetInt("filterSpinnerType", 0);
                filterSpinner.SetSelection(intFilterSpinnerType);

                // A missing key gives 0, which is cast to the filter enum's zero value.
                var intViewModelFilter = savedInstanceState.GetInt("viewModelFilter");
                ViewModel.ProviderFilter = (ProviderFilter)intViewModelFilter;
            }
            else
            {
                isLayoutListenerAttached = false;

                // On a fresh start, the map is reset instead of being restored from saved bounds.
                ResetMap();

                if (!ViewModel.IsOshcMember)
                {
                    // Non-OSHC members start on the last category in the list.
                    positionSpinner.SetSelection(ViewModel.ProviderCategories.Count - 1);
                }
            }

            emptyView.LayoutParameters = new AbsListView.LayoutParams(0, 0, 0);

            suburbInput.ImeOptions = ImeAction.Done;

            resultsAdapter = new FilterableItemAdapter
            {
                ItemViewFactory = GetSuburbView,
                DataSource = ViewModel
            };

            // Suburb suggestions appear from the first typed character, supplied by the view model
            // through FilterableItemAdapter.
            suburbInput.Threshold = 1;
            suburbInput.Adapter = resultsAdapter;

            lastState = NetworkState.Second;
            // A new completion source is created before the map is requested, so each restore
            // waits on a fresh map-ready task.
            mapReadySource = new TaskCompletionSource<GoogleMap>();

            MapFragment.GetMapAsync(this);
        }

        [SuppressMessage("Style", "IDE0028:Use collection initializers", Justification = "Style duplication")]
        private void DrawSuburbBoundary()
        {
            // Returns when the view model has no boundary. The sequence is read into a local array
            // here, before FadeOutBoundary below asks the view model to clear its boundary.
            if (ViewModel.SuburbBoundary?.ToArray() is not IList<Position>[] boundary)
            {
                return;
            }

            // Polygons can't be added until the map is available.
            if (googleMap == null)
            {
                return;
            }

            // Any running fade-in is cancelled, and a fresh set is built for the new polygons.
            transitionSet?.Cancel();
            transitionSet = new AnimatorSet();

            // Existing polygons fade out and remove themselves when their animations end. Their
            // animators hold their own polygon references, so clearing the list afterwards does
            // not stop that removal.
            if (searchAreaPolygons != null)
            {
                FadeOutBoundary();
            }
            else
            {
                searchAreaPolygons = new List<Polygon>();
            }

            searchAreaPolygons?.Clear();
            foreach (var polygon in boundary)
            {
                // New polygons start with a transparent stroke of width 5 so the fade-in below can
                // bring them into view.
                var polygonOptions = new PolygonOptions()
                    .InvokeStrokeColor((int)Color.Transparent)
                    .InvokeStrokeWidth(5);

                foreach (var point in polygon)
                {
                    polygonOptions.Add(point.ToLatLng());
                }

                searchAreaPolygons?.Add(googleMap.AddPolygon(polygonOptions));
            }

            // Each new polygon's stroke animates from transparent to dark_grey_alpha_45 over 600
            // ms, and all of them play together.
            var showPolygonAnimators = CreatePolygonFadeInAnimators(searchAreaPolygons);

            if (showPolygonAnimators == null)
            {
                return;
            }

            transitionSet.PlayTogether(showPolygonAnimators);
            transitionSet.StartDelay = 0;
            transitionSet.SetDuration(600);
            transitionSet.Start();
        }

        private List<Animator> CreatePolygonFadeInAnimators(List<Polygon> currentPolygons)
        {
            if (currentPolygons == null)
            {
                return null;
            }

            var alphaAnimators = new List<Animator>();
            // The target colour is the semi-transparent dark grey resource, resolved against the
            // activity.
            var animatedColor = new Color(ContextCompat.GetColor(this.Activity, Resource.Color.dark_grey_alpha_45));

            foreach (var polygon in currentPolygons)
            {
                // OfArgb interpolates the colour channel by channel through the polygon's
                // "strokeColor" property, starting from its current stroke colour.
                var animator = ObjectAnimator.OfArgb(polygon, "strokeColor", polygon.StrokeColor, animatedColor);

                animator?.SetDuration(600);
                // The end listener attached to each fade-in animator has an empty body.
                animator?.AddListener(new AnimationEndListener(() =>
                {
                }));

                alphaAnimators.Add(animator);
            }

            return alphaAnimators;
        }

        private List<Animator> CreatePolygonFadeOutAnimators(List<Polygon> currentPolygons)
        {
            if (currentPolygons == null)
            {
                return null;
            }

            var alphaAnimators = new List<Animator>();

            foreach (var polygon in currentPolygons)
            {
                // Fades each stroke to transparent, and the end listener removes the polygon from
                // the map once the fade finishes.
                var animator = ObjectAnimator.OfArgb(polygon, "strokeColor", polygon.StrokeColor, Color.Transparent);

                animator?.SetDuration(600);
                animator?.AddListener(new AnimationEndListener(() =>
                {
                    polygon.Remove();
                }));

                alphaAnimators.Add(animator);
            }

            return alphaAnimators;
        }

        private void FadeOutBoundary()
        {
            // Cancels the shared set so a running fade-in does not keep changing the colours being
            // faded out. The fade-out animators are started one by one rather than through
            // transitionSet, so a later Cancel of that set leaves them running.
            transitionSet?.Cancel();

            var animators = CreatePolygonFadeOutAnimators(searchAreaPolygons);

            if (animators != null)
            {
                foreach (var item in animators)
                {
                    item.Start();
                }

                // The view model's boundary is cleared only when there was a polygon list to fade.
                ViewModel.ClearSuburbBoundary();
            }
        }

        private void OnCategorySelected()
        {
            // Position 0 and "no selection" (-1) are ignored, so only later entries change the
            // category.
            if (positionSpinner.SelectedItemPosition == -1 || positionSpinner.SelectedItemPosition == 0)
            {
                return;
            }

            // OSHC members are always switched to Doctor, and the provider type spinner is hidden.
            if (ViewModel.IsOshcMember)
            {
                ViewModel.ProviderCategory = ProviderCategory.Doctor;
                providerTypeSpinner.Visibility = ViewStates.Gone;
                return;
            }

            // An index past the end of the list yields the enum's zero value instead of throwing.
            var category = ViewModel.ProviderCategories.ElementAtOrDefault(positionSpinner.SelectedItemPosition);

            ViewModel.ProviderCategory = category;

            // Choosing Hospital also sends a PlaceholderMarker message through the messenger.
            if (category == ProviderCategory.Hospital)
            {
                messengerLazy.Value.Send(new PlaceholderMarker());
            }
        }

        private void RefreshCategoryVisibility()
        {
            // Passes the view model's current category to the OnCategorySelected overload that
            // takes a category.
            OnCategorySelected(ViewModel.ProviderCategory);
        }

        private ViewStates GetCategoryVisibility(ProviderCategory category)
        {
            switch (category)
            {
                // default(ProviderCategory) is the enum's zero value, grouped with Hospital and
                // Doctor. For these, OSHC members get Gone, which frees the layout space, while
                // others get Invisible, which keeps it. Every other category is shown.
                case default(ProviderCategory):
                case ProviderCategory.Hospital:
                case ProviderCategory.Doctor:
                    if (ViewModel.IsOshcMember)
                    {
                        return ViewStates.Gone;
                    }

                    return ViewStates.Invisible;
                default:
                    return ViewStates.Visible;
            }
        }

        private void UpdateCategoryAndType()
        {
            // Reapplies the view model's current category and type together through
            // ApplyProviderSelection.
            ApplyProviderSelection(ViewModel.ProviderCategory, ViewModel.ProviderType);
        }
    }
}
