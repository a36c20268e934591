 /*
  * Drives a home screen fragment that inflates a fixed layout, caches its child views in fields
  * and keeps them in step with a HomeScreenViewModel through property bindings and click handlers.
  * OnCreateView finds the views and sets their first visibility, OnActivityCreated restores the
  * membership card and any pending deep-link marker, and OnResume subscribes the handlers, starts
  * data loading and acts on that marker once. OnPause unsubscribes the same handlers, so the
  * subscribe and unsubscribe lists must stay matched. A nested listener feeds window insets back
  * into the fragment, which pads the menu button, the cover background and the scroll content
  * around the system bars. ReleaseAndroidReferences disposes and nulls every cached view when the
  * fragment is disposed.
  */
 #pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Common.Constants;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Utilities;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using Bravavel.Mobile.MyBravavel.Mobile.Core.ViewModels;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;

namespace App.Claims
{
    public class MembershipFragment : BaseFragment<HomeScreenViewModel>
    {
        /// <summary>
        /// Bundle keys for the values written in OnSaveInstanceState and read back in
        /// OnActivityCreated; MainCardShowKey holds the card as JSON, not a flag.
        /// </summary>
        private const string MainCardUrlKey = "main.card.url";
        private const string MainCardShowKey = "main.card.show";
        private const string MainExtrasShowKey = "main.extras.show";
        private const string MainCardMemberNumberKey = "main.card.membernumber";
        private const string MainCardCoverTypeKey = "main.card.covertype";

        /// <summary>
        /// Culture used to format LastExtrasClaimValue as currency in AttachBindings; it is created
        /// on first use and shared by all instances.
        /// </summary>
        private static readonly Lazy<CultureInfo> _yearFallbackCulture = new Lazy<CultureInfo>(() => CultureInfo.GetCultureInfo("en-AU"));

        /// <summary>
        /// Resolved from the Autofac container only on first access to Value, in OnActivityCreated,
        /// so the container must be built before then.
        /// </summary>
        private readonly Lazy<IParameterStore> parameterStore =
            new Lazy<IParameterStore>(() =>
                ContainerBootstrap.Container.Resolve<IParameterStore>());

        /// <summary>
        /// Popup menu built in InitializeViews; OnResume and OnPause subscribe to and unsubscribe
        /// from its item clicks, so it must exist before the first resume.
        /// </summary>
        private PopupMenu menu;
        private Button feedbackButton;
        private TextView coverPackageTextView;
        private ImageButton menuButton;
        private ImageView coverBackgroundImageView;
        private NestedScrollView scrollView;
        private RelativeLayout coverDetailLayout;
        private DigitalCard2 digitalCardView;

        private View digitalCard;
        private View hospitalCover;
        private View claimHospitalNoCoverReciprocal;
        private View overseasCover;
        private View findAProviderNoCoverReciprocal;
        private View overseasAccessTitleTextView;
        private View contactBravavelReciprocal;
        private View extrasUsageReciprocal;
        private View recentActivityLayout;
        private View paymentCard;
        private View payYouAccountCard;
        private View domesticGpTitleTextView;
        private View emergencySupportLayout;

        private TextView extrasUsageTitleTextView;
        private TextView recentActivityContentTextView;
        private TextView recentActivityPendingCountTextView;
        private TextView recentActivityTitleTextView;
        private TextView findAProviderStatusMessageContentTextView;
        private TextView nearestBravavelCentreTitleTextView;
        private TextView nearestBravavelCentreContentTextView;
        private TextView nearestBravavelCentreStatusMessageContentTextView;
        private TextView recentProviderTitleTextView;
        private TextView manageCoverTitleTextView;
        private ImageView manageCoverImageView;
        private TextView paymentPaymentCardPaymentMethodTitleTextView;
        private TextView matrixPaymentCardPaymentMethodTitleTextView;
        private TextView matrixPaymentCardPaymentMethodNameTextView;
        private TextView smsPaymentCardTitleMobileNumberTextView;
        private TextView payYouAccountContentTextView;
        private TextView bluaTitleTextView;
        private TextView emergencySupportTextView;

        private MaterialBanner.Banner serviceAlertBanner;

        private ViewGroup scrollViewChild;

        /// <summary>
        /// Pending deep-link marker, taken from saved state or the parameter store, read once in
        /// OnResume and then cleared there.
        /// </summary>
        private string mainCardUrl = string.Empty;

        /// <summary>
        /// Created once by SetOnApplyWindowInsetsListener and reused; disposed in
        /// ReleaseAndroidReferences.
        /// </summary>
        private IOnApplyWindowInsetsListener insetListener;
        /// <summary>
        /// Last insets applied by ApplyWindowInsets, compared against new insets to skip repeat
        /// work and read by ShowAlert to restore the menu button's top padding.
        /// </summary>
        private WindowInsetsCompat lastInsets;

        public MembershipFragment()
        {
        }

        public MembershipFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets the fragment view state.
        /// </summary>
        public override ViewState FragmentViewState => ViewState.Main;

        /// <inheritdoc/>
        public override string FragmentTag => UIConstants.MybHomeFragmentKey;

        /// <summary>
        /// Gets or sets the callback for permission request results.
        /// </summary>
        public Action<int, string[], Permission[]> PermissionResultCallback { get; set; }

        /// <summary>
        /// Returns null when there is no inflater or inflation yields null, so none of the fields
        /// are set and InitializeViews is skipped.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text022;
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            View view = inflater?.Inflate(Resource.Layout.fragment_myb_home, container, false);
            if (view == null)
            {
                return null;
            }

            // Every view the later lifecycle methods and bindings use is looked up here; OnResume
            // and the bindings dereference most of these fields directly.
            feedbackButton = view.FindViewById<Button>(Resource.Id.feedback);
            coverPackageTextView = view.FindViewById<TextView>(Resource.Id.cover_package);
            menuButton = view.FindViewById<ImageButton>(Resource.Id.menu);
            coverBackgroundImageView = view.FindViewById<ImageView>(Resource.Id.cover_background_image_view);
            scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scroll_view);
            coverDetailLayout = view.FindViewById<RelativeLayout>(Resource.Id.hospital_detail_layout);
            digitalCardView = view.FindViewById<DigitalCard2>(Resource.Id.hospital_digital_card_qr_code_image_view);
            manageCoverImageView = view.FindViewById<ImageView>(Resource.Id.manage_cover_image);
            manageCoverTitleTextView = view.FindViewById<TextView>(Resource.Id.manage_cover_title);
            digitalCard = view.FindViewById<View>(Resource.Id.digital_card_button);
            hospitalCover = view.FindViewById<View>(Resource.Id.hospital_cover);
            claimHospitalNoCoverReciprocal = view.FindViewById<View>(Resource.Id.claim_hospital_no_cover_reciprocal);
            overseasCover = view.FindViewById<View>(Resource.Id.overseas_cover);
            findAProviderNoCoverReciprocal = view.FindViewById<View>(Resource.Id.find_a_provider_no_cover_reciprocal);
            overseasAccessTitleTextView =
                view.FindViewById<View>(Resource.Id.overseas_access_and_coverage_title);
            contactBravavelReciprocal = view.FindViewById<View>(Resource.Id.contact_bravavel_reciprocal);
            extrasUsageReciprocal = view.FindViewById<View>(Resource.Id.extras_usage_reciprocal);
            paymentCard = view.FindViewById<View>(Resource.Id.payment_card_layout);
            payYouAccountCard = view.FindViewById<View>(Resource.Id.you_pay_account_layout);
            recentActivityLayout = view.FindViewById<View>(Resource.Id.claim_activity_to_bills);
            recentActivityPendingCountTextView = view.FindViewById<TextView>(Resource.Id.activity_pending);
            findAProviderStatusMessageContentTextView =
                view.FindViewById<TextView>(Resource.Id.find_a_provider_status_message_content);
            nearestBravavelCentreContentTextView = view.FindViewById<TextView>(Resource.Id.nearest_bravavel_centre_content);
            recentProviderTitleTextView = view.FindViewById<TextView>(Resource.Id.recent_provider_title);
            extrasUsageTitleTextView = view.FindViewById<TextView>(Resource.Id.extras_usage_title);
            recentActivityContentTextView = view.FindViewById<TextView>(Resource.Id.recent_activity_content);
            scrollViewChild = view.FindViewById<ViewGroup>(Resource.Id.scroll_view_child);
            serviceAlertBanner = view.FindViewById<MaterialBanner.Banner>(Resource.Id.service_alert_banner);
            paymentPaymentCardPaymentMethodTitleTextView =
                view.FindViewById<TextView>(Resource.Id.payment_card_payment_method_title_text_view);
            matrixPaymentCardPaymentMethodTitleTextView =
                view.FindViewById<TextView>(Resource.Id.matrix_card_payment_method_title_text_view);
            // Looked up inside the payment card rather than the whole layout, so the same id can
            // resolve to a different child in each card.
            matrixPaymentCardPaymentMethodNameTextView =
                paymentCard.FindViewById<TextView>(Resource.Id.matrix_card_payment_method_name_text_view);
            // Same id as the line above but searched under payYouAccountCard, so it resolves to
            // that card's own text view.
            smsPaymentCardTitleMobileNumberTextView =
                payYouAccountCard.FindViewById<TextView>(Resource.Id.matrix_card_payment_method_name_text_view);
            payYouAccountContentTextView =
                payYouAccountCard.FindViewById<TextView>(Resource.Id.you_pay_account_content);
            domesticGpTitleTextView = view.FindViewById<View>(Resource.Id.domestic_gp_title);
            bluaTitleTextView = view.FindViewById<TextView>(Resource.Id.blua_claim_header);
            emergencySupportLayout = view.FindViewById<View>(Resource.Id.emergency_support_layout);
            emergencySupportTextView = view.FindViewById<TextView>(Resource.Id.emergency_support_text_view);

            // Emergency support is hidden at creation, and nothing else in this class makes it
            // visible.
            emergencySupportLayout.Visibility = ViewStates.Gone;
            // Must run after the lookups above because it sets visibility, text lines, the menu
            // and commands on these fields.
            InitializeViews(savedInstanceState);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Hooks the insets listener once the view exists; the insets it delivers size the
            // cover background and pad the menu button and scroll content.
            SetOnApplyWindowInsetsListener(view);
        }

        /// <summary>
        /// Called when [activity created].
        /// </summary>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Decides which membership card and deep-link marker to use; saved state takes
            // priority over the parameter store.
            base.OnActivityCreated(savedInstanceState);

            string dataFromDeepLink = string.Empty;
            DigitalCard3 retrievedLocalMembershipCard = null;

            // After a configuration change or process restore, the card comes back as JSON and the
            // marker under MainCardUrlKey, with empty strings as the defaults.
            if (savedInstanceState != null)
            {
                var rawCard = savedInstanceState.GetString(MainCardShowKey, string.Empty);
                if (!string.IsNullOrEmpty(rawCard))
                {
                    retrievedLocalMembershipCard = JsonConvert.DeserializeObject<DigitalCard3>(rawCard);
                }

                mainCardUrl = savedInstanceState.GetString(MainCardUrlKey, string.Empty);
            }
            else if (parameterStore.Value.CurrentPageKey == UIConstants.HomeKey)
            {
                dataFromDeepLink =
                    parameterStore.Value
                        .GetAndRemoveParameter(Activity.Intent) as string;
                if (dataFromDeepLink != null)
                {
                    mainCardUrl = dataFromDeepLink;
                }
            }

            // With no restored card, the view model's current card is shown instead.
            if (retrievedLocalMembershipCard == null)
            {
                retrievedLocalMembershipCard = ViewModel.DigitalMembershipCard;
            }

            digitalCardView.Data = retrievedLocalMembershipCard;
            Android.App.Activity activity = Activity;
            // Without an attached activity the window background cannot be set, so the method
            // stops after setting the card.
            if (activity == null)
            {
                return;
            }

            var window = activity.Window;
            window?.SetBackgroundDrawableResource(Resource.Color.main_background);
        }

        /// <summary>
        /// Called when [save instance state].
        /// </summary>
        /// <param name="outState">State of the out.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // The card is saved as JSON so OnActivityCreated can rebuild it with JsonConvert.
            outState.PutString(MainCardShowKey, JsonConvert.SerializeObject(ViewModel.DigitalMembershipCard));
            outState.PutBoolean(MainExtrasShowKey, ViewModel.ShowDigitalCard);
            outState.PutBoolean(MainExtrasShowKey, ViewModel.ShowExtrasUsage);
            // A null MembershipNumber stores a null string; invariant culture keeps the digits
            // free of locale formatting.
            outState.PutString(MainCardMemberNumberKey, ViewModel.MembershipNumber?.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The marker is only saved while still pending; otherwise the restore falls back to
            // its empty default.
            if (!string.IsNullOrEmpty(mainCardUrl))
            {
                outState.PutString(MainCardUrlKey, mainCardUrl);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();

            // Forces the cover package text to measure and draw again when the screen returns.
            coverPackageTextView.RequestLayout();
            coverPackageTextView.Invalidate();
            // Each handler added here has a matching removal in OnPause; adding one without the
            // other would fire it twice after the next resume.
            menu.MenuItemClick += OnMenuButton_ClickMenuItemSelected;
            coverDetailLayout.Click += OnCoverDetailLayout_Click;
            menuButton.Click += OnMenuButton_Click;
            digitalCard.Click += OnFeedbackButton_Click;
            hospitalCover.Click += OnFeedbackButton_Click;
            overseasCover.Click += OnFeedbackButton_Click;
            claimHospitalNoCoverReciprocal.Click += OnFeedbackButton_Click;
            findAProviderNoCoverReciprocal.Click += OnFeedbackButton_Click;
            overseasAccessTitleTextView.Click += OnFeedbackButton_Click;
            contactBravavelReciprocal.Click += OnFeedbackButton_Click;
            extrasUsageReciprocal.Click += OnFeedbackButton_Click;
            paymentCard.Click += OnFeedbackButton_Click;
            recentActivityLayout.Click += OnFeedbackButton_Click;
            payYouAccountCard.Click += OnFeedbackButton_Click;
            serviceAlertBanner.LeftButtonClicked += banner_LeftButtonClicked;
            serviceAlertBanner.RightButtonClicked += banner_RightButtonClicked;
            // Null-checked here and in OnPause before subscribing.
            if (domesticGpTitleTextView != null)
            {
                domesticGpTitleTextView.Click += OnFeedbackButton_Click;
            }

            // Runs after the handlers are attached so data loaded in the background reaches views
            // that already respond to taps.
            LoadDataIfRequired();

            // The finally block clears the marker even if a command throws, so the deep-link
            // action runs at most once per marker.
            try{
            if (!string.IsNullOrEmpty(mainCardUrl))
            {
                    // Both substrings are checked on their own, so a marker that contains both
                    // runs the digital card command and then the messaging command.
                    if (mainCardUrl.Contains("fromDigitalCard"))
                    {
                        ViewModel.LogSectionClosed();
                        // Passes false, where a user tap on the card in OnFeedbackButton_Click
                        // passes true.
                        ViewModel.DigitalCardTapCommand.Execute(false);
                    }

                    if (mainCardUrl.Contains("fromHomeCard"))
                    {
                        ViewModel.MessagingCommand.Execute(null);
                    }
                }
            }
            finally
            {
                mainCardUrl = string.Empty;
            }
        }

        /// <summary>
        /// Starts a background refresh without waiting for it, then removes every handler that
        /// OnResume added.
        /// </summary>
        public override void OnPause()
        {
            // The returned task is not observed, so pausing does not wait for the refresh to
            // finish.
            Task.Run(() => ViewModel.RefreshAsync());
            menu.MenuItemClick -= OnMenuButton_ClickMenuItemSelected;
            digitalCard.Click -= OnFeedbackButton_Click;
            hospitalCover.Click -= OnFeedbackButton_Click;
            overseasCover.Click -= OnFeedbackButton_Click;
            claimHospitalNoCoverReciprocal.Click -= OnFeedbackButton_Click;
            findAProviderNoCoverReciprocal.Click -= OnFeedbackButton_Click;
            overseasAccessTitleTextView.Click -= OnFeedbackButton_Click;
            contactBravavelReciprocal.Click -= OnFeedbackButton_Click;
            extrasUsageReciprocal.Click -= OnFeedbackButton_Click;
            paymentCard.Click -= OnFeedbackButton_Click;
            recentActivityLayout.Click -= OnFeedbackButton_Click;
            payYouAccountCard.Click -= OnFeedbackButton_Click;
            menuButton.Click -= OnMenuButton_Click;
            coverDetailLayout.Click -= OnCoverDetailLayout_Click;
            serviceAlertBanner.LeftButtonClicked -= banner_LeftButtonClicked;
            serviceAlertBanner.RightButtonClicked -= banner_RightButtonClicked;
            if (domesticGpTitleTextView != null)
            {
                domesticGpTitleTextView.Click -= OnFeedbackButton_Click;
            }

            // The base pause runs last, after all handlers are detached.
            base.OnPause();
        }
        /// <inheritdoc/>
        public override void OnRequestPermissionsResult(
        int requestCode,
        string[] permissions,
        [GeneratedEnum] Permission[] grantResults)
        {
            // Forwards permission results to the MAUI Essentials platform layer so its pending
            // permission requests can complete, then to the base fragment.
            Platform.OnRequestPermissionsResult(
                requestCode,
                permissions,
                grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Registers one-way bindings from view model properties to view text, visibility and
            // render methods; ConvertSourceToTarget maps each source value to the target value.
            base.AttachBindings();

            #region Card

            // The trailing pair of arguments in each binding is null for text or reference sources
            // and false for flag sources, matching the source type.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CoverPackage, () => coverPackageTextView.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowDigitalCard, () => digitalCard.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.DigitalMembershipCard, () => digitalCardView.Data, ListStyle.Third, null, null));
            // Two bindings target hospitalCover visibility, one triggered by
            // IsHospitalOnlyOverseasCover and one by IsHospitalOnlyCover; each converter reads the
            // other flags straight from the view model, and both hide the view for reciprocal
            // cover.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsHospitalOnlyOverseasCover, () => hospitalCover.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => !value && !ViewModel.IsHospitalOnlyCover && ViewModel.HospitalCover?.CoverLevel != CoverLevel.Reciprocal
                ? ViewStates.Visible : ViewStates.Gone));
            // Shown only for hospital-only cover that is neither overseas-only nor reciprocal; for
            // example IsHospitalOnlyOverseasCover false, IsHospitalOnlyCover true and a
            // non-reciprocal cover level give Visible.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsHospitalOnlyOverseasCover, () => claimHospitalNoCoverReciprocal.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => !value && ViewModel.IsHospitalOnlyCover && ViewModel.HospitalCover?.CoverLevel != CoverLevel.Reciprocal
                ? ViewStates.Visible : ViewStates.Gone));
            // Overseas cover shows whenever the overseas-only flag is set and the cover level is
            // not reciprocal, regardless of the hospital-only flag.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsHospitalOnlyOverseasCover, () => overseasCover.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value && ViewModel.HospitalCover?.CoverLevel != CoverLevel.Reciprocal ? ViewStates.Visible : ViewStates.Gone));
            // This converter also hides the hospital card for OSHC users, a check the other
            // hospitalCover binding does not make.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsHospitalOnlyCover, () => hospitalCover.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => !value && !ViewModel.IsOshcUser && ViewModel.HospitalCover?.CoverLevel != CoverLevel.Reciprocal
                ? ViewStates.Visible : ViewStates.Gone));
            // Same target as the claimHospitalNoCoverReciprocal binding above, triggered from the
            // other flag, with the same rule.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsHospitalOnlyCover, () => claimHospitalNoCoverReciprocal.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value && !ViewModel.IsHospitalOnlyOverseasCover && ViewModel.HospitalCover?.CoverLevel != CoverLevel.Reciprocal
                ? ViewStates.Visible : ViewStates.Gone));

            // A null pending count shows UIConstants.PendingClaimsCount; otherwise the number's
            // own ToString text is shown.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PendingClaimsCount, () => recentActivityPendingCountTextView.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(source => source == null ? UIConstants.PendingClaimsCount : source.ToString()));
            // The find-a-provider status text is bound to the pending claims count with the same
            // null fallback.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PendingClaimsCount, () => findAProviderStatusMessageContentTextView.Text, ListStyle.Third, null, null)
                 .ConvertSourceToTarget(source => source == null ? UIConstants.PendingClaimsCount : source.ToString()));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsInDomesticGpCohort, () => domesticGpTitleTextView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => ViewStateExtensions.ToGoneIfFalse(value)));
            // Bound only when the layout provides the header view.
            if (bluaTitleTextView != null)
            {
                RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.BluaMenuTitle, () => bluaTitleTextView.Text, ListStyle.First, null, null));
            }

            // OSHC users see the overseas find-provider entry and other users see the regular one;
            // the two converters are exact opposites.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsOshcUser, () => findAProviderNoCoverReciprocal.Visibility, ListStyle.Third, false, false)
            .ConvertSourceToTarget(value => !value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsOshcUser, () => overseasAccessTitleTextView.Visibility, ListStyle.Third, false, false)
 .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.RecentProvider, () => recentProviderTitleTextView.Text, ListStyle.Third, null, null));
            // Invisible rather than Gone, so an empty recent provider keeps the row's space in the
            // layout.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.RecentProvider, () => recentProviderTitleTextView.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(value => !string.IsNullOrEmpty(value) ? ViewStates.Visible : ViewStates.Invisible));
            // Only the centre's suburb is shown; a null centre shows an empty string and the
            // visibility binding below makes the view Invisible.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => nearestBravavelCentreContentTextView.Text, ListStyle.First, null, null)
                .ConvertSourceToTarget(nearestBravavelCentreStatus => nearestBravavelCentreStatus != null ? nearestBravavelCentreStatus.Suburb : string.Empty));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.NearestBravavelCentre, () => nearestBravavelCentreContentTextView.Visibility, ListStyle.First, null, null)
                .ConvertSourceToTarget(nearestBravavelCentreStatus => nearestBravavelCentreStatus != null ? ViewStates.Visible : ViewStates.Invisible));

            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowExtrasUsage, () => extrasUsageReciprocal.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Formats with no decimals in the fixed culture, for example 123.4 becomes "$123";
            // with no value the UIConstants.Extras text is shown.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.LastExtrasClaimValue, () => extrasUsageTitleTextView.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(value => value.HasValue ? value.Value.ToString("C0", _yearFallbackCulture.Value) : UIConstants.Extras));
            #endregion
            #region Activity

            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowInbox, () => recentActivityLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));
            // An empty or null latest document falls back to StringResources.CurrentItemOpenText.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.LatestInboxDocument, () => recentActivityContentTextView.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(latestInboxDocument => !string.IsNullOrEmpty(latestInboxDocument) ? latestInboxDocument : StringResources.CurrentItemOpenText));
            #endregion

            #region Payments

            // Property-only bindings call a render method on change instead of writing one view
            // property.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.BannerMessage, ListStyle.First, null, null)
                            .WhenSourceChanges(RenderProviderMessageBanner));
            // Card visibility depends on three flags, so each of them re-runs
            // HandlePaymentCardVisibility.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.ShowPayments, ListStyle.First, false, false)
                .WhenSourceChanges(HandlePaymentCardVisibility));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsPaymentServiceToggledOn, ListStyle.First, false, false)
               .WhenSourceChanges(HandlePaymentCardVisibility));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsInArrears, ListStyle.First, false, false)
                .WhenSourceChanges(HandlePaymentCardVisibility));
            // IsInArrears triggers both the visibility check above and the message render, which
            // depends on the outstanding balance text too.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsInArrears, ListStyle.First, false, false)
                .WhenSourceChanges(RenderPaymentCard));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.OutstandingBalanceText, ListStyle.First, null, null)
                .WhenSourceChanges(RenderPaymentCard));
            // The label and value changes both re-render the whole payment row, including the
            // subtitle fallback.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.PaymentCardLabelText, ListStyle.First, null, null)
                .WhenSourceChanges(RenderPaymentCardRownData));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.PaymentCardValueText, ListStyle.First, null, null)
                .WhenSourceChanges(RenderPaymentCardRownData));
            #endregion
        }

        /// <summary>
        /// Releases the bindings.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            // Android references are released before the base dispose runs, whatever the value of
            // disposing.
            ReleaseAndroidReferences();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases the references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            // Each cached view is disposed and its field set to null; the null checks make a
            // second call a no-op for fields already released.
            if (feedbackButton != null)
            {
                feedbackButton.Dispose();
                feedbackButton = null;
            }

            if (coverPackageTextView != null)
            {
                coverPackageTextView.Dispose();
                coverPackageTextView = null;
            }

            if (menuButton != null)
            {
                menuButton.Dispose();
                menuButton = null;
            }

            if (coverBackgroundImageView != null)
            {
                coverBackgroundImageView.Dispose();
                coverBackgroundImageView = null;
            }

            if (coverDetailLayout != null)
            {
                coverDetailLayout.Dispose();
                coverDetailLayout = null;
            }

            if (scrollView != null)
            {
                scrollView.Dispose();
                scrollView = null;
            }

            if (scrollViewChild != null)
            {
                scrollViewChild.Dispose();
                scrollViewChild = null;
            }

            if (digitalCardView != null)
            {
                digitalCardView.Dispose();
                digitalCardView = null;
            }

            if (digitalCard != null)
            {
                digitalCard.Dispose();
                digitalCard = null;
            }

            if (hospitalCover != null)
            {
                hospitalCover.Dispose();
                hospitalCover = null;
            }

            if (claimHospitalNoCoverReciprocal != null)
            {
                claimHospitalNoCoverReciprocal.Dispose();
                claimHospitalNoCoverReciprocal = null;
            }

            if (overseasCover != null)
            {
                overseasCover.Dispose();
                overseasCover = null;
            }

            if (findAProviderNoCoverReciprocal != null)
            {
                findAProviderNoCoverReciprocal.Dispose();
                findAProviderNoCoverReciprocal = null;
            }

            if (overseasAccessTitleTextView != null)
            {
                overseasAccessTitleTextView.Dispose();
                overseasAccessTitleTextView = null;
            }

            if (contactBravavelReciprocal != null)
            {
                contactBravavelReciprocal.Dispose();
                contactBravavelReciprocal = null;
            }

            if (extrasUsageReciprocal != null)
            {
                extrasUsageReciprocal.Dispose();
                extrasUsageReciprocal = null;
            }

            if (recentActivityLayout != null)
            {
                recentActivityLayout.Dispose();
                recentActivityLayout = null;
            }

            if (extrasUsageTitleTextView != null)
            {
                extrasUsageTitleTextView.Dispose();
                extrasUsageTitleTextView = null;
            }

            if (recentActivityContentTextView != null)
            {
                recentActivityContentTextView.Dispose();
                recentActivityContentTextView = null;
            }

            if (recentActivityPendingCountTextView != null)
            {
                recentActivityPendingCountTextView.Dispose();
                recentActivityPendingCountTextView = null;
            }

            if (recentActivityTitleTextView != null)
            {
                recentActivityTitleTextView.Dispose();
                recentActivityTitleTextView = null;
            }

            if (findAProviderStatusMessageContentTextView != null)
            {
                findAProviderStatusMessageContentTextView.Dispose();
                findAProviderStatusMessageContentTextView = null;
            }

            if (nearestBravavelCentreTitleTextView != null)
            {
                nearestBravavelCentreTitleTextView.Dispose();
                nearestBravavelCentreTitleTextView = null;
            }

            if (nearestBravavelCentreContentTextView != null)
            {
                nearestBravavelCentreContentTextView.Dispose();
                nearestBravavelCentreContentTextView = null;
            }

            if (nearestBravavelCentreStatusMessageContentTextView != null)
            {
                nearestBravavelCentreStatusMessageContentTextView.Dispose();
                nearestBravavelCentreStatusMessageContentTextView = null;
            }

            if (recentProviderTitleTextView != null)
            {
                recentProviderTitleTextView.Dispose();
                recentProviderTitleTextView = null;
            }

            if (manageCoverTitleTextView != null)
            {
                manageCoverTitleTextView.Dispose();
                manageCoverTitleTextView = null;
            }

            if (manageCoverImageView != null)
            {
                manageCoverImageView.Dispose();
                manageCoverImageView = null;
            }

            // The cached insets and the insets listener are Java-backed too and are released the
            // same way.
            if (lastInsets != null)
            {
                lastInsets.Dispose();
                lastInsets = null;
            }

            if (insetListener != null)
            {
                this.insetListener.Dispose();
                this.insetListener = null;
            }

            if (serviceAlertBanner != null)
            {
                serviceAlertBanner.Dispose();
                serviceAlertBanner = null;
            }

            if (bluaTitleTextView != null)
            {
                bluaTitleTextView.Dispose();
                bluaTitleTextView = null;
            }

            if (emergencySupportTextView != null)
            {
                emergencySupportTextView.Dispose();
                emergencySupportTextView = null;
            }

            if (domesticGpTitleTextView != null)
            {
                domesticGpTitleTextView.Dispose();
                domesticGpTitleTextView = null;
            }

            if (emergencySupportLayout != null)
            {
                emergencySupportLayout.Dispose();
                emergencySupportLayout = null;
            }

            if (paymentCard != null)
            {
                paymentCard.Dispose();
                paymentCard = null;
            }

            if (paymentPaymentCardPaymentMethodTitleTextView != null)
            {
                paymentPaymentCardPaymentMethodTitleTextView.Dispose();
                paymentPaymentCardPaymentMethodTitleTextView = null;
            }

            if (matrixPaymentCardPaymentMethodTitleTextView != null)
            {
                matrixPaymentCardPaymentMethodTitleTextView.Dispose();
                matrixPaymentCardPaymentMethodTitleTextView = null;
            }

            if (matrixPaymentCardPaymentMethodNameTextView != null)
            {
                matrixPaymentCardPaymentMethodNameTextView.Dispose();
                matrixPaymentCardPaymentMethodNameTextView = null;
            }

            if (smsPaymentCardTitleMobileNumberTextView != null)
            {
                smsPaymentCardTitleMobileNumberTextView.Dispose();
                smsPaymentCardTitleMobileNumberTextView = null;
            }

            if (payYouAccountContentTextView != null)
            {
                payYouAccountContentTextView.Dispose();
                payYouAccountContentTextView = null;
            }

            if (payYouAccountCard != null)
            {
                payYouAccountCard.Dispose();
                payYouAccountCard = null;
            }

            // The base release runs after this class's fields are cleared.
            base.ReleaseAndroidReferences();
        }

        private void InitializeViews(Bundle savedInstanceState)
        {
            // Caps the cover package text at three lines.
            coverPackageTextView.SetMaxLines(3);
            scrollView.Focusable = false;

            // With saved state, the two card visibilities are read from the bundle; otherwise they
            // come from the view model, which also supplies the card data.
            if (savedInstanceState != null)
            {
                // GetBoolean returns false for a missing key, so a bundle without these entries
                // hides both views.
                bool showDigitalCard = savedInstanceState.GetBoolean(StringTable.Get(13945));
                bool showExtrasUsage = savedInstanceState.GetBoolean(StringTable.Get(13892));
                digitalCard.Visibility = showDigitalCard ? ViewStates.Visible : ViewStates.Gone;
                extrasUsageReciprocal.Visibility = showExtrasUsage ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                digitalCard.Visibility = ViewModel.ShowDigitalCard ? ViewStates.Visible : ViewStates.Gone;
                extrasUsageReciprocal.Visibility = ViewModel.ShowExtrasUsage ? ViewStates.Visible : ViewStates.Gone;
                digitalCardView.Data = ViewModel.DigitalMembershipCard;
            }

            // The popup is anchored to the menu button so it opens next to it; OnMenuButton_Click
            // shows it.
            menu = new PopupMenu(Context, menuButton);
            menu.MenuInflater?.Inflate(Resource.Menu.home_menu, menu.Menu);
            // Loaded before the insets arrive; ApplyWindowInsets later grows this image's height
            // by the top inset.
            LoadCoverBackground();

            // Both the title and the image run the same manage cover command.
            BindingFactory.SetCommand(manageCoverTitleTextView, StringTable.Get(13867), ViewModel.ManageCoverCommand);
            BindingFactory.SetCommand(manageCoverImageView, StringTable.Get(13867), ViewModel.ManageCoverCommand);
        }

        private void LoadCoverBackground()
        {
            // The stream is disposed when the block ends, after the bitmap has been decoded from
            // it.
            using (Stream stream = Context.Assets.Open(StringTable.Get(13846)))
            {
                Bitmap bitmap = BitmapFactory.DecodeStream(stream);
                coverBackgroundImageView.SetImageBitmap(bitmap);
            }
        }

        private void LoadDataIfRequired()
        {
            // When the hosting activity reports a received result, loading is skipped on this
            // resume.
            if (Activity is ResultTrackingActivity activity && activity.ResultReceived)
            {
                return;
            }

            // Starts initialization on a background thread without waiting, so OnResume returns at
            // once.
            Task.Run(() => ViewModel.InitializeAsync()).ConfigureAwait(false);
        }

        private void OnCoverDetailLayout_Click(object sender, EventArgs e)
        {
            ViewModel.CoverInformationCommand.Execute(null);
        }

        private void OnMenuButton_Click(object sender, EventArgs e)
        {
            // The messaging item's visibility is refreshed from IsMessagingToggledOn each time
            // before the menu opens, so toggle changes appear on the next open.
            menu.Menu?.FindItem(Resource.Id.messaging)?.SetVisible(ViewModel.IsMessagingToggledOn);
            menu.Show();
            ViewModel.LogScreenView();
        }

        private void OnMenuButton_ClickMenuItemSelected(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            RelayCommand command = null;
            // A missing event, item or id leaves command null, and an id matching none of the four
            // items also runs nothing.
            int? itemId = e?.Item?.ItemId;
            if (itemId.HasValue)
            {
                int id = itemId.Value;
                if (id == Resource.Id.messaging)
                {
                    command = ViewModel.MessagingCommand;
                }
                else if (id == Resource.Id.give_feedback)
                {
                    command = ViewModel.FeedbackCommand;
                }
                else if (id == Resource.Id.settings)
                {
                    command = ViewModel.SettingsCommand;
                }
                else if (id == Resource.Id.view_policies)
                {
                    command = ViewModel.ViewPoliciesCommand;
                }
            }

            command?.Execute(null);
        }

        /// <summary>
        /// Shared click handler for most tappable views; it picks the command by comparing the
        /// sender with each cached view reference.
        /// </summary>
        private void OnFeedbackButton_Click(object sender, EventArgs e)
        {
            if (sender == digitalCard)
            {
                // Card flipping is paused before the card command runs, and true marks this as a
                // user tap.
                digitalCardView?.PauseFlipping();
                ViewModel.LogSectionClosed();
                ViewModel.DigitalCardTapCommand.Execute(true);
            }
            else if (sender == hospitalCover)
            {
                ViewModel.ClaimsCommand.Execute(null);
            }
            else if (sender == overseasCover)
            {
                ViewModel.OshcClaimsCommand.Execute(null);
            }
            else if (sender == claimHospitalNoCoverReciprocal)
            {
                ViewModel.ClaimsCommand.Execute(null);
            }
            else if (sender == findAProviderNoCoverReciprocal)
            {
                ViewModel.FindProviderCommand.Execute(null);
            }
            else if (sender == overseasAccessTitleTextView)
            {
                ViewModel.OshcFindProviderCommand.Execute(null);
            }
            else if (sender == contactBravavelReciprocal)
            {
               ViewModel.ContactBravavelCommand.Execute(null);
            }
            else if (sender == extrasUsageReciprocal)
            {
               ViewModel.ExtrasUsageCommand.Execute(null);
            }
            else if (sender == paymentCard)
            {
                // The payment card and the arrears card both open payments with the same argument.
                ViewModel.PaymentsCommand.Execute(false);
            }
            else if (sender == payYouAccountCard)
            {
                ViewModel.PaymentsCommand.Execute(false);
            }
            else if (sender == recentActivityLayout)
            {
                ViewModel.InboxCommand.Execute(null);
            }
            else if (sender == domesticGpTitleTextView)
            {
                ViewModel.DomesticGpCommand.Execute(null);
            }
        }

        /// <summary>
        /// Called whenever BannerMessage changes; a null message hides the banner.
        /// </summary>
        private void RenderProviderMessageBanner()
        {
            var message = ViewModel.BannerMessage;
            ShowAlert(message);
        }

        private void banner_LeftButtonClicked(object sender, EventArgs e)
        {
            ViewModel.BannerDismissCommand.Execute(null);
        }

        private void banner_RightButtonClicked(object sender, EventArgs e)
        {
            ViewModel.BannerActionCommand.Execute(null);
        }

        /// <summary>
        /// Shows the alert.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ShowAlert(BannerMessage2 message)
        {
            // A null message dismisses the banner if it is not already Gone and gives the menu
            // button back its top inset padding.
            if (message == null)
            {
                if (serviceAlertBanner?.Visibility != ViewStates.Gone)
                {
                    serviceAlertBanner?.Dismiss();
                }

                if (lastInsets != null)
                {
                    // Uses the last applied insets, since the menu button needs the system bar
                    // inset again once the banner is gone.
                    var constraintMarginTop = WindowInsetsExtensions.GetSystemBarsTopInset(lastInsets);
                    menuButton?.SetPaddingRelative(0, constraintMarginTop, 0, 0);
                }

                return;
            }

            serviceAlertBanner?.SetTitle(message.BannerMessageTitle);
            serviceAlertBanner?.SetMessage(message.BannerMessageBody);
            // ReasonCode.Second selects the informational title colour, icon and tint; every other
            // type uses the outage set.
            serviceAlertBanner?.SetTitleTextColor(message.BannerMessageType == ReasonCode.Second ? Resource.Color.banner_title_informational_text : Resource.Color.banner_title_outage_text);
            serviceAlertBanner?.SetIcon(message.BannerMessageType == ReasonCode.Second ? Resource.Drawable.ic_banner_information : Resource.Drawable.ic_banner_warning);
            serviceAlertBanner?.SetIconTintColor(message.BannerMessageType == ReasonCode.Second ? Resource.Color.banner_title_informational_text : Resource.Color.banner_title_outage_icon);
            serviceAlertBanner?.SetButtonsTextColor(Resource.Color.banner_title_outage_text, Resource.Color.banner_title_outage_icon);

            // The right button gets a title only when one is given and the message allows it;
            // otherwise passing null clears it.
            if (!string.IsNullOrEmpty(message.ActionButtonTitle) && message.CanSeeActionButton)
            {
                serviceAlertBanner?.SetRightButton(message.ActionButtonTitle, null);
            }
            else
            {
                serviceAlertBanner?.SetRightButton(null, null);
            }

            // Show and the log call happen only when the banner is not yet visible, so updating a
            // visible banner logs nothing.
            if (serviceAlertBanner != null && serviceAlertBanner.Visibility != ViewStates.Visible)
            {
                ViewModel.LogExtrasTapped();
                serviceAlertBanner.Show();
            }

            // With the banner on screen, the menu button's top padding is dropped to zero,
            // matching ApplyWindowInsets, which also uses zero while the banner is shown.
            menuButton?.SetPaddingRelative(0, 0, 0, 0);
        }

        /// <summary>
        /// Sets the on apply window insets listener.
        /// </summary>
        /// <param name="view">The view.</param>
        private void SetOnApplyWindowInsetsListener(View view)
        {
            // The listener is reused if this runs again.
            if (insetListener == null)
            {
                insetListener = new WindowInsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(view, insetListener);
            // The fullscreen layout flags let content draw behind the status bar, which is why
            // ApplyWindowInsets pads the views by hand.
            View.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutFullscreen
                                        | SystemUiFlags.LayoutStable);
        }

        /// <summary>
        /// Applies the window insets.
        /// </summary>
        /// <param name="insets">The insets.</param>
        /// <returns></returns>
        private WindowInsetsCompat ApplyWindowInsets(WindowInsetsCompat insets)
        {
            int topSystemInset;
            int bottomSystemInset;

            // Work runs only when the insets differ from the last ones applied; equal insets are
            // passed through unchanged.
            if (!ObjectsCompat.Equals(lastInsets, insets))
            {
                lastInsets = insets;
                topSystemInset = WindowInsetsExtensions.GetSystemBarsTopInset(lastInsets);
                bottomSystemInset = WindowInsetsExtensions.GetSystemBarsBottomInset(lastInsets);
                if (coverBackgroundImageView != null)
                {
                    // The background grows by the top inset so it reaches behind the status bar;
                    // for example a 200 px default height with a 63 px inset gives 263 px.
                    var defaultBackgroundHeight = Resources.GetDimensionPixelSize(Resource.Dimension.home_cover_background_height);
                    var layoutParameters = coverBackgroundImageView.LayoutParameters;
                    if (layoutParameters != null)
                    {
                        layoutParameters.Height = defaultBackgroundHeight + topSystemInset;
                        coverBackgroundImageView.LayoutParameters = layoutParameters;
                    }
                }

                // While the banner is shown the menu button gets no top padding; otherwise it is
                // pushed below the status bar.
                menuButton?.SetPaddingRelative(0, serviceAlertBanner.IsShown ? 0 : topSystemInset, 0, 0);
                // The bottom inset pads the scroll content so its last items can scroll clear of
                // the navigation bar.
                scrollViewChild?.SetPaddingRelative(0, 0, 0, bottomSystemInset);
                View.RequestLayout();
            }

            // The insets are returned unconsumed, so child views still receive them.
            return insets;
        }

        /// <summary>
        /// Shows the payment row's label and value, each Invisible when empty so the row keeps its
        /// layout, and sets the subtitle in both cards.
        /// </summary>
        private void RenderPaymentCardRownData()
        {
            if (paymentPaymentCardPaymentMethodTitleTextView != null)
            {
                var labelText = ViewModel.PaymentCardLabelText;
                paymentPaymentCardPaymentMethodTitleTextView.Visibility = string.IsNullOrEmpty(labelText) ? ViewStates.Invisible : ViewStates.Visible;
                paymentPaymentCardPaymentMethodTitleTextView.Text = labelText;
            }

            if (matrixPaymentCardPaymentMethodTitleTextView != null)
            {
                var valueText = ViewModel.PaymentCardValueText;
                matrixPaymentCardPaymentMethodTitleTextView.Visibility = string.IsNullOrEmpty(valueText) ? ViewStates.Invisible : ViewStates.Visible;
                matrixPaymentCardPaymentMethodTitleTextView.Text = valueText;
            }

            if (matrixPaymentCardPaymentMethodNameTextView != null)
            {
                var subtitleText = ViewModel.PaymentCardSubtitleText;
                // Only null falls back to the payment_card string; an empty subtitle stays empty.
                subtitleText = subtitleText ?? GetString(Resource.String.payment_card);
                matrixPaymentCardPaymentMethodNameTextView.Text = subtitleText;
            }

            if (smsPaymentCardTitleMobileNumberTextView != null)
            {
                var subtitleText = ViewModel.PaymentCardSubtitleText;
                subtitleText = subtitleText ?? GetString(Resource.String.payment_card);
                smsPaymentCardTitleMobileNumberTextView.Text = subtitleText;
            }
        }

        private void HandlePaymentCardVisibility()
        {
            // The two cards never show together: with payments shown and the service on, arrears
            // selects payYouAccountCard and no arrears selects paymentCard, and both are Gone if
            // either of the first two flags is false.
            paymentCard.Visibility = ViewModel.ShowPayments && ViewModel.IsPaymentServiceToggledOn && !ViewModel.IsInArrears ? ViewStates.Visible : ViewStates.Gone;
            payYouAccountCard.Visibility = ViewModel.ShowPayments && ViewModel.IsPaymentServiceToggledOn && ViewModel.IsInArrears ? ViewStates.Visible : ViewStates.Gone;
        }

        private void RenderPaymentCard()
        {
            // The format string and the bold part both depend on HasArrearsDetails;
            // OutstandingBalanceText fills the format's placeholder.
            var paymentMessage = string.Format(GetString(ViewModel.HasArrearsDetails ? Resource.String.outstanding_account_content : Resource.String.outstanding_account_content_no_details), ViewModel.OutstandingBalanceText);
            List<string> boldTextList = new List<string>() { GetString(ViewModel.HasArrearsDetails ? Resource.String.outstanding_account_content_dynamic : Resource.String.outstanding_account_content_dynamic_no_details) };
            payYouAccountContentTextView?.SetBoldText(paymentMessage, boldTextList);
        }

        /// <summary>
        /// Java-backed listener that forwards inset changes to the fragment without holding a
        /// strong reference to it.
        /// </summary>
        private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// A weak reference, so the view holding this listener does not keep the fragment
            /// alive.
            /// </summary>
            private readonly WeakReference<MembershipFragment> homeFragment;

            public WindowInsetsListener(MembershipFragment fragment)
            {
                homeFragment = new WeakReference<MembershipFragment>(fragment);
            }

            /// <summary>
            /// Used when the runtime rebuilds the wrapper from a Java handle; homeFragment then
            /// stays null and insets pass through unchanged.
            /// </summary>
            public WindowInsetsListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                // If the fragment is gone or the field was never set, the insets are returned as
                // they came in.
                if (homeFragment == null || !homeFragment.TryGetTarget(out var fragment))
                {
                    return insets;
                }

                return fragment.ApplyWindowInsets(insets);
            }
        }
    }
}
