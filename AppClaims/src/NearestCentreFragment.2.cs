/*
 * Shows a contact screen whose text rows, visibility and map depend on the view model's InfoType,
 * IsLocatedInAustralia and nearest centre. OnCreateView caches the views from the inflated layout,
 * then InitializeViews asks the nested map fragment for its map and registers this object as a
 * global-layout listener on the map's view. The map reaches OnMapReady asynchronously and is
 * stored in googleMap. ShowNearestCentre draws the marker from two triggers: map readiness and a
 * change of NearestBravavelCentre. Whichever happens last produces the marker, because each path
 * returns early while the map or the centre location is missing. Click handlers live only between
 * OnResume and OnPause, and ReleaseAndroidReferences disposes every cached wrapper and removes the
 * layout listener.
 */
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.AppBar;
using Google.Android.Material.FloatingActionButton;

namespace App.Claims
{
    /// <summary>
    /// Receives the asynchronous map through IOnMapReadyCallback. It is its own
    /// IOnGlobalLayoutListener, so OnGlobalLayout runs after each layout pass of the map view's
    /// tree and resizes the map there.
    /// </summary>
    public class NearestCentreFragment : ViewModelFragment2<ContactUsViewModel>, IOnMapReadyCallback, Android.Views.ViewTreeObserver.IOnGlobalLayoutListener
    {
        #region Fields

        private CollapsingToolbarLayout collapsingToolbar;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private SupportMapFragment mapFragment;
        private View primaryInfoView;
        private TextView primaryNumberText;
        private TextView primaryPrefixText;
        private TextView primaryInfoText;
        private TextView overseasNumberText;
        private TextView overseasFooterText;
        private TextView overseasPrefixText;
        private View overseasDivider;
        private View mapBackground;
        private TextView centreNameText;
        private TextView centreAddressText;
        private TextView healthAdviceNumberText;
        private TextView secondaryFooterText;
        private TextView addressInfoText;
        private TextView locationHintText;
        private FloatingActionButton navigateButton;
        private ImageView mapPinImage;
        /// <summary>
        /// Null until OnMapReady runs and again after ReleaseAndroidReferences; ShowNearestCentre
        /// and MoveCameraTo return without doing anything while it is null.
        /// </summary>
        private GoogleMap googleMap;
        private LinearLayout actionInfoLayout;
        private View driveUpInfoView;
        private TextView driveUpPinText;
        private TextView emailAddressText;
        private TextView liveChatPrefixText;
        private TextView liveChatLabelText;
        private ImageView liveChatIcon;
        private View liveChatButton;
        /// <summary>
        /// Holds the view whose ViewTreeObserver received this listener, so
        /// ReleaseAndroidReferences can remove the listener from that same view's observer.
        /// </summary>
        private View observedMapView;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NearestCentreFragment"/> class.
        /// </summary>
        public NearestCentreFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NearestCentreFragment"/> class.
        /// </summary>
        /// <param name="javaReference">Java reference handle.</param>
        /// <param name="transfer">JNI ownership handle.</param>
        public NearestCentreFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Before layout is inflated
        /// <para>
        /// Called to have the object inflate its UI from the platform-specific inflater
        /// </para>
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved State.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing false for attachToRoot uses the container only for layout parameters; the
            // fragment manager attaches the returned view itself.
            var view = inflater.Inflate(Resource.Layout.blog_disclaimer, container, false);
            // With no view, the method returns before any field is cached or InitializeViews runs,
            // so every view field stays null.
            if (view == null)
            {
                return null;
            }

            // Sets the analytics name from the string table before the views are looked up.
            this.AnalyticsScreenName = StringTable.Text052;

            this.collapsingToolbar = view.FindViewById<CollapsingToolbarLayout>(Resource.Id.blogDisclaimer_appBarLayout);
            this.toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.blogDisclaimer_toolbar);
            // The map is a nested fragment declared in the layout, so it is looked up through
            // ChildFragmentManager rather than FindViewById.
            this.mapFragment = (SupportMapFragment)this.ChildFragmentManager.FindFragmentById(Resource.Id.resultMap_map);
            this.primaryInfoView = view.FindViewById<View>(Resource.Id.disclaimerDialog_viewFirstNumber);
            this.primaryNumberText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_textFirstNumber);
            this.primaryPrefixText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_textFirstPrefix);
            this.primaryInfoText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelFirstNumber);
            this.overseasNumberText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelFirstOverseasNumber);
            this.overseasPrefixText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelFirstOverseasNumberPrefix);
            this.overseasDivider = view.FindViewById<View>(Resource.Id.disclaimerDialog_viewFirstOverseasNumberFooter);
            this.overseasFooterText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelFirstOverseasNumberFooter);
            this.centreNameText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelNearestAddress);
            this.centreAddressText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelNearestAddressPrefix);
            this.healthAdviceNumberText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelSecondNumber);
            this.secondaryFooterText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelSecondOverseasNumber);
            this.addressInfoText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelSecondOverseasNumberFooter);
            this.locationHintText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_labelSecondOverseasNumberPrefix);
            this.actionInfoLayout = view.FindViewById<LinearLayout>(Resource.Id.disclaimerDialog_driveUpInformation);
            this.mapBackground = view.FindViewById<View>(Resource.Id.resultMap_background);
            this.navigateButton = view.FindViewById<FloatingActionButton>(Resource.Id.disclaimerDialog_fabNavigate);
            this.driveUpInfoView = view.FindViewById<View>(Resource.Id.disclaimerDialog_viewDriveUpInformation);
            this.driveUpPinText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_textDriveUpPinNumber);
            this.emailAddressText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_textEmailAddress);
            this.liveChatPrefixText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_textClaimsEmailPrefix);
            this.liveChatLabelText = view.FindViewById<TextView>(Resource.Id.disclaimerDialog_textEmailAddressPrefix);
            this.liveChatIcon = view.FindViewById<ImageView>(Resource.Id.disclaimerDialog_imageNearestAddressPinIcon);
            this.liveChatButton = view.FindViewById<View>(Resource.Id.disclaimerDialog_buttonFirstNumber);
            // Must run after every field above is assigned, because it reads the toolbar, map
            // fragment, centre address text and collapsing toolbar.
            this.InitializeViews();

            return view;
        }

        /// <summary>
        /// Callback that fires when map is ready
        /// </summary>
        /// <param name="map">google map</param>
        public void OnMapReady(GoogleMap map)
        {
            // The map is stored before the UiSettings check, so a later centre change can still
            // draw through ShowNearestCentre even if this method returns early.
            this.googleMap = map;
            // If UiSettings is unavailable, the map keeps its default controls and no marker is
            // drawn now.
            if (this.googleMap?.UiSettings == null)
            {
                return;
            }

            // These three settings together make the map a static preview: users cannot pan, zoom
            // or rotate it and reach navigation only through the floating button.
            this.googleMap.UiSettings.MyLocationButtonEnabled = false;
            this.googleMap.UiSettings.CompassEnabled = false;
            this.googleMap.UiSettings.SetAllGesturesEnabled(false);
            // Draws the marker immediately when the centre is already known. If the centre arrives
            // later, OnNearestCentreChanged performs the same call.
            this.ShowNearestCentre();
            this.googleMap.SetIndoorEnabled(false);
            this.googleMap.UiSettings.ZoomControlsEnabled = false;
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Each handler added here has a matching removal in OnPause. Without that pairing,
            // every resume would add another subscription and run the command once more per click.
            this.liveChatButton.Click += this.OnStartMessagingClicked;
            this.navigateButton.Click += this.OnNavigateClicked;
            this.toolbar.NavigationClick += this.OnNavigationClicked;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // Any handler that is added in OnResume needs a matching removal in this method.
            this.toolbar.NavigationClick -= this.OnNavigationClicked;
            this.liveChatButton.Click -= this.OnStartMessagingClicked;
            base.OnPause();
            this.navigateButton.Click -= this.OnNavigateClicked;
        }

        /// <summary>
        /// Before UI is initialized
        /// </summary>
        /// <param name="savedInstanceState"><see cref="Bundle"/></param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Before the base call, the hosting activity's window is stretched to fill the screen
            // in both directions, skipping the step when the activity or window is missing.
            var activity = (Android.App.Activity)this.Activity;

            if (activity != null)
            {
                var window = activity.Window;

                if (window != null)
                {
                    window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                }
            }

            // The view model is read only after this base call, for the command bindings below.
            base.OnActivityCreated(savedInstanceState);

            // All three number texts share one CallCommand and one event string from
            // ResourceStrings. The CallTarget argument tells the command which number was tapped.
            BindingFactory2.SetCommand(this.primaryNumberText, ResourceStrings.GetString(24425), this.ViewModel.CallCommand, CallTarget.PrimaryNumber);

            BindingFactory2.SetCommand(this.overseasNumberText, ResourceStrings.GetString(24425), this.ViewModel.CallCommand, CallTarget.OverseasNumber);

            BindingFactory2.SetCommand(this.healthAdviceNumberText, ResourceStrings.GetString(24425), this.ViewModel.CallCommand, CallTarget.HealthAdviceNumber);

            // The toolbar becomes the support action bar only when the host is a HostActivity. In
            // any other host it keeps just the icon set in InitializeViews.
            if (this.Activity is HostActivity hostActivity)
            {
                hostActivity.SetSupportActionBar(this.toolbar);
                {
                    // The icon, its accessibility description and the title are applied after
                    // SetSupportActionBar has taken over the toolbar.
                    this.toolbar.SetNavigationIcon(Resource.Drawable.ico_back_arrow_dark);
                    this.toolbar.SetNavigationContentDescription(Resource.String.appAccessibility_navigateBackButton);
                    this.toolbar.SetTitle(Resource.String.powerSearchResults_titleResultsLabel);
                }
            }
        }

        /// <summary>
        /// Ensures the map fragment displays correctly regardless of the number of informational items
        /// displayed in the bottom sheet.
        /// </summary>
        public void OnGlobalLayout()
        {
            // Starts at zero, so when the map view is not Visible its height is set to 0. For
            // example, when GetCentreVisibility gives Invisible, the map takes no space in the
            // sheet.
            int mapHeight = 0;

            // Without a map view there is nothing to measure or resize, so the layout is left
            // untouched.
            if (this.mapFragment?.View == null)
            {
                return;
            }

            if (this.mapFragment.View.Visibility == ViewStates.Visible)
            {
                int screenWidth;
                int screenHeight;

                // get device dimensions. Measure only accepts pixel values.
                // Api 30 changes this call so we need to branch depending on which api is returned.
                if ((int)Build.VERSION.SdkInt >= 30)
                {
                    // WindowMetrics include display cutouts
                    WindowMetrics metrics = this.Activity?.WindowManager?.CurrentWindowMetrics;
                    // When no window metrics are available, an empty Rect yields a width and
                    // height of 0.
                    Rect bounds = metrics != null ? metrics.Bounds : new Rect();
                    screenWidth = bounds.Width();
                    screenHeight = bounds.Height();
                }
                else
                {
                    // The point starts at 0,0 and stays there if the activity, window manager or
                    // display is missing.
                    Point size = new Point();

                    var activity = (Android.App.Activity)this.Activity;
                    if (activity != null)
                    {
                        var windowManager = activity.WindowManager;
                        if (windowManager != null)
                        {
                            var display = windowManager.DefaultDisplay;
                            if (display != null)
                            {
                                display.GetSize(size);
                            }
                        }
                    }

                    screenWidth = size.X;
                    screenHeight = size.Y;
                }

                // Measuring with the exact screen width and an unspecified height gives the map
                // view's natural height at full width.
                this.mapFragment.View.Measure(View.MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                int measuredHeight = this.mapFragment.View.MeasuredHeight;

                // use the top half of the screen plus the height of the action bar
                int minimumHeight = (screenHeight / 2) + this.GetActionBarHeight();
                // The map is at least half the screen plus the action bar. For example, with a
                // screen height of 2000, an action bar of 168 and a measured height of 900, the
                // minimum is 1000 + 168 = 1168, so 1168 wins.
                mapHeight = System.Math.Max(measuredHeight, minimumHeight);
            }

            if (this.mapFragment != null)
            {
                // The height is written into the existing layout parameters; when there are none,
                // only a new layout is requested.
                if (this.mapFragment.View.LayoutParameters != null)
                {
                    this.mapFragment.View.LayoutParameters.Height = mapHeight;
                }

                // RequestLayout schedules a layout pass so the new height takes effect.
                this.mapFragment.View.RequestLayout();
            }
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // The base release runs first. Each cached wrapper is then disposed and its field set
            // to null, so later callbacks see null rather than a released object.
            base.ReleaseAndroidReferences();

            if (this.collapsingToolbar != null)
            {
                this.collapsingToolbar.Dispose();
                this.collapsingToolbar = null;
            }

            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.mapFragment != null)
            {
                // After this, OnGlobalLayout and RequestMapLayout find no map fragment and return
                // early.
                this.mapFragment.Dispose();
                this.mapFragment = null;
            }

            if (this.primaryInfoView != null)
            {
                this.primaryInfoView.Dispose();
                this.primaryInfoView = null;
            }

            if (this.primaryNumberText != null)
            {
                this.primaryNumberText.Dispose();
                this.primaryNumberText = null;
            }

            if (this.primaryPrefixText != null)
            {
                this.primaryPrefixText.Dispose();
                this.primaryPrefixText = null;
            }

            if (this.overseasNumberText != null)
            {
                this.overseasNumberText.Dispose();
                this.overseasNumberText = null;
            }

            if (this.overseasFooterText != null)
            {
                this.overseasFooterText.Dispose();
                this.overseasFooterText = null;
            }

            if (this.overseasPrefixText != null)
            {
                this.overseasPrefixText.Dispose();
                this.overseasPrefixText = null;
            }

            if (this.overseasDivider != null)
            {
                this.overseasDivider.Dispose();
                this.overseasDivider = null;
            }

            if (this.addressInfoText != null)
            {
                this.addressInfoText.Dispose();
                this.addressInfoText = null;
            }

            if (this.primaryInfoText != null)
            {
                this.primaryInfoText.Dispose();
                this.primaryInfoText = null;
            }

            if (this.mapBackground != null)
            {
                this.mapBackground.Dispose();
                this.mapBackground = null;
            }

            if (this.centreNameText != null)
            {
                this.centreNameText.Dispose();
                this.centreNameText = null;
            }

            if (this.locationHintText != null)
            {
                this.locationHintText.Dispose();
                this.locationHintText = null;
            }

            if (this.centreAddressText != null)
            {
                this.centreAddressText.Dispose();
                this.centreAddressText = null;
            }

            if (this.healthAdviceNumberText != null)
            {
                this.healthAdviceNumberText.Dispose();
                this.healthAdviceNumberText = null;
            }

            if (this.secondaryFooterText != null)
            {
                this.secondaryFooterText.Dispose();
                this.secondaryFooterText = null;
            }

            if (this.mapPinImage != null)
            {
                this.mapPinImage.Dispose();
                this.mapPinImage = null;
            }

            if (this.navigateButton != null)
            {
                this.navigateButton.Dispose();
                this.navigateButton = null;
            }

            if (this.driveUpInfoView != null)
            {
                this.driveUpInfoView.Dispose();
                this.driveUpInfoView = null;
            }

            if (this.driveUpPinText != null)
            {
                this.driveUpPinText.Dispose();
                this.driveUpPinText = null;
            }

            if (this.emailAddressText != null)
            {
                this.emailAddressText.Dispose();
                this.emailAddressText = null;
            }

            // Clearing the map reference makes any later ShowNearestCentre or MoveCameraTo call
            // return immediately.
            if (this.googleMap != null)
            {
                this.googleMap.Dispose();
                this.googleMap = null;
            }

            if (this.actionInfoLayout != null)
            {
                this.actionInfoLayout.Dispose();
                this.actionInfoLayout = null;
            }

            if (this.liveChatPrefixText != null)
            {
                this.liveChatPrefixText.Dispose();
                this.liveChatPrefixText = null;
            }

            if (this.liveChatLabelText != null)
            {
                this.liveChatLabelText.Dispose();
                this.liveChatLabelText = null;
            }

            if (this.liveChatIcon != null)
            {
                this.liveChatIcon.Dispose();
                this.liveChatIcon = null;
            }

            if (this.liveChatButton != null)
            {
                this.liveChatButton.Dispose();
                this.liveChatButton = null;
            }

            // The listener is removed through the observer of the same view it was added to. The
            // observer has to be read before that view is disposed.
            if (this.observedMapView != null)
            {
                var observer = this.observedMapView.ViewTreeObserver;

                if (observer != null)
                {
                    observer.RemoveOnGlobalLayoutListener(this);
                }

                this.observedMapView.Dispose();
                this.observedMapView = null;
            }
        }

        /// <summary>
        /// Update UI when view model properties change
        /// </summary>
        protected override void AttachBindings()
        {
            // The bindings that follow copy view-model values into view text or visibility. Their
            // two trailing arguments always match the source type's default: null, false or
            // CoverType.General.
            base.AttachBindings();

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.PrimaryNumber, () => this.primaryNumberText.Text, BindingMode.OneWay, null, null));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.PrimaryOverseasNumber, () => this.overseasNumberText.Text, BindingMode.OneWay, null, null));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.HealthAdviceNumber, () => this.healthAdviceNumberText.Text, BindingMode.OneWay, null, null));

            // Three text rows are all driven by InfoType, each through its own converter method
            // below.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.overseasFooterText.Text, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(this.GetOverseasFooterText));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.primaryInfoText.Text, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(this.GetPrimaryInfoText));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.addressInfoText.Text, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(this.GetAddressInfoText));

            // The drive-up views appear only for ClaimsQuery and ClaimsSubmission. These two
            // bindings use BindingMode.Default, unlike the OneWay visibility bindings around them.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.driveUpInfoView.Visibility, BindingMode.Default, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.ClaimsQuery || infoType == CoverType.ClaimsSubmission ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.driveUpPinText.Visibility, BindingMode.Default, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.ClaimsQuery || infoType == CoverType.ClaimsSubmission ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.GoogleEmailAddress, () => this.emailAddressText.Text, BindingMode.Default, null, null));

            // Only ClaimsQuery hides the overseas number. Its prefix, divider and footer below are
            // hidden for both ClaimsQuery and ClaimsSubmission, so ClaimsSubmission shows the
            // number alone.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.overseasNumberText.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.ClaimsQuery ? ViewStates.Gone : ViewStates.Visible));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.overseasPrefixText.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.ClaimsQuery || infoType == CoverType.ClaimsSubmission ? ViewStates.Gone : ViewStates.Visible));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.overseasDivider.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.ClaimsQuery || infoType == CoverType.ClaimsSubmission ? ViewStates.Gone : ViewStates.Visible));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.overseasFooterText.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.ClaimsQuery || infoType == CoverType.ClaimsSubmission ? ViewStates.Gone : ViewStates.Visible));

            // The secondary footer, the health advice number and the action layout share one rule:
            // visible for General, DriveUpAtm and DriveUpPharmacy, and gone for the two claims
            // types.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.secondaryFooterText.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.General || infoType == CoverType.DriveUpAtm || infoType == CoverType.DriveUpPharmacy ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.healthAdviceNumberText.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.General || infoType == CoverType.DriveUpAtm || infoType == CoverType.DriveUpPharmacy ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.actionInfoLayout.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.General || infoType == CoverType.DriveUpAtm || infoType == CoverType.DriveUpPharmacy ? ViewStates.Visible : ViewStates.Gone));

            // The address info text is visible for the two drive-up types only, the same cases in
            // which GetAddressInfoText returns non-empty text.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.addressInfoText.Visibility, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(infoType => infoType == CoverType.DriveUpAtm || infoType == CoverType.DriveUpPharmacy ? ViewStates.Visible : ViewStates.Gone));

            // This text is recomputed only when InfoType changes. The IsLocatedInAustralia value
            // that GetSecondaryFooterText reads is whatever the view model holds at that moment.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, () => this.secondaryFooterText.Text, BindingMode.OneWay, CoverType.General, CoverType.General)
                    .ConvertSourceToTarget(this.GetSecondaryFooterText));

            // A null centre clears the address text rather than leaving the previous centre's
            // address.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.centreAddressText.Text, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => nearestBravavelCentre == null ? string.Empty : nearestBravavelCentre.AddressDisplayText));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.centreNameText.Text, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => nearestBravavelCentre == null ? string.Empty : nearestBravavelCentre.Name));

            // Each centre view is bound to both IsLocatedInAustralia and NearestBravavelCentre.
            // Whichever one changes, the visibility is recomputed from the current value of the
            // other.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLocatedInAustralia, () => this.centreAddressText.Visibility, BindingMode.OneWay, false, false)
                    .ConvertSourceToTarget(isLocatedInAustralia => GetCentreVisibility(isLocatedInAustralia, this.ViewModel.NearestBravavelCentre)));

            // This binding and the three after it apply the same IsLocatedInAustralia-driven
            // visibility to the name, background, navigate button and map view.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLocatedInAustralia, () => this.centreNameText.Visibility, BindingMode.OneWay, false, false)
                    .ConvertSourceToTarget(isLocatedInAustralia => GetCentreVisibility(isLocatedInAustralia, this.ViewModel.NearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLocatedInAustralia, () => this.mapBackground.Visibility, BindingMode.OneWay, false, false)
                    .ConvertSourceToTarget(isLocatedInAustralia => GetCentreVisibility(isLocatedInAustralia, this.ViewModel.NearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLocatedInAustralia, () => this.navigateButton.Visibility, BindingMode.OneWay, false, false)
                    .ConvertSourceToTarget(isLocatedInAustralia => GetCentreVisibility(isLocatedInAustralia, this.ViewModel.NearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLocatedInAustralia, () => this.mapFragment.View.Visibility, BindingMode.OneWay, false, false)
                    .ConvertSourceToTarget(isLocatedInAustralia => GetCentreVisibility(isLocatedInAustralia, this.ViewModel.NearestBravavelCentre)));

            // These five bindings mirror the ones above, recomputing the same views when the
            // centre changes and reading the current IsLocatedInAustralia.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.centreAddressText.Visibility, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => GetCentreVisibility(this.ViewModel.IsLocatedInAustralia, nearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.centreNameText.Visibility, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => GetCentreVisibility(this.ViewModel.IsLocatedInAustralia, nearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.mapBackground.Visibility, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => GetCentreVisibility(this.ViewModel.IsLocatedInAustralia, nearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.navigateButton.Visibility, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => GetCentreVisibility(this.ViewModel.IsLocatedInAustralia, nearestBravavelCentre)));

            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, () => this.mapFragment.View.Visibility, BindingMode.OneWay, null, null)
                    .ConvertSourceToTarget(nearestBravavelCentre => GetCentreVisibility(this.ViewModel.IsLocatedInAustralia, nearestBravavelCentre)));

            // The location hint is bound only to IsLocatedInAustralia, so a centre change alone
            // does not update its visibility.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLocatedInAustralia, () => this.locationHintText.Visibility, BindingMode.OneWay, false, false)
                    .ConvertSourceToTarget(isLocatedInAustralia => GetCentreVisibility(isLocatedInAustralia, this.ViewModel.NearestBravavelCentre)));

            // Redraws the map marker whenever the nearest centre changes.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.NearestBravavelCentre, BindingMode.Default, null, null)
                    .WhenSourceChanges(this.OnNearestCentreChanged));

            // A new InfoType changes which rows are shown. The requested layout pass lets
            // OnGlobalLayout recompute the map height for the new sheet content.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.InfoType, BindingMode.Default, CoverType.General, CoverType.General)
                    .WhenSourceChanges(this.RequestMapLayout));

            // Shows or hides the live chat row whenever IsLivePersonAlive changes.
            this.AddBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsLivePersonAlive, BindingMode.Default, false, false)
                    .WhenSourceChanges(this.UpdateLiveChatVisibility));
        }

        private void UpdateLiveChatVisibility()
        {
            // One value drives all four live chat views. Gone removes them from the layout instead
            // of leaving blank space.
            var visibility = this.ViewModel.IsLivePersonAlive ? ViewStates.Visible : ViewStates.Gone;

            this.liveChatIcon.Visibility = visibility;
            this.liveChatPrefixText.Visibility = visibility;
            this.liveChatLabelText.Visibility = visibility;
            this.liveChatButton.Visibility = visibility;
        }

        /// <summary>
        /// Chooses one of two label strings by whether DateTimeExtensions reports daylight saving
        /// for the current local time, and substitutes it for {0} in the format. The format must
        /// not be null, because string.Format throws ArgumentNullException for it.
        /// </summary>
        private string FormatWithOpeningHours(string format)
        {
            bool isDaylightSaving = DateTimeExtensions.IsDaylightSaving(System.DateTime.Now);
            return string.Format(format, this.GetString(isDaylightSaving ? Resource.String.contactUs_infoItemLiveChatOpenTimeLabel : Resource.String.contactUs_infoItemLiveChatCloseTimeLabel));
        }

        /// <summary>
        /// The truth table is: located in Australia with a centre gives Visible; not located gives
        /// Invisible; located without a centre gives Invisible. Invisible keeps the view's space,
        /// but OnGlobalLayout still sizes a non-visible map to 0.
        /// </summary>
        private static ViewStates GetCentreVisibility(bool isLocatedInAustralia, BravavelCentre nearestBravavelCentre)
        {
            // The centre details are only shown when the user is located in Australia
            // and the nearest centre is known.
            return !isLocatedInAustralia || nearestBravavelCentre == null ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>
        /// Marshals the redraw to the UI thread, where GoogleMap calls have to run.
        /// </summary>
        private void OnNearestCentreChanged()
        {
            this.Activity.RunOnUiThread(this.ShowNearestCentre);
        }

        /// <summary>
        /// Marks the nearest centre on the map and moves the camera to it.
        /// </summary>
        private void ShowNearestCentre()
        {
            if (this.googleMap == null)
            {
                return;
            }

            // always remove markers before updating the map
            this.googleMap.Clear();

            // Markers are cleared before this check, so a centre without a location leaves the map
            // empty and the camera where it was.
            if (this.ViewModel.NearestBravavelCentre?.Location == null)
            {
                return;
            }

            // LatLng and MarkerOptions are Java-backed wrappers; the using blocks dispose the
            // managed wrappers once AddMarker has been called.
            using (var position = new LatLng(this.ViewModel.NearestBravavelCentre.Location.Latitude, this.ViewModel.NearestBravavelCentre.Location.Longitude))
            {
                using (var markerOptions = new MarkerOptions().SetPosition(position))
                {
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.map_pin));
                    // Anchor fractions are measured from the icon's top-left corner. The point 30%
                    // across and halfway down sits on the centre's coordinate.
                    markerOptions.Anchor(0.3f, 0.5f);
                    this.googleMap.AddMarker(markerOptions);
                }
            }

            // MoveCamera jumps straight to the centre at zoom 18, with no animation.
            this.MoveCameraTo(this.ViewModel.NearestBravavelCentre.Location, 18);
        }

        /// <summary>
        /// Keeps its own null check on the map because it is a separate entry point from
        /// ShowNearestCentre.
        /// </summary>
        private void MoveCameraTo(Position location, int zoom)
        {
            if (this.googleMap == null)
            {
                return;
            }

            using (var position = new Android.Gms.Maps.Model.LatLng(location.Latitude, location.Longitude))
            {
                using (var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(position, zoom))
                {
                    this.googleMap.MoveCamera(cameraUpdate);
                }
            }
        }

        /// <summary>
        /// Resolves the theme's actionBarSize attribute and converts it to pixels with the display
        /// metrics. For example, 56dp at density 3.0 gives 168 px. The method returns 0 when the
        /// theme is missing or lacks the attribute.
        /// </summary>
        private int GetActionBarHeight()
        {
            using (TypedValue typedValue = new TypedValue())
            {
                if (this.Activity.Theme != null && this.Activity.Theme.ResolveAttribute(Android.Resource.Attribute.ActionBarSize, typedValue, true))
                {
                    return TypedValue.ComplexToDimensionPixelSize(typedValue.Data, this.Resources.DisplayMetrics);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Runs once per inflated view from OnCreateView. GetMapAsync registers this fragment as
        /// the callback, so OnMapReady arrives later and not during this call.
        /// </summary>
        private void InitializeViews()
        {
            this.toolbar.SetNavigationIcon(Resource.Drawable.ico_back_arrow_dark);
            this.mapFragment.GetMapAsync(this);

            // Adds 1.2 px of extra spacing to each address line, with a line-height multiplier of
            // 1.0.
            this.centreAddressText.SetLineSpacing(1.2f, 1.0f);

            // The view is kept so the same tree observer can be used to unregister this listener
            // on release.
            this.observedMapView = this.mapFragment?.View;
            if (this.observedMapView != null)
            {
                ViewTreeObserver observer = this.observedMapView.ViewTreeObserver;

                if (observer != null)
                {
                    observer.AddOnGlobalLayoutListener(this);
                }
            }

            // When IsOshc is set, the expanded title moves up by the pixel value DpToPixels
            // returns for 10. Otherwise the margin is reassigned unchanged.
            this.collapsingToolbar.ExpandedTitleMarginTop = (this.ViewModel.IsOshc ? this.collapsingToolbar.ExpandedTitleMarginTop - (int)DisplayExtensions.DpToPixels(10.0f) : this.collapsingToolbar.ExpandedTitleMarginTop);
        }

        /// <summary>
        /// The toolbar's back arrow behaves the same as the system back button.
        /// </summary>
        private void OnNavigationClicked(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            this.Activity.OnBackPressed();
        }

        /// <summary>
        /// The navigate button runs the view model's command with no parameter.
        /// </summary>
        private void OnNavigateClicked(object sender, System.EventArgs e)
        {
            this.ViewModel.NavigateCommand.Execute(null);
        }

        /// <summary>
        /// The live chat button starts messaging through the view model with no parameter.
        /// </summary>
        private void OnStartMessagingClicked(object sender, System.EventArgs e)
        {
            this.ViewModel.StartMessagingCommand.Execute(null);
        }

        /// <summary>
        /// For the two claims types the text is empty. General gets the general-inquiries footer,
        /// and every other type gets footerClaimsCannotUse, both formatted with the opening-hours
        /// label.
        /// </summary>
        private string GetOverseasFooterText(CoverType infoType)
        {
            // empty for claims query & claims submission types
            if (infoType == CoverType.ClaimsQuery ||
                infoType == CoverType.ClaimsSubmission)
            {
                return string.Empty;
            }

            // For example, DriveUpAtm is neither a claims type nor General, so it takes
            // footerClaimsCannotUse.
            int resourceId = infoType == CoverType.General ? Resource.String.disclaimerDialog_footerGeneralInquiries : Resource.String.disclaimerDialog_footerClaimsCannotUse;
            string format = this.GetString(resourceId);

            return this.FormatWithOpeningHours(format);
        }

        /// <summary>
        /// Only General uses a different resource. Both claims types and every other value fall
        /// through to footerClaimsPhoneClaim.
        /// </summary>
        private string GetPrimaryInfoText(CoverType infoType)
        {
            string text;
            switch (infoType)
            {
                case CoverType.General:
                    text = this.GetString(Resource.String.disclaimerDialog_footerGeneralInquiries);
                    break;
                case CoverType.ClaimsQuery:
                case CoverType.ClaimsSubmission:
                    text = this.GetString(Resource.String.disclaimerDialog_footerClaimsPhoneClaim);
                    break;
                default:
                    text = this.GetString(Resource.String.disclaimerDialog_footerClaimsPhoneClaim);
                    break;
            }

            // Replaces one ResourceStrings fragment with another in the chosen text before the
            // opening-hours label is substituted.
            text = text.Replace(ResourceStrings.GetString(24528), ResourceStrings.GetString(24534));

            return this.FormatWithOpeningHours(text);
        }

        /// <summary>
        /// Non-empty only for the two drive-up types, which match the visibility rule bound to this
        /// text view.
        /// </summary>
        private string GetAddressInfoText(CoverType infoType)
        {
            if (infoType == CoverType.DriveUpAtm || infoType == CoverType.DriveUpPharmacy)
            {
                string text = this.GetString(Resource.String.disclaimerDialog_footerClaimsPhoneClaim);

                // Swaps one ResourceStrings fragment for another, then formats the result with the
                // opening-hours label.
                text = text?.Replace(ResourceStrings.GetString(24532), ResourceStrings.GetString(24538));

                return this.FormatWithOpeningHours(text);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns empty for the claims types. General gets one fixed resource, and the drive-up
        /// types choose between two resources by IsLocatedInAustralia at the time of the call.
        /// </summary>
        private string GetSecondaryFooterText(CoverType infoType)
        {
            string text = string.Empty;
            if (infoType == CoverType.General)
            {
                text = this.GetString(Resource.String.disclaimerDialog_footerClaimSubmission_ClaimsQuery);
            }
            else if (infoType == CoverType.DriveUpAtm || infoType == CoverType.DriveUpPharmacy)
            {
                int resourceId = this.ViewModel.IsLocatedInAustralia ? Resource.String.disclaimerDialog_footerClaimsClaimSubmissionAddressClaimsSubmission : Resource.String.disclaimerDialog_footerClaimsClaimSubmissionAddressSelfService;
                text = this.GetString(resourceId);
            }

            return text;
        }

        /// <summary>
        /// Each step returns early if the map fragment or its view is missing, which happens before
        /// the view exists or after ReleaseAndroidReferences.
        /// </summary>
        private void RequestMapLayout()
        {
            var fragment = this.mapFragment;

            if (fragment == null)
            {
                return;
            }

            var view = fragment.View;

            if (view == null)
            {
                return;
            }

            // The resulting layout pass fires OnGlobalLayout, which recalculates the map height.
            view.RequestLayout();
        }

        #endregion
    }
}
