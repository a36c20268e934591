/*
 * Builds a contact screen that shows phone numbers, email and advice lines chosen by the view
 * model's cover type, plus the nearest centre's name, address and a fixed map marker. OnCreateView
 * inflates the layout and caches each view, and SetupUIComponents then requests the map
 * asynchronously and registers the fragment as a global layout listener on the map's view.
 * AttachBindings ties view text and visibility to view model properties; a nearest-centre change
 * redraws the marker on the UI thread, and an InfoType change requests a new layout. When the map
 * arrives, OnMapReady removes its controls and draws the marker. OnGlobalLayout sizes the map view
 * to at least half the window height plus the theme's action bar size, or to zero when the map is
 * hidden. OnResume and OnPause pair the click handlers, and ReleaseAndroidReferences disposes and
 * nulls each cached view and the map.
 */
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Google.Android.Material.AppBar;
using Google.Android.Material.FloatingActionButton;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// Shows the contact details and the nearest centre on a map.
    /// </summary>
    public class NearestCentreFragment : BaseFragment<ContactUsViewModel>, IOnMapReadyCallback, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private CollapsingToolbarLayout collapsingToolbarLayout;
        private Toolbar toolbar;
        /// <summary>
        /// Found through ChildFragmentManager rather than the inflated view because the map is a
        /// nested fragment; its View is used later for the visibility bindings and for resizing in
        /// OnGlobalLayout.
        /// </summary>
        private SupportMapFragment mapFragment;
        private View contentHideView;
        private TextView txtPrimaryNumber;
        private TextView txtGeneralHeader;
        private TextView txtCustomerServices;
        private TextView txtOverseasNumber;
        private TextView txtEmailInfo;
        private TextView txtSecondaryInfo;
        private View viewSecondaryLine;
        private View viewVisitUsLine;
        private TextView txtVisitUsName;
        private TextView txtVisitUsAddress;
        private TextView txtHealthAdviceNumber;
        private TextView txtInfo;
        private TextView txtMedicalAdvice;
        private TextView txtVisitUsHeader;
        private FloatingActionButton btnChatWithUs;
        private ImageView imgCoastalBarrier;
        /// <summary>
        /// Null until OnMapReady runs. UpdateMapMarker and MoveToLocation return early while it is
        /// null, and OnMapReady draws whatever centre is already set, so a centre that arrives
        /// before the map still appears.
        /// </summary>
        private GoogleMap googleMap;
        private LinearLayout healthAdvice;
        private View viewPrimaryLine;
        private TextView txtPrimaryLabel;
        private TextView txtEmailAddress;
        private TextView txtLiveChatHeader;
        private TextView txtLiveChatDescription;
        private ImageView imgLiveChat;
        private View liveChatButton;
        /// <summary>
        /// Holds the map fragment's view as it was when the layout listener was added, so
        /// ReleaseAndroidReferences can remove the listener from that view even though mapFragment
        /// is disposed and nulled earlier in that method.
        /// </summary>
        private View mapView;

        /// <summary>
        /// Initializes a new instance of the <see cref="NearestCentreFragment"/> class.
        /// </summary>
        public NearestCentreFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NearestCentreFragment"/> class.
        /// </summary>
        public NearestCentreFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false, so the container is used only for layout parameters and the
            // fragment manager adds the returned view itself.
            var view = inflater.Inflate(Resource.Layout.ContactBravavelFragment, container, false);
            // On a null inflation result the method returns before any field is assigned or
            // SetupUIComponents runs, so every view field stays null.
            if (view == null)
            {
                return null;
            }

            ScreenName = StringTable2.Text051;

            collapsingToolbarLayout = view.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);
            toolbar = view.FindViewById<Toolbar>(Resource.Id.app_toolbar);
            mapFragment = (SupportMapFragment)ChildFragmentManager.FindFragmentById(Resource.Id.map);
            contentHideView = view.FindViewById<View>(Resource.Id.content);
            txtPrimaryNumber = view.FindViewById<TextView>(Resource.Id.contact_primary_number_text);
            txtGeneralHeader = view.FindViewById<TextView>(Resource.Id.contact_primary_number_label);
            txtCustomerServices = view.FindViewById<TextView>(Resource.Id.contact_primary_number_open_hours);
            txtOverseasNumber = view.FindViewById<TextView>(Resource.Id.default_overseas_number_text);
            txtSecondaryInfo = view.FindViewById<TextView>(Resource.Id.default_overseas_number_label);
            viewSecondaryLine = view.FindViewById<View>(Resource.Id.default_overseas_number_layout);
            txtEmailInfo = view.FindViewById<TextView>(Resource.Id.default_overseas_number_open_hours);
            txtVisitUsName = view.FindViewById<TextView>(Resource.Id.contact_nearest_centre_name);
            txtVisitUsAddress = view.FindViewById<TextView>(Resource.Id.contact_nearest_centre_address);
            txtHealthAdviceNumber = view.FindViewById<TextView>(Resource.Id.contact_health_advice_number);
            txtInfo = view.FindViewById<TextView>(Resource.Id.contact_health_advice_text);
            txtMedicalAdvice = view.FindViewById<TextView>(Resource.Id.health_advice_opening_hours);
            txtVisitUsHeader = view.FindViewById<TextView>(Resource.Id.nearest_center_title);
            healthAdvice = view.FindViewById<LinearLayout>(Resource.Id.health_advice_number_layout);
            viewVisitUsLine = view.FindViewById<View>(Resource.Id.center_name_layout);
            btnChatWithUs = view.FindViewById<FloatingActionButton>(Resource.Id.contact_navigate_button);
            viewPrimaryLine = view.FindViewById<View>(Resource.Id.email_contact_layout);
            txtPrimaryLabel = view.FindViewById<TextView>(Resource.Id.email_contact_label);
            txtEmailAddress = view.FindViewById<TextView>(Resource.Id.email_contact_text);
            txtLiveChatHeader = view.FindViewById<TextView>(Resource.Id.message_us_header);
            txtLiveChatDescription = view.FindViewById<TextView>(Resource.Id.message_us_label);
            imgLiveChat = view.FindViewById<ImageView>(Resource.Id.message_us_icon);
            liveChatButton = view.FindViewById<View>(Resource.Id.message_us_clickable_view);
            // Must follow the lookups above, because SetupUIComponents dereferences toolbar,
            // mapFragment, txtVisitUsAddress and collapsingToolbarLayout.
            SetupUIComponents();

            return view;
        }

        /// <summary>
        ///Called when the map is ready.
        /// </summary>
        /// <param name="p0">Map instance.</param>
        public void OnMapReady(GoogleMap p0)
        {
            googleMap = p0;

            // Disable the map toolbar
            if (googleMap?.UiSettings == null)
            {
                return;
            }

            googleMap.UiSettings.MapToolbarEnabled = false;
            googleMap.UiSettings.MyLocationButtonEnabled = false;
            googleMap.UiSettings.ZoomControlsEnabled = false;
            googleMap.UiSettings.CompassEnabled = false;
            googleMap.SetIndoorEnabled(false);
            // Draws the marker for the centre already on the view model; later centre changes
            // reach the map through RequestMapLayout.
            UpdateMapMarker();
            // Turning off all gestures leaves the map as a fixed preview that the user cannot pan
            // or zoom.
            googleMap.UiSettings.SetAllGesturesEnabled(false);
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause so each resume holds exactly one
            // subscription; without the removal, a tap after several resumes would run its command
            // several times.
            toolbar.NavigationClick += OnNavigateBack;
            btnChatWithUs.Click += OnChatWithUsClicked;
            liveChatButton.Click += OnLiveChatClicked;
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            // Removal mirrors the three subscriptions in OnResume one for one, before base.OnPause
            // runs.
            toolbar.NavigationClick -= OnNavigateBack;
            btnChatWithUs.Click -= OnChatWithUsClicked;
            liveChatButton.Click -= OnLiveChatClicked;
            base.OnPause();
        }

        /// <inheritdoc />
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The host window is stretched to match its parent in both directions before the base
            // class runs.
            if (Activity?.Window != null)
            {
                Activity.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }

            base.OnActivityCreated(savedInstanceState);

            // All three phone views run the same CallCommand on the event named by the same
            // StringTable3 entry, each with a different Outcome value, so the command can tell
            // which number was tapped.
            BindingFactory.SetCommand(txtPrimaryNumber, StringTable3.Get(15445), ViewModel.CallCommand, Outcome.First);
            BindingFactory.SetCommand(txtOverseasNumber, StringTable3.Get(15445), ViewModel.CallCommand, Outcome.Second);
            BindingFactory.SetCommand(txtHealthAdviceNumber, StringTable3.Get(15445), ViewModel.CallCommand, Outcome.Third);

            // The toolbar becomes the support action bar, with a navigation description and title
            // taken from resource ids, only when the host is MainActivity; in any other host only
            // the back icon set in SetupUIComponents applies.
            if (Activity is MainActivity mainActivity)
            {
                mainActivity.SetSupportActionBar(toolbar);
                toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
                toolbar.SetNavigationContentDescription(2131951708);
                toolbar.SetTitle(2131952048);
            }
        }

        /// <inheritdoc />
        public void OnGlobalLayout()
        {
            // Stays 0 when the map view is not visible, so the block below collapses the map to
            // zero height.
            var fragmentHeight = 0;
            if (mapFragment?.View == null)
            {
                return;
            }

            if (mapFragment.View.Visibility == ViewStates.Visible)
            {
                int width, height;
                // From API level 30 the window size comes from CurrentWindowMetrics; below that it
                // comes from Display.GetSize. Both give pixel sizes.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
                {
                    var metrics = Activity?.WindowManager?.CurrentWindowMetrics;
                    // With no activity or window manager an empty Rect is used, so width and
                    // height are both 0.
                    var bounds = metrics != null ? metrics.Bounds : new Android.Graphics.Rect();
                    width = bounds.Width();
                    height = bounds.Height();
                }
                else
                {
                    var size = new Android.Graphics.Point();
                    // If any link in the chain is null, GetSize is not called and the Point stays
                    // at 0 by 0.
                    Activity?.WindowManager?.DefaultDisplay?.GetSize(size);
                    width = size.X;
                    height = size.Y;
                }

                // An exact width and an unspecified height let the map view report the height its
                // content wants at full window width.
                mapFragment.View.Measure(
                    View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                    View.MeasureSpec.MakeMeasureSpec(
                        0,
                        MeasureSpecMode.Unspecified));

                var measuredHeight = mapFragment.View.MeasuredHeight;
                // Example: window height 2000 px and an action bar size of 168 px give 1000 + 168
                // = 1168; a measured height of 900 then yields a fragment height of 1168.
                var toolbarHeight = height / 2 + GetStatusBarHeight();
                fragmentHeight = Math.Max(measuredHeight, toolbarHeight);
            }

            if (mapFragment != null)
            {
                // The new height is written only when layout parameters exist, but a layout is
                // requested in either case.
                if (mapFragment.View.LayoutParameters != null)
                {
                    mapFragment.View.LayoutParameters.Height = fragmentHeight;
                }

                mapFragment.View.RequestLayout();
            }
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // The base release runs first, then each view is disposed and its field nulled so
            // later callbacks see null rather than a disposed wrapper.
            base.ReleaseAndroidReferences();

            collapsingToolbarLayout?.Dispose();
            collapsingToolbarLayout = null;

            toolbar?.Dispose();
            toolbar = null;

            mapFragment?.Dispose();
            mapFragment = null;

            contentHideView?.Dispose();
            contentHideView = null;

            txtPrimaryNumber?.Dispose();
            txtPrimaryNumber = null;

            txtGeneralHeader?.Dispose();
            txtGeneralHeader = null;

            txtOverseasNumber?.Dispose();
            txtOverseasNumber = null;

            txtEmailInfo?.Dispose();
            txtEmailInfo = null;

            txtSecondaryInfo?.Dispose();
            txtSecondaryInfo = null;

            viewSecondaryLine?.Dispose();
            viewSecondaryLine = null;

            txtMedicalAdvice?.Dispose();
            txtMedicalAdvice = null;

            txtCustomerServices?.Dispose();
            txtCustomerServices = null;

            viewVisitUsLine?.Dispose();
            viewVisitUsLine = null;

            txtVisitUsName?.Dispose();
            txtVisitUsName = null;

            txtVisitUsHeader?.Dispose();
            txtVisitUsHeader = null;

            txtVisitUsAddress?.Dispose();
            txtVisitUsAddress = null;

            txtHealthAdviceNumber?.Dispose();
            txtHealthAdviceNumber = null;

            txtInfo?.Dispose();
            txtInfo = null;

            imgCoastalBarrier?.Dispose();
            imgCoastalBarrier = null;

            btnChatWithUs?.Dispose();
            btnChatWithUs = null;

            viewPrimaryLine?.Dispose();
            viewPrimaryLine = null;

            txtPrimaryLabel?.Dispose();
            txtPrimaryLabel = null;

            txtEmailAddress?.Dispose();
            txtEmailAddress = null;

            googleMap?.Dispose();
            googleMap = null;

            healthAdvice?.Dispose();
            healthAdvice = null;

            txtLiveChatHeader?.Dispose();
            txtLiveChatHeader = null;

            txtLiveChatDescription?.Dispose();
            txtLiveChatDescription = null;

            imgLiveChat?.Dispose();
            imgLiveChat = null;

            liveChatButton?.Dispose();
            liveChatButton = null;

            // The listener added in SetupUIComponents is detached before the view is disposed and
            // the reference dropped.
            if (mapView != null)
            {
                mapView.ViewTreeObserver?.RemoveOnGlobalLayoutListener(this);
                mapView.Dispose();
                mapView = null;
            }
        }

        /// <inheritdoc />
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // The three phone numbers copy straight into their TextViews with no converter.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PrimaryNumber, () => txtPrimaryNumber.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PrimaryOverseasNumber, () => txtOverseasNumber.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.HealthAdviceNumber, () => txtHealthAdviceNumber.Text, ListStyle.Third, null, null));
            // The email, customer-service and medical-advice texts all derive from InfoType
            // through converters that pick a resource string and insert the time-dependent value
            // from GetString(string).
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtEmailInfo.Text, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(GetOshcEmailString));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtCustomerServices.Text, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(GetOshcPhoneNumberString));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtMedicalAdvice.Text, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(GetMedicalAdviceString));

            // The primary email row and its label appear only for Extras and Combined cover.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => viewPrimaryLine.Visibility, ListStyle.First, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Extras || infoType == CoverType.Combined ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtPrimaryLabel.Visibility, ListStyle.First, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Extras || infoType == CoverType.Combined ? ViewStates.Visible : ViewStates.Gone));
            // The email address text is bound directly, whatever the cover type; its row's
            // visibility comes from the bindings above.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.GoogleEmailAddress, () => txtEmailAddress.Text, ListStyle.First, null, null));
            // The overseas number is hidden only for Extras, while its label, row and email info
            // text are also hidden for Combined, so Combined shows the number without those views.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtOverseasNumber.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Extras ? ViewStates.Gone : ViewStates.Visible));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtSecondaryInfo.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Extras || infoType == CoverType.Combined ? ViewStates.Gone : ViewStates.Visible));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => viewSecondaryLine.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Extras || infoType == CoverType.Combined ? ViewStates.Gone : ViewStates.Visible));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtEmailInfo.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Extras || infoType == CoverType.Combined ? ViewStates.Gone : ViewStates.Visible));
            // Hospital, Premium and Ancillary show the info text and the health advice number and
            // row; any other cover type hides them.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtInfo.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Hospital || infoType == CoverType.Premium || infoType == CoverType.Ancillary ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtHealthAdviceNumber.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Hospital || infoType == CoverType.Premium || infoType == CoverType.Ancillary ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => healthAdvice.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Hospital || infoType == CoverType.Ancillary || infoType == CoverType.Premium ? ViewStates.Visible : ViewStates.Gone));
            // Medical advice hours show only for Ancillary and Premium, matching the cases where
            // GetMedicalAdviceString returns non-empty text.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtMedicalAdvice.Visibility, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(infoType => infoType == CoverType.Ancillary || infoType == CoverType.Premium ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.InfoType, () => txtInfo.Text, ListStyle.Third, CoverType.Hospital, CoverType.Hospital)
                .ConvertSourceToTarget(GetInfoText));
            // A null centre gives empty name and address text, while the visibility bindings below
            // hide those views.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => txtVisitUsAddress.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => bravavelCentre is null ? string.Empty : bravavelCentre.AddressDisplayText));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => txtVisitUsName.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => bravavelCentre is null ? string.Empty : bravavelCentre.Name));

            // Each visit-us view is bound twice, once to IsLocatedInAustralia and once to
            // NearestBravavelCentre, because the visibility depends on both values and a binding
            // only re-runs when its own source changes. Each converter reads the other value from
            // the view model at that moment.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsLocatedInAustralia, () => txtVisitUsAddress.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isLocatedInAustralia => ToggleVisibility(isLocatedInAustralia, ViewModel.NearestBravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsLocatedInAustralia, () => txtVisitUsName.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isLocatedInAustralia => ToggleVisibility(isLocatedInAustralia, ViewModel.NearestBravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsLocatedInAustralia, () => viewVisitUsLine.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isLocatedInAustralia => ToggleVisibility(isLocatedInAustralia, ViewModel.NearestBravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsLocatedInAustralia, () => btnChatWithUs.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isLocatedInAustralia => ToggleVisibility(isLocatedInAustralia, ViewModel.NearestBravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsLocatedInAustralia, () => mapFragment.View.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isLocatedInAustralia => ToggleVisibility(isLocatedInAustralia, ViewModel.NearestBravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => txtVisitUsAddress.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => ToggleVisibility(ViewModel.IsLocatedInAustralia, bravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => txtVisitUsName.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => ToggleVisibility(ViewModel.IsLocatedInAustralia, bravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => viewVisitUsLine.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => ToggleVisibility(ViewModel.IsLocatedInAustralia, bravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => btnChatWithUs.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => ToggleVisibility(ViewModel.IsLocatedInAustralia, bravavelCentre)));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => mapFragment.View.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(bravavelCentre => ToggleVisibility(ViewModel.IsLocatedInAustralia, bravavelCentre)));
            // The header has only the IsLocatedInAustralia binding, so it reads the centre as it
            // stands when that flag changes.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsLocatedInAustralia, () => txtVisitUsHeader.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(isLocatedInAustralia => ToggleVisibility(isLocatedInAustralia, ViewModel.NearestBravavelCentre)));
            // Any centre change redraws the marker through RequestMapLayout, which moves the work
            // onto the UI thread.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.NearestBravavelCentre, ListStyle.First, null, null)
                .WhenSourceChanges(RequestMapLayout));
            // An InfoType change alters which rows are shown, so a layout is requested on the map
            // view; the resulting layout pass runs OnGlobalLayout again, which resizes the map.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.InfoType, ListStyle.First, CoverType.Hospital, CoverType.Hospital)
                .WhenSourceChanges(RequestMapViewLayout));
            // The live chat views follow IsLivePersonAlive each time it changes.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsLivePersonAlive, ListStyle.First, false, false)
                .WhenSourceChanges(SetWelcomePageLiveChatVisibility));
        }

        /// <summary>
        /// The messaging command takes no parameter.
        /// </summary>
        private void OnLiveChatClicked(object sender, EventArgs e)
        {
            ViewModel.StartMessagingCommand.Execute(null);
        }

        /// <summary>
        /// All four live chat views share one visibility so the header, text, icon and tap target
        /// appear and disappear together.
        /// </summary>
        private void SetWelcomePageLiveChatVisibility()
        {
            var chatWithUsVisible = ViewModel.IsLivePersonAlive ? ViewStates.Visible : ViewStates.Gone;

            txtLiveChatHeader.Visibility = chatWithUsVisible;
            txtLiveChatDescription.Visibility = chatWithUsVisible;
            imgLiveChat.Visibility = chatWithUsVisible;
            liveChatButton.Visibility = chatWithUsVisible;
        }

        /// <summary>
        /// This overload takes a format string and differs from the Fragment's GetString(int) by
        /// parameter type. It fills {0} with one of two resource strings, chosen by the
        /// daylight-saving check on the current local time. The choice is made when a converter
        /// runs and is not refreshed until InfoType changes again.
        /// </summary>
        private string GetString(string format)
        {
            var isDaylightSavings = DateTimeExtensions.IsVictoriaDaylightSavingTime(DateTime.Now);

            return string.Format(format, GetString(isDaylightSavings ? 2131952127 : 2131953527));
        }

        /// <summary>
        /// Invisible keeps the view's space in the layout, unlike Gone. Example: located in
        /// Australia with no centre gives Invisible; not located there gives Invisible with or
        /// without a centre; only true together with a centre gives Visible.
        /// </summary>
        private static ViewStates ToggleVisibility(bool locatedInAustralia, BravavelCentre bravavelCentre)
        {
            return !locatedInAustralia || bravavelCentre == null ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>
        /// Google Maps calls must run on the UI thread, so the marker update is posted there from
        /// the binding callback.
        /// </summary>
        private void RequestMapLayout()
        {
            Activity.RunOnUiThread(UpdateMapMarker);
        }

        private void UpdateMapMarker()
        {
            if (googleMap is null)
            {
                return;
            }

            // Clearing comes before the location check, so a centre that becomes null or has no
            // location leaves an empty map rather than the old marker.
            googleMap.Clear();

            if (ViewModel.NearestBravavelCentre?.Location is null)
            {
                return;
            }

            // LatLng and MarkerOptions wrap Java objects; the using blocks dispose the managed
            // wrappers once AddMarker has been called.
            using (var latLng = new LatLng(
                ViewModel.NearestBravavelCentre.Location.Latitude,
                ViewModel.NearestBravavelCentre.Location.Longitude))
            using (var optionsMarker = new MarkerOptions().SetPosition(latLng))
            {
                optionsMarker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_marker));
                // The anchor puts the map position 30% across and halfway down the icon.
                optionsMarker.Anchor(0.3f, 0.5f);
                googleMap.AddMarker(optionsMarker);
            }

            // Zoom level 18 centres the camera closely on the marker that was just added.
            MoveToLocation(ViewModel.NearestBravavelCentre.Location, 18);
        }

        private void MoveToLocation(Position position, int zoomLevel)
        {
            if (googleMap is null)
            {
                return;
            }

            // Both wrappers are disposed when the method returns, after MoveCamera has used them.
            using var latLng = new LatLng(position.Latitude, position.Longitude);

            using var update = CameraUpdateFactory.NewLatLngZoom(latLng, zoomLevel);

            googleMap.MoveCamera(update);
        }

        private int GetStatusBarHeight()
        {
            // Resolves the theme's actionBarSize attribute and converts that complex dimension to
            // pixels with the current display metrics; with no theme or an unresolved attribute it
            // returns 0.
            using var typedValue = new TypedValue();

            if (Activity.Theme == null || !Activity.Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, typedValue, true))
            {
                return 0;
            }

            return TypedValue.ComplexToDimensionPixelSize(typedValue.Data, Resources.DisplayMetrics);
        }

        private void SetupUIComponents()
        {
            toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
            // The map arrives later through OnMapReady on this fragment; until then googleMap is
            // null.
            mapFragment.GetMapAsync(this);
            // Adds 1.2 px of extra line spacing with a multiplier of 1.
            txtVisitUsAddress.SetLineSpacing(1.2f, 1);
            mapView = mapFragment?.View;
            // The fragment receives OnGlobalLayout for every layout pass of this view tree until
            // ReleaseAndroidReferences removes the listener.
            mapView?.ViewTreeObserver?.AddOnGlobalLayoutListener(this);
            // When IsOshc is true the expanded title is moved up by
            // DensityExtensions.ToPixels(10f) pixels; otherwise the margin is written back
            // unchanged.
            collapsingToolbarLayout.ExpandedTitleMarginTop = ViewModel.IsOshc ? collapsingToolbarLayout.ExpandedTitleMarginTop - (int)DensityExtensions.ToPixels(10f) : collapsingToolbarLayout.ExpandedTitleMarginTop;
        }

        private void OnNavigateBack(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // Navigation taps go to the activity's back handling.
            Activity.OnBackPressed();
        }

        private void OnChatWithUsClicked(object sender, EventArgs e)
        {
            // The floating button runs NavigateCommand with no parameter.
            ViewModel.NavigateCommand.Execute(null);
        }

        /// <summary>
        /// Extras and Combined give an empty string, the same cases in which txtEmailInfo is
        /// hidden. Hospital uses one resource and every other cover type another, and the result is
        /// passed through GetString(string).
        /// </summary>
        private string GetOshcEmailString(CoverType infoType)
        {
            if (infoType == CoverType.Extras || infoType == CoverType.Combined)
            {
                return string.Empty;
            }

            var idName = infoType == CoverType.Hospital ? 2131952060 : 2131952040;
            var format = GetString(idName);
            return GetString(format);
        }

        private string GetOshcPhoneNumberString(CoverType infoType)
        {
            // Hospital shares its resource with the Hospital email text; every other cover type
            // uses the resource that GetMedicalAdviceString also reads.
            var idName = infoType == CoverType.Hospital ? 2131952060 : 2131952054;

            // Each occurrence of one StringTable3 entry is replaced with another before the
            // time-dependent value is inserted.
            var format = GetString(idName).Replace(
                StringTable3.Get(15387),
                StringTable3.Get(15385));
            return GetString(format);
        }

        private string GetMedicalAdviceString(CoverType infoType)
        {
            // Only Ancillary and Premium produce text; every other cover type gives an empty
            // string.
            if (infoType == CoverType.Ancillary || infoType == CoverType.Premium)
            {
                var numberText = GetString(2131952054);
                // The null check keeps Replace from being called on a missing resource string.
                var format = numberText is null ? null : numberText.Replace(
                    StringTable3.Get(16361),
                    StringTable3.Get(16354));
                return GetString(format);
            }

            return string.Empty;
        }

        private string GetInfoText(CoverType infoType)
        {
            var text = string.Empty;
            if (infoType == CoverType.Hospital)
            {
                text = GetString(2131952058);
            }
            else if (infoType == CoverType.Ancillary || infoType == CoverType.Premium)
            {
                // The IsLocatedInAustralia flag is read when this converter runs, which happens
                // when InfoType changes, not when the flag changes.
                var idName = ViewModel.IsLocatedInAustralia ? 2131952050 : 2131952051;
                text = GetString(idName);
            }

            return text;
        }

        private void RequestMapViewLayout()
        {
            // The null-conditionals make this a no-op once the map fragment or its view is gone.
            mapFragment?.View?.RequestLayout();
        }
    }
}
