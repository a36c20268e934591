/*
 * Builds and restores this fragment's on-screen state. It caches map marker icons per partnership
 * tier, hides the soft keyboard, pads views for system bar insets, wires the toolbar, spinners,
 * results list and suburb search, and restores search, filter and map viewport values from a saved
 * bundle. RestoreViewState ends by requesting the map asynchronously, and DrawSuburbBoundary does
 * nothing until Map is set. SheetAnimatorSet is shared by boundary drawing and clearing, and each
 * of them cancels the running set before starting new animations. SuburbPolygons holds the
 * boundary polygons currently drawn on the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using GoogleMapsUtils.Android.Clustering;

namespace App.Claims
{
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Checks the PartnershipIcons cache first, so each known tier's descriptor is built from
        /// its drawable only once; Add on the Partner branch is reached only after the lookup has
        /// missed. Platinum and Ultimate share one drawable but are cached under separate keys. Any
        /// other type returns the shared default icon and is never cached, so it goes through the
        /// switch on every call.
        /// </summary>
        private BitmapDescriptor GetPartnershipMarker(PartnershipType partnershipType)
        {
            if (this.PartnershipIcons.TryGetValue(partnershipType, out BitmapDescriptor cachedIcon) == false)
            {
                switch (partnershipType)
                {
                    case PartnershipType.Partner:
                        BitmapDescriptor partnerIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_marker_partner);
                        this.PartnershipIcons.Add(partnershipType, partnerIcon);
                        return partnerIcon;
                    case PartnershipType.MembersFirstPlatinum:
                        BitmapDescriptor platinumIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_marker_mf);
                        this.PartnershipIcons.TryAdd(partnershipType, platinumIcon);
                        return platinumIcon;
                    case PartnershipType.MembersFirstUltimate:
                        BitmapDescriptor ultimateIcon = BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_marker_mf);
                        this.PartnershipIcons.TryAdd(partnershipType, ultimateIcon);
                        return ultimateIcon;

                    default:
                        return this.DefaultMarkerIcon.Value;
                }
            }
            else
            {
                return cachedIcon;
            }
        }

        private bool IsExtraProviderCategory()
        {
            return this.ViewModel.ProviderCategory == ProviderCategory.ExtraProvider;
        }

        private void HideKeyboard()
        {
            // With nothing focused, a new unattached View supplies the window token, so the token
            // lookup below has a non-null view to read from.
            View focusedView = this.Activity.CurrentFocus ?? new View(this.Context);
            // The input method service is fetched by a resource-string name and cast, and the
            // null-conditional chain skips hiding when the service or the cast gives null.
            InputMethodManager inputMethodManager = this.Activity?
                .GetSystemService(ResourceStrings.GetString(22784))?
                .JavaCast<InputMethodManager>();
            inputMethodManager?
                .HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// When the new insets equal the stored ones, the stored value is returned and no padding
        /// is touched, so repeated identical dispatches do nothing. Otherwise, with a top inset of
        /// 24 and a bottom inset of 48, the bottom sheet gets padding (0,0,0,48) and the root view
        /// gets (0,24,0,48). Null insets give zero padding on both views.
        /// </summary>
        private WindowInsetsCompat ApplyWindowInsets(WindowInsetsCompat insets)
        {
            if (object.Equals(this.WindowInsets, insets))
            {
                return this.WindowInsets;
            }

            this.WindowInsets = insets;

            var topSystemBar = insets?.SystemWindowInsetTop ?? 0;
            var bottomSystemBar = insets?.SystemWindowInsetBottom ?? 0;
            View searchLayout = this.BottomSheetView;
            searchLayout?.SetPadding(0, 0, 0, bottomSystemBar);
            View rootView = this.View;
            rootView?.SetPadding(0, topSystemBar, 0, bottomSystemBar);
            return this.WindowInsets;
        }

        /// <summary>
        /// Creates the InsetsListener lazily and reuses the same instance on later calls, so every
        /// registered view shares one listener that holds this fragment.
        /// </summary>
        private void SetupInsetsListener(View view)
        {
            if (this.MapState == null)
            {
                this.MapState = new ProviderMapFragment2.InsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(view, this.MapState);
        }

        /// <summary>
        /// Adapters are attached before the restore branch runs, so the SetSelection calls later in
        /// this method index into lists that are already bound. The saved-state branch restores
        /// categories, filters, viewport, zoom and search text. The fresh-start branch only resets
        /// layout hooking and picks a default category.
        /// </summary>
        private void RestoreViewState(Bundle savedInstanceState)
        {
            this.ProviderFilterSpinner.Visibility = ViewStates.Gone;
            this.NavigationToolbar.Title = string.Empty;
            this.CollapsingToolbar.Clickable = true;

            // The title spinner, title text and sort adapter are set up only when the host is an
            // AppCompatActivity, because they live in the support action bar's custom view.
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.SetSupportActionBar(this.NavigationToolbar);
                appCompatActivity.SupportActionBar.SetCustomView(Resource.Layout.make_layout_title_toolbar);
                appCompatActivity.SupportActionBar.SetDisplayShowCustomEnabled(true);
                this.ProviderTypeSpinner = appCompatActivity.SupportActionBar.CustomView.FindViewById<AppCompatSpinner>(Resource.Id.spTitle);
                this.ResultsTitle = appCompatActivity.SupportActionBar.CustomView.FindViewById<TextView>(Resource.Id.txtTitle);

                // Custom dropdown text styling
                if (this.ProviderTypeSpinner != null)
                {
                    this.ProviderTypeSpinner.Adapter = BindingFactory.CreateSpinnerAdapter<ProviderCategory>(this.ViewModel.ProviderCategories, this.CreateProviderCategoryItemView, this.CreateProviderCategoryView);
                }

                this.SortSpinner.Adapter = BindingFactory.CreateSpinnerAdapter<ProviderType>(this.ViewModel.ProviderTypes, this.CreateProviderTypeItemView, this.CreateProviderTypeView);
            }

            this.NavigationToolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_material);
            this.NavigationToolbar.SetNavigationContentDescription(Resource.String.accessibility_button_close);
            this.NavigationToolbar.SetCollapsible(false);
            this.ResultsList.SetLayoutManager(new LinearLayoutManager(this.Context));

            var dividerColour = new Color(ContextCompat.GetColor(this.Context, Resource.Color.colorSubtleGrey));
            // The divider is 1 pixel thick and is inset by the search field's left and right
            // padding, so list dividers line up with the search text.
            this.ResultsList.AddItemDecoration(new LineItemDecoration(dividerColour, 1, this.SearchInput.PaddingLeft, this.SearchInput.PaddingRight, PopDirection.Up));
            this.ResultsList.SetAdapter(RecyclerAdapterFactory.Create<Practice>(this.ViewModel.ListResults, this.BindPracticeView, Resource.Layout.item_provider_result, this.OnResultItemClick));
            this.MarkerIcons = new PracticeResultsHelper();

            this.SelectedBackgroundColor = new Color(ContextCompat.GetColor(this.Context, Resource.Color.accentPrimary));
            this.DefaultBackgroundColor = new Color(ContextCompat.GetColor(this.Context, Resource.Color.colorWhite));

            this.ProviderFilterChoices = BindingFactory.CreateSpinnerAdapter<ProviderFilter>(this.ViewModel.ProviderFilters, this.CreateFilterTitleView, this.CreateFilterLabelView);
            this.ProviderFilterSpinner.Adapter = this.ProviderFilterChoices;

            if (savedInstanceState != null)
            {
                // Marks that a restore is in progress before any restored values are pushed into
                // the view model or spinners.
                this.IsPendingRestore = true;

                // The set mode radio group and dropdowns are set via binding.
                var categoryIndex = savedInstanceState.GetInt(ResourceStrings.GetString(22865), -1);
                var providerTypeIndex = savedInstanceState.GetInt(ResourceStrings.GetString(22882), -1);
                // Provider types are refreshed before the saved value is applied. The same saved
                // int is cast to the ProviderType enum here and is also used further down as the
                // sort spinner's position.
                this.ViewModel.UpdateProviderTypes();
                if (providerTypeIndex != -1)
                {
                    this.ViewModel.ProviderType = (ProviderType)providerTypeIndex;
                }

                this.UpdateToggleButtonVisibility();

                // GPS Bundle encoding
                var topLeftLatitude = savedInstanceState.GetDouble(ResourceStrings.GetString(22976), -91);
                // The defaults -91 and -181 lie just outside valid latitude and longitude ranges,
                // so a missing key fails the range check and leaves the cached corners unset.
                var topLeftLongitude = savedInstanceState.GetDouble(ResourceStrings.GetString(22996), -181);
                var bottomRightLatitude = savedInstanceState.GetDouble(ResourceStrings.GetString(23017), -91);
                var bottomRightLongitude = savedInstanceState.GetDouble(ResourceStrings.GetString(23209), -181);
                // All four coordinates must pass the check. If even one fails, neither corner is
                // cached, which keeps the top-left and bottom-right pair consistent.
                if (FileSizeFormatter.IsInRange(topLeftLatitude, -90, 90) &&
                    FileSizeFormatter.IsInRange(topLeftLongitude, -180, 180) &&
                    FileSizeFormatter.IsInRange(bottomRightLatitude, -90, 90) &&
                    FileSizeFormatter.IsInRange(bottomRightLongitude, -180, 180))
                {
                    this.CachedTopLeftPosition = new Position
                    {
                        Longitude = topLeftLongitude,
                        Latitude = topLeftLatitude
                    };
                    this.CachedBottomRightPosition = new Position
                    {
                        Longitude = bottomRightLongitude,
                        Latitude = bottomRightLatitude
                    };
                }

                // The saved text is either a serialized PostcodeSuburb or a plain search term. A
                // null result is treated as a plain term. A parse exception also treats the text as
                // a plain term.
                this.SearchText = savedInstanceState.GetString(ResourceStrings.GetString(23238), string.Empty);
                if (string.IsNullOrEmpty(this.SearchText) == false)
                {
                    try
                    {
                        // A plain term such as an unquoted suburb name is not valid JSON, so it
                        // takes the catch path and becomes the search term.
                        var suburb = JsonConvert.DeserializeObject<PostcodeSuburb>(this.SearchText);
                        if (suburb == null)
                        {
                            this.ViewModel.SearchTerm = this.SearchText;
                        }
                        else
                        {
                            this.ViewModel.SelectedSuburb = suburb;
                        }
                    }
                    catch (Exception)
                    {
                        this.ViewModel.SearchTerm = this.SearchText;
                    }
                }

                // Without an explicit default, a missing zoom key yields 0.
                this.CachedZoomLevel = savedInstanceState.GetFloat(ResourceStrings.GetString(23269));

                // Setup filter search results.
                this.MapBackgroundView.SetBackgroundColor(this.DefaultBackgroundColor);
                if (categoryIndex > -1)
                {
                    this.ProviderTypeSpinner.SetSelection(categoryIndex);
                }

                if (providerTypeIndex > -1)
                {
                    this.SortSpinner.SetSelection(providerTypeIndex);
                }

                // The spinner position defaults to 0. The view model's filter is read from a
                // separate key further down, and that read also gives 0 when the key is absent.
                var filterIndex = savedInstanceState.GetInt(ResourceStrings.GetString(23350), 0);
                this.ProviderFilterSpinner.SetSelection(filterIndex);
                var filterInt = savedInstanceState.GetInt(ResourceStrings.GetString(23395));

                //(This is correct mapping of enum. binding mapping was incorrectly set up)
                this.ViewModel.ProviderFilter = (ProviderFilter)filterInt;
            }
            else
            {
                // On a fresh start, layout hooking is reset so the selection update on the main
                // thread can run against the new views.
                this.IsGlobalLayoutHooked = false;
                this.UpdateSelectionOnMainThread();

                if (this.ViewModel.IsOshcMember == false)
                {
                    // Members for whom IsOshcMember is false start on the last entry in the
                    // category list.
                    this.ProviderTypeSpinner.SetSelection(this.ViewModel.ProviderCategories.Count - 1);
                }
            }

            // Gives the placeholder a zero-size layout so it takes up no space.
            this.placeholderView.LayoutParameters = new AbsListView.LayoutParams(0, 0, 0);

            this.SearchInput.ImeOptions = ImeAction.Done;
            this.SuburbAdapter = new SuburbSuggestionAdapter
            {
                ItemViewFactory = this.CreateSuburbItemView,
                ViewModel = this.ViewModel,
            };
            // Suburb suggestions start appearing after one typed character.
            this.SearchInput.Threshold = 1;
            this.SearchInput.Adapter = this.SuburbAdapter;
            this.MapCameraMode = BottomSheetState.Collapsed;
            // A new completion source is put in place before the asynchronous map request is
            // issued, so the request of this view creation has its own source.
            this.MapReadySource = new TaskCompletionSource<GoogleMap>();

            // Map Setup, must be done once the layout has been inflated.
            this.MapFragment.GetMapAsync(this);
        }

        /// <summary>
        /// The boundary is copied to an array first. ClearBoundaryPolygons also clears the view
        /// model's boundary, so drawing continues from this copy. Nothing happens until both a
        /// boundary and the map exist.
        /// </summary>
        private void DrawSuburbBoundary()
        {
            var boundaries = this.ViewModel.SuburbBoundary?.ToArray();

            if (boundaries == null || this.Map == null)
            {
                return;
            }

            // Cancel the currently running animation so that new added polygons dont animate again.
            AnimatorSet runningAnimation = this.SheetAnimatorSet;
            runningAnimation?.Cancel();
            // A fresh set replaces the cancelled one, so the fade-in below does not reuse a
            // cancelled set.
            this.SheetAnimatorSet = new AnimatorSet();

            // Remove any polygons currently on the map.
            if (this.SuburbPolygons != null)
            {
                // Existing polygons fade out on their own animators and remove themselves from the
                // map, so emptying the list below drops only the references.
                this.ClearBoundaryPolygons();
            }
            else
            {
                this.SuburbPolygons = new List<Polygon>();
            }

            this.SuburbPolygons?.Clear();

            for (int index = 0; index < boundaries.Length; index++)
            {
                IList<Position> boundary = boundaries[index];

                // For each polygon create and add a polygon options.
                PolygonOptions polygonOptions = new PolygonOptions()
                    .InvokeStrokeColor((int)Color.Transparent)
                    .InvokeStrokeWidth(5);
                // Positions that are null are skipped, so a boundary with gaps still yields a
                // polygon made of the remaining points.
                foreach (Position position in boundary)
                {
                    if (position != null)
                    {
                        polygonOptions.Add(PositionExtensions.ToLatLng(position));
                    }
                }

                // Each boundary becomes its own map polygon with a transparent stroke of width 5;
                // the fade-in then animates that stroke to the border colour.
                this.SuburbPolygons?.Add(this.Map.AddPolygon(polygonOptions));
            }

            if (this.SuburbPolygons != null && this.SuburbPolygons.Any())
            {
                List<Animator> animators = this.CreateBoundaryFadeInAnimators(this.SuburbPolygons);
                if (animators == null)
                {
                    return;
                }

                // All polygons fade in together over 600 ms with no delay.
                this.SheetAnimatorSet.PlayTogether(animators);
                this.SheetAnimatorSet.SetDuration(600);
                this.SheetAnimatorSet.StartDelay = 0;
                this.SheetAnimatorSet.Start();
            }
        }

        /// <summary>
        /// Returns null for a null or empty list. For each non-null polygon, it builds a 600 ms
        /// ARGB animator on the property named by the resource string, running from the current
        /// stroke colour to the badge border colour. Its listener action sets the fill to that same
        /// colour.
        /// </summary>
        private List<Animator> CreateBoundaryFadeInAnimators(List<Polygon> polygons)
        {
            if (polygons == null || polygons.Any() == false)
            {
                return null;
            }

            var fadeColor = new Color(ContextCompat.GetColor(this.Activity, Resource.Color.badgeBorder));

            List<Animator> animators = new List<Animator>();
            foreach (Polygon polygon in polygons)
            {
                if (polygon != null)
                {
                    var colorAnimator = ObjectAnimator.OfArgb(
                        polygon,
                        ResourceStrings.GetString(25651),
                        polygon.StrokeColor, (int)fadeColor);

                    // SetDuration returns the animator itself, so a null from the factory carries
                    // through and is filtered out before the list is built.
                    Animator fadeIn = colorAnimator?.SetDuration(600);

                    fadeIn?.AddListener(new ProviderMapFragment2.ActionAnimatorListener(() => polygon.FillColor = (int)fadeColor));

                    if (fadeIn != null)
                    {
                        animators.Add(fadeIn);
                    }
                }
            }

            return animators;
        }

        /// <summary>
        /// Mirrors the fade-in builder, animating each non-null polygon's stroke from its current
        /// colour to transparent over 600 ms. Its listener action calls the polygon's Remove,
        /// taking it off the map.
        /// </summary>
        private List<Animator> CreateBoundaryFadeOutAnimators(List<Polygon> polygons)
        {
            if (polygons == null || polygons.Any() == false)
            {
                return null;
            }

            List<Animator> animators = new List<Animator>();
            foreach (var polygon in polygons)
            {
                if (polygon != null)
                {
                    var colorAnimator = ObjectAnimator.OfArgb(
                        polygon,
                        ResourceStrings.GetString(25736),
                        polygon.StrokeColor, (int)Color.Transparent);

                    Animator fadeOut = colorAnimator?.SetDuration(600);

                    fadeOut?.AddListener(new ProviderMapFragment2.ActionAnimatorListener(new Action(polygon.Remove)));

                    if (fadeOut != null)
                    {
                        animators.Add(fadeOut);
                    }
                }
            }

            return animators;
        }

        /// <summary>
        /// Cancels the shared set first. It then starts each fade-out animator on its own rather
        /// than in SheetAnimatorSet, so a later cancel of that set does not stop polygons that are
        /// already leaving. SuburbPolygons is not emptied here; DrawSuburbBoundary does that.
        /// </summary>
        private void ClearBoundaryPolygons()
        {
            // Cancel the currently running animation.
            AnimatorSet runningAnimation = this.SheetAnimatorSet;
            runningAnimation?.Cancel();

            if (this.SuburbPolygons != null && this.SuburbPolygons.Any())
            {
                List<Animator> animators = this.CreateBoundaryFadeOutAnimators(this.SuburbPolygons);

                if (animators != null)
                {
                    foreach (Animator animator in animators)
                    {
                        animator.Start();
                    }

                    // The view model's boundary is cleared only when fade-out animators were
                    // built, which means at least one polygon existed.
                    this.ViewModel.ClearSuburbBoundary();
                }
            }
        }
    }
}
