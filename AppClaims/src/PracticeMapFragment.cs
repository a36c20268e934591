/*
 * Shows the details of one practice, with a static map preview, contact rows, a partnership badge
 * with descriptive text and a list of providers in the practice, all driven by a
 * ProviderDetailsViewModel. OnCreateView inflates the layout and caches its views, and
 * OnActivityCreated binds commands, fills the provider list and asks for the map asynchronously.
 * AttachBindings then keeps text, visibility and badge styling in step with
 * ViewModel.ProviderParameter.Practice. The map marker is placed by OnMapReady or by
 * MapReadyLoadMapLocation, whichever runs once both the map and a practice with a location exist,
 * and the shared _mapReady flag keeps the other from adding a second marker. While the fragment is
 * resumed, OnGlobalLayout sizes the map and lifts the floating button.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Google.Android.Material.FloatingActionButton;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using LinearLayoutManager = AndroidX.RecyclerView.Widget.LinearLayoutManager;

namespace App.Claims
{
    /// <summary>
    /// Also serves as its own global-layout listener and map-ready callback, so the lifecycle
    /// methods register this instance directly.
    /// </summary>
    public class PracticeMapFragment : ViewModelFragment2<ProviderDetailsViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, IOnMapReadyCallback
    {
        /// <summary>
        /// Horizontal anchor for the default marker icon, as a fraction of the icon width measured
        /// from its left edge; it pairs with a vertical anchor of 1, the bottom edge.
        /// </summary>
        private const float MarkerIconXAnchor = 0.28f;
        /// <summary>
        /// Anchors for the platinum and partner icons, as fractions of icon width and height, so
        /// each icon's point sits on the practice coordinate.
        /// </summary>
        private const float PlatinumMarkerIconXAnchor = 0.44f;
        private const float PartnerMarkerIconXAnchor = 0.46f;
        private const float PartnerMarkerIconYAnchor = 0.62f;
        private const float PlatinumMarkerIconYAnchor = 0.72f;
        /// <summary>
        /// Zoom level used for the single camera move; it is high enough to show the streets right
        /// around the practice.
        /// </summary>
        private const float MapZoom = 18f;
        /// <summary>
        /// The map is never shorter than the fragment height divided by this value, using integer
        /// division.
        /// </summary>
        private const int MapHeightRatio = 3;
        private SupportMapFragment _mapFragment;
        private ScrollView _scrollView;
        private FloatingActionButton _actionButton;
        private TextView _specialtyName;
        private TextView _bulletPointText;
        private View _hospitalStatusView;
        private RecyclerView _specialtiesRecyclerView;
        private ImageView _providersIcon;
        private TextView _practiceName;
        private TextView _duration;
        private TextView _address;
        private TextView _phoneNumber;
        private TextView _phoneNumberTitle;
        private TextView _attributes;
        private TextView _additionalInfo;
        private TextView _webPage;
        private View _durationRow;
        private ImageView _telephone;
        private View _webPageRow;

        /// <summary>
        /// Set in OnMapReady and disposed in ReleaseAndroidReferences; it stays null until the
        /// asynchronous map request completes.
        /// </summary>
        private GoogleMap _map;
        /// <summary>
        /// True once a marker has been added and the camera moved, whichever method did it; cleared
        /// only when the map is released.
        /// </summary>
        private bool _mapReady;

        public PracticeMapFragment()
        {
        }

        /// <summary>
        /// Called by the Xamarin.Android runtime when it needs a managed wrapper for an existing
        /// Java fragment instance.
        /// </summary>
        public PracticeMapFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with a null root, so the root element's layout parameters are not resolved
            // against a parent here.
            View sv = inflater.Inflate(Resource.Layout.fragment_hospital_details, null);

            if (sv == null)
            {
                return null;
            }

            _scrollView = sv.FindViewById<ScrollView>(Resource.Id.content_scroll_view);
            // The map is a nested fragment declared in this layout, so it is looked up through the
            // child fragment manager rather than the view tree.
            _mapFragment = ((SupportMapFragment)ChildFragmentManager.FindFragmentById(Resource.Id.map_fragment));
            _actionButton = sv.FindViewById<FloatingActionButton>(Resource.Id.directionsAction);
            _specialtyName = sv.FindViewById<TextView>(Resource.Id.specialtyName);
            if (_specialtyName != null)
            {
                // The text appearance is applied first and the white color after it, so the color
                // overrides any color the style sets.
                _specialtyName.SetTextAppearance(Resource.Style.BravavelTextView_PracticeDetailPageCategoryName);
                _specialtyName.SetTextColor(Color.White);
            }

            _bulletPointText = sv.FindViewById<TextView>(Resource.Id.membersFirstBulletPoint);
            _hospitalStatusView = sv.FindViewById(Resource.Id.providerStatusViewholder);
            _specialtiesRecyclerView = sv.FindViewById<RecyclerView>(Resource.Id.specialties_recycler_view);
            _providersIcon = sv.FindViewById<ImageView>(Resource.Id.providersIcon);
            _practiceName = sv.FindViewById<TextView>(Resource.Id.practiceName);
            _duration = sv.FindViewById<TextView>(Resource.Id.practiceDuration);
            _address = sv.FindViewById<TextView>(Resource.Id.practiceAddress);
            _phoneNumber = sv.FindViewById<TextView>(Resource.Id.phoneNumber);
            _phoneNumberTitle = sv.FindViewById<TextView>(Resource.Id.phoneNumber);
            _attributes = sv.FindViewById<TextView>(Resource.Id.practiceAttributes);
            _additionalInfo = sv.FindViewById<TextView>(Resource.Id.additionalInfo);
            _webPage = sv.FindViewById<TextView>(Resource.Id.webLink);
            _webPageRow = sv.FindViewById<View>(Resource.Id.webLinkRow);
            _telephone = sv.FindViewById<ImageView>(Resource.Id.telephone);
            _durationRow = sv.FindViewById<View>(Resource.Id.practiceDurationRow);

            return sv;
        }

        /// <summary>
        /// The layout listener is only attached while resumed, so map and button sizing runs only
        /// for a visible fragment.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            ViewTreeObserver observer = View.ViewTreeObserver;

            if (observer == null)
            {
                return;
            }

            observer.AddOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Removes the same listener added in OnResume, so callbacks stop once the fragment is
        /// paused.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            ViewTreeObserver observer = View.ViewTreeObserver;

            if (observer == null)
            {
                return;
            }

            observer.RemoveOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Runs after OnCreateView, so every cached view field is set by the time commands and the
        /// adapter are attached here.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            BindingFactory2.SetCommand(_phoneNumber, ResourceStrings.GetString(23897), ViewModel.CallProviderCommand);
            BindingFactory2.SetCommand(_actionButton, ResourceStrings.GetString(23897), ViewModel.NavigateCommand);
            BindingFactory2.SetCommand(_webPage, ResourceStrings.GetString(23897), ViewModel.ShowWebPageCommand);
            _webPage.PaintFlags |= Android.Graphics.PaintFlags.UnderlineText;
            _specialtiesRecyclerView.Visibility = ViewStates.Visible;

            // Asynchronous: OnMapReady is called later with the map, which may be before or after
            // the practice is known.
            _mapFragment.GetMapAsync(this);

            _specialtiesRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            _specialtiesRecyclerView.OverScrollMode = OverScrollMode.Never;

            // The adapter is only created when the provider list exists; otherwise the recycler
            // view has a layout manager but no adapter.
            if (ViewModel.ProviderParameter?.ProvidersInPractice != null)
            {
                // Each list item is a string, built by GetSpecialityViewHolder and filled by
                // BindSpecialityViewHolder.
                var adapter = BindingFactory.GetRecyclerAdapter<string, RecyclerView.ViewHolder>(ViewModel.ProviderParameter.ProvidersInPractice, this.BindSpecialityViewHolder, this.GetSpecialityViewHolder, null);
                _specialtiesRecyclerView.SetAdapter(adapter);
            }

            // On a fresh start there is no scroll position to restore.
            if (savedInstanceState == null)
            {
                return;
            }

            // Restored after the adapter is set, so the layout manager can apply the saved
            // position to the current items.
            var layoutManagerSavedState = savedInstanceState.GetParcelable(ResourceStrings.GetString(23947)) as IParcelable;
            _specialtiesRecyclerView.GetLayoutManager().OnRestoreInstanceState(layoutManagerSavedState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the list's layout manager state in the bundle so a recreated fragment can
            // restore its scroll position.
            outState.PutParcelable(ResourceStrings.GetString(23962), _specialtiesRecyclerView.GetLayoutManager().OnSaveInstanceState());
        }

        /// <summary>
        /// Called on every layout pass of the fragment view while resumed; it resizes the map and
        /// offsets the floating button from the measured heights.
        /// </summary>
        public void OnGlobalLayout()
        {
            int mapHeight;
            ViewGroup.LayoutParams parms;
            var viewHeight = View.Height;
            // The main content view belongs to the hosting activity, not this fragment, so it is
            // found through Activity.
            var parentView = Activity.FindViewById<View>(Resource.Id.main_content);

            var marginLayout = parentView?.LayoutParameters as ViewGroup.MarginLayoutParams;
            if (marginLayout != null)
            {
                // Height the map must cover below the main content: for a 1200 px view and a
                // parent bottom of 1000 with a 100 px bottom margin this is 900, leaving 300.
                var parentHeightWithMargin = parentView.Bottom - marginLayout.BottomMargin;

                // Takes the larger of one third of the view and the space the parent leaves; in
                // the example 1200 / 3 = 400 beats 300, so the map is 400 px tall.
                mapHeight = Math.Max(viewHeight / MapHeightRatio, viewHeight - parentHeightWithMargin);
                parms = _mapFragment.View.LayoutParameters;
                if (parms != null)
                {
                    parms.Height = mapHeight;

                    // Layout parameters are assigned back so the view picks up the new height.
                    _mapFragment.View.LayoutParameters = parms;
                }
            }

            // set half way height for the fab
            var actionButtonHeight = _actionButton.Height;
            if (_actionButton.LayoutParameters is ViewGroup.MarginLayoutParams layoutParams)
            {
                // A negative top margin of half the button's height, e.g. -28 for a 56 px button,
                // pulls it up so it straddles the edge of the view above.
                layoutParams.TopMargin = -actionButtonHeight / 2;

                _actionButton.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// Runs once the requested map is ready. The map is turned into a static preview, and the
        /// marker is placed here only if the practice and its location are already known and no
        /// marker exists yet.
        /// </summary>
        public void OnMapReady(GoogleMap map)
        {
            _map = map;

            _map.SetIndoorEnabled(false);
            // Disabling gestures means the user cannot pan or zoom, so the camera stays where
            // MoveCamera puts it.
            _map.UiSettings.SetAllGesturesEnabled(false);
            _map.UiSettings.ZoomControlsEnabled = false;

            _map.UiSettings.CompassEnabled = false;
            _map.UiSettings.MyLocationButtonEnabled = false;

            // A null parameter, practice or location leaves the map empty; MapReadyLoadMapLocation
            // adds the marker later when the practice binding fires.
            if (ViewModel.ProviderParameter == null)
            {
                return;
            }

            if (ViewModel.ProviderParameter.Practice == null || ViewModel.ProviderParameter.Practice.Location == null)
            {
                return;
            }

            // Guards against a second marker when MapReadyLoadMapLocation has already run.
            if (_mapReady)
            {
                return;
            }

            var location = new LatLng(ViewModel.ProviderParameter.Practice.Location.Latitude, ViewModel.ProviderParameter.Practice.Location.Longitude);
            var markerOptions = new MarkerOptions().SetPosition(location).SetTitle(ViewModel.ProviderParameter.Practice.Name).SetSnippet(ViewModel.ProviderParameter.Practice.Address);
            // Picks the icon and anchor from the practice's partnership type before the marker is
            // added.
            this.SetMarkerIcon(ViewModel.ProviderParameter.Practice, markerOptions);
            _map.AddMarker(markerOptions);
            // Set before the camera move so both placement paths see the marker as done.
            _mapReady = true;
            var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(location, MapZoom);
            _map.MoveCamera(cameraUpdate);
        }

        /// <summary>
        /// Disposes each cached Android wrapper and nulls its field before the base release.
        /// Clearing _mapReady with the map lets a later map get a new marker.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (_mapFragment != null)
            {
                _mapFragment.Dispose();
                _mapFragment = null;
            }

            if (_scrollView != null)
            {
                _scrollView.Dispose();
                _scrollView = null;
            }

            if (_actionButton != null)
            {
                _actionButton.Dispose();
                _actionButton = null;
            }

            if (_practiceName != null)
            {
                _practiceName.Dispose();
                _practiceName = null;
            }

            if (_duration != null)
            {
                _duration.Dispose();
                _duration = null;
            }

            if (_address != null)
            {
                _address.Dispose();
                _address = null;
            }

            if (_phoneNumber != null)
            {
                _phoneNumber.Dispose();
                _phoneNumber = null;
            }

            if (_phoneNumberTitle != null)
            {
                _phoneNumberTitle.Dispose();
                _phoneNumberTitle = null;
            }

            if (_attributes != null)
            {
                _attributes.Dispose();
                _attributes = null;
            }

            if (_webPage != null)
            {
                _webPage.Dispose();
                _webPage = null;
            }

            if (_durationRow != null)
            {
                _durationRow.Dispose();
                _durationRow = null;
            }

            if (_telephone != null)
            {
                _telephone.Dispose();
                _telephone = null;
            }

            if (_webPageRow != null)
            {
                _webPageRow.Dispose();
                _webPageRow = null;
            }

            if (_map != null)
            {
                _map.Dispose();
                _map = null;
                _mapReady = false;
            }

            if (_specialtyName != null)
            {
                _specialtyName.Dispose();
                _specialtyName = null;
            }

            if (_bulletPointText != null)
            {
                // Clickable spans are cleared before disposal so no span actions stay attached to
                // the text view.
                TextSpanExtensions.ClearClickableSpans(_bulletPointText);
                _bulletPointText.Dispose();
                _bulletPointText = null;
            }

            if (_specialtiesRecyclerView != null)
            {
                _specialtiesRecyclerView.Dispose();
                _specialtiesRecyclerView = null;
            }

            if (_providersIcon != null)
            {
                _providersIcon.Dispose();
                _providersIcon = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Binds view state to the view model, one way from source to view. Most bindings read
        /// ViewModel.ProviderParameter.Practice and derive a value from it, so one practice change
        /// updates all the rows together.
        /// </summary>
        protected override void AttachBindings()
        {
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._practiceName.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h.Name));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.Duration, () => this._duration.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._address.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h.Address));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._phoneNumber.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h.PhoneNumber));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._attributes.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h.Attributes));
            // Empty text fields collapse with Gone, so a practice without attributes shows no
            // blank row; the same pattern follows for duration, phone, web page and additional
            // info.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._attributes.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h.Attributes) ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.Duration, () => this._duration.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h) ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.Duration, () => this._durationRow.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h) ? ViewStates.Gone : ViewStates.Visible));
            // These two watch the phone number itself rather than the practice, so the phone icon
            // and number hide together when the number is empty.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice.PhoneNumber, () => this._telephone.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h) ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice.PhoneNumber, () => this._phoneNumber.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h) ? ViewStates.Gone : ViewStates.Visible));
            // Places the map marker when the practice changes, covering the case where the map was
            // ready before the practice was known.
            this.AddBinding(BindingFactory2.CreateSourceBinding(this, () => ViewModel.ProviderParameter.Practice, BindingMode.Default, null, null).WhenSourceChanges(this.MapReadyLoadMapLocation));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._webPage.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h.Web));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._webPage.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h.Web) ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._webPageRow.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h.Web) ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._additionalInfo.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h.AdditionalInfo));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._additionalInfo.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => string.IsNullOrEmpty(h.AdditionalInfo) ? ViewStates.Gone : ViewStates.Visible));
            // The badge title and bullet text show for the four partnership types IsPartner
            // accepts; any other type hides them.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._specialtyName.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => this.IsPartner(h.Type) ? ViewStates.Visible : ViewStates.Gone));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._bulletPointText.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => this.IsPartner(h.Type) ? ViewStates.Visible : ViewStates.Gone));
            // The status view is narrower than the badge: it shows only for MembersFirstPlatinum
            // and Partner, not for MembersFirst or MembersFirstUltimate.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._hospitalStatusView.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => (h.Type == PartnershipType.MembersFirstPlatinum || h.Type == PartnershipType.Partner) ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._specialtyName.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(this.ChooseTitle));
            // Rebuilds the bullet text and its clickable link each time the practice changes.
            this.AddBinding(BindingFactory2.CreateSourceBinding(this, () => ViewModel.ProviderParameter.Practice, BindingMode.Default, null, null).WhenSourceChanges(() => this.SetBullet(ViewModel.ProviderParameter.Practice)));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._specialtyName.Background, BindingMode.Default, null, null).ConvertSourceToTarget(this.TypeToBackground));
            // Invisible rather than Gone, so the map keeps its space in the layout while there is
            // no location to show.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.Practice, () => this._mapFragment.View.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => (h != null && h.Location != null) ? ViewStates.Visible : ViewStates.Invisible));
            // Both the list and its icon hide when there is no provider list, matching the adapter
            // only being created when the list exists.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.ProvidersInPractice, () => this._specialtiesRecyclerView.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h != null ? ViewStates.Visible : ViewStates.Gone));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderParameter.ProvidersInPractice, () => this._providersIcon.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(h => h != null ? ViewStates.Visible : ViewStates.Gone));
        }

        /// <summary>
        /// Builds one list row from the specialities_item layout, inflated against the parent but
        /// not attached, since RecyclerView attaches rows itself.
        /// </summary>
        private RecyclerView.ViewHolder GetSpecialityViewHolder(ViewGroup parent, int viewType)
        {
            var layoutInflater = LayoutInflater.FromContext(parent.Context);
            var holder = layoutInflater?.Inflate(Resource.Layout.specialities_item, parent, false);

            return new ItemViewHolder2(holder);
        }

        /// <summary>
        /// Writes the provider string into the row only when the row's root view is itself a
        /// TextView; any other row is left unchanged.
        /// </summary>
        private void BindSpecialityViewHolder(RecyclerView.ViewHolder viewHolder, string data, int position)
        {
            if (viewHolder is ItemViewHolder2 cell && cell.ItemView is TextView textView)
            {
                textView.Text = data;
            }
        }

        /// <summary>
        /// True for MembersFirstPlatinum, MembersFirstUltimate, Partner and MembersFirst; every
        /// other type, including the default, gives false.
        /// </summary>
        private bool IsPartner(PartnershipType type)
        {
            switch (type)
            {
                case PartnershipType.MembersFirstPlatinum:
                case PartnershipType.MembersFirstUltimate:
                case PartnershipType.Partner:
                case PartnershipType.MembersFirst:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the badge background: a color per partnership type on a shape with a large corner
        /// radius that rounds its ends. A null practice or an unlisted type keeps the color
        /// transparent, so the badge shows no fill.
        /// </summary>
        private Android.Graphics.Drawables.Drawable TypeToBackground(Practice value)
        {
            var color = Color.Transparent;

            if (value != null)
            {
                switch (value.Type)
                {
                    case PartnershipType.MembersFirstPlatinum:
                        color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(base.Activity, Resource.Color.platinumPartnership));
                        break;

                    case PartnershipType.Partner:
                        color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(base.Activity, Resource.Color.greenPartnership));
                        break;

                    case PartnershipType.MembersFirst:
                        color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(base.Activity, Resource.Color.membersFirstBackground));
                        break;

                    case PartnershipType.MembersFirstUltimate:
                        color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(base.Activity, Resource.Color.partnershipUltimateBackground));
                        break;
                }
            }

            var shape = new Android.Graphics.Drawables.GradientDrawable();
            shape.SetCornerRadius(200);
            shape.SetColor(color);

            return shape;
        }

        /// <summary>
        /// Returns the badge title string for the four partnership types, and an empty string for a
        /// null practice or any other type.
        /// </summary>
        private string ChooseTitle(Practice practice)
        {
            if (practice == null)
            {
                return string.Empty;
            }

            switch (practice.Type)
            {
                case PartnershipType.MembersFirstPlatinum:
                    return GetString(Resource.String.hospital_details_page_platinum_header);

                case PartnershipType.Partner:
                    return GetString(Resource.String.hospital_details_page_provider_type_provider);

                case PartnershipType.MembersFirst:
                    return GetString(Resource.String.hospital_details_page_members_first_header);

                case PartnershipType.MembersFirstUltimate:
                    return GetString(Resource.String.hospital_details_page_partnership_ultimate_header);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fills the bullet text for the practice's partnership type and attaches a tappable link
        /// that opens partnership info. Old spans are cleared first so a link from a previous
        /// practice does not stay on the text.
        /// </summary>
        private void SetBullet(Practice practice)
        {
            TextSpanExtensions.ClearClickableSpans(_bulletPointText);

            if (practice == null)
            {
                return;
            }

            var partnership = practice.Type;
            switch (partnership)
            {
                case PartnershipType.MembersFirstPlatinum:
                    var platinumText = GetString(Resource.String.hospital_details_page_platinum_description);
                    var platinumBounds = GetString(Resource.String.hospital_details_page_platinum_info);
                    _bulletPointText.Text = platinumText;
                    // The second string is the link text; SetInformation makes it clickable after
                    // the description has been set as the text.
                    this.SetInformation(platinumBounds, () => this.ShowPartnershipInfo());
                    break;
                case PartnershipType.Partner:
                    var partnerText = GetString(Resource.String.partner_provider_description);
                    var partnerBounds = GetString(Resource.String.hospital_details_page_can_order_test);
                    _bulletPointText.Text = partnerText;
                    this.SetInformation(partnerBounds, () => this.ShowPartnershipInfo());
                    break;
                case PartnershipType.MembersFirst:
                    // MembersFirst text depends on the provider type in the search criteria rather
                    // than on the practice, so it is delegated to SetPartnershipText.
                    this.SetPartnershipText(ViewModel.ProviderParameter);
                    break;
                case PartnershipType.MembersFirstUltimate:
                    var description = GetString(Resource.String.hospital_details_page_partnership_ultimate_description);
                    var canOrderTestText = GetString(Resource.String.hospital_details_page_partnership_ultimate_can_order_test);
                    _bulletPointText.Text = description;
                    this.SetInformation(canOrderTestText, () => this.ShowPartnershipInfo());
                    break;
                default:
                    // Unlisted types get empty text; with spans already cleared the view shows
                    // nothing.
                    _bulletPointText.Text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Chooses text by the search criteria's ProviderType: podiatry, dentist, physiotherapist
        /// and chiropractor share one text, and optical has its own. For any other provider type
        /// this method sets neither text nor link.
        /// </summary>
        private void SetPartnershipText(ProviderSearchCriteria provider)
        {
            switch (provider.Type)
            {
                case ProviderType.Podiatry:
                case ProviderType.Dentist:
                case ProviderType.Physiotherapist:
                case ProviderType.Chiropractor:
                    var canOrderTests = GetString(Resource.String.hospital_details_page_you_get_upfront_info);
                    var operation = GetString(Resource.String.hospital_details_page_can_order_gnya_tests);
                    _bulletPointText.Text = canOrderTests;
                    this.SetInformation(operation, () => this.ShowPartnershipInfo());
                    break;

                case ProviderType.Optical:
                    var toGetAnEye = GetString(Resource.String.hospital_details_page_to_get_an_eye);
                    var canOrderTest = GetString(Resource.String.hospital_details_page_can_order_an_eye_test);
                    _bulletPointText.Text = toGetAnEye;
                    this.SetInformation(canOrderTest, () => this.ShowPartnershipInfo());
                    break;
            }
        }

        /// <summary>
        /// Passes the link text, the MembersFirst color and the click action to
        /// TextSpanExtensions.ApplyClickableSpan on the bullet text, which callers have already
        /// set.
        /// </summary>
        private void SetInformation(string information, Action clickAction)
        {
            var providerPartnershipColor = new Color(AndroidX.Core.Content.ContextCompat.GetColor(base.Activity, Resource.Color.membersFirstBackground));
            TextSpanExtensions.ApplyClickableSpan(_bulletPointText, information, providerPartnershipColor, clickAction, "");
        }

        /// <summary>
        /// Runs the view model's partnership info command with no parameter; used as the click
        /// action of every bullet link.
        /// </summary>
        private void ShowPartnershipInfo()
        {
            ViewModel.ShowPartnershipInfoCommand.Execute(null);
        }

        /// <summary>
        /// Sets the marker icon and the anchor point that is placed on the coordinate, as fractions
        /// of the icon size. Partner and platinum icons use their own anchors; every other type
        /// uses 0.28 across and the bottom edge.
        /// </summary>
        private void SetMarkerIcon(Practice practice, MarkerOptions markerOptions)
        {
            var icon = this.GetMarkerIcon(practice.Type);

            switch (practice.Type)
            {
                case PartnershipType.Partner:
                    markerOptions.SetIcon(icon);
                    markerOptions.Anchor(PartnerMarkerIconXAnchor, PartnerMarkerIconYAnchor);
                    break;
                case PartnershipType.MembersFirstPlatinum:
                    markerOptions.SetIcon(icon);
                    markerOptions.Anchor(PlatinumMarkerIconXAnchor, PlatinumMarkerIconYAnchor);
                    break;
                default:
                    markerOptions.SetIcon(icon);
                    markerOptions.Anchor(MarkerIconXAnchor, 1);
                    break;
            }
        }

        /// <summary>
        /// Maps Partner and MembersFirstPlatinum to their own drawables; all other types, including
        /// MembersFirst and MembersFirstUltimate, share the default marker drawable.
        /// </summary>
        private BitmapDescriptor GetMarkerIcon(PartnershipType partnershipType)
        {
            int drawable;
            switch (partnershipType)
            {
                case PartnershipType.Partner:
                    drawable = Resource.Drawable.map_preview_partner_resigster;
                    break;

                case PartnershipType.MembersFirstPlatinum:
                    drawable = Resource.Drawable.map_preview_platinum_resigster;
                    break;

                default:
                    drawable = Resource.Drawable.map_preview_resigster;
                    break;
            }

            return BitmapDescriptorFactory.FromResource(drawable);
        }

        /// <summary>
        /// Places the marker once a practice with a location arrives after the map is ready. It
        /// does nothing while the map is null or a marker already exists, so later practice changes
        /// do not move the marker.
        /// </summary>
        private void MapReadyLoadMapLocation()
        {
            if (_map != null && !_mapReady)
            {
                if (ViewModel.ProviderParameter == null || ViewModel.ProviderParameter.Practice == null || ViewModel.ProviderParameter.Practice.Location == null)
                {
                    return;
                }

                // Clears the map first, so it holds only the one marker added below.
                _map.Clear();

                var location = new LatLng(ViewModel.ProviderParameter.Practice.Location.Latitude, ViewModel.ProviderParameter.Practice.Location.Longitude);
                var markerOptions = new MarkerOptions().SetPosition(location).SetTitle(ViewModel.ProviderParameter.Practice.Name).SetSnippet(ViewModel.ProviderParameter.Practice.Address);
                this.SetMarkerIcon(ViewModel.ProviderParameter.Practice, markerOptions);
                _map.AddMarker(markerOptions);
                _mapReady = true;
                var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(location, MapZoom);
                _map.MoveCamera(cameraUpdate);
            }
        }
    }
}
