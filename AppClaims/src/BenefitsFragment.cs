/*
 * Shows the details of one benefit in a fragment: its service name and description, the amounts
 * used, total and remaining, a progress bar of what is left, and a message banner, or a
 * suppressed-limits layout when the service hides its limits. OnCreateView inflates the layout and
 * caches every view, and OnActivityCreated then calls InitParameter, which loads a BookingRequest,
 * applies it to the view model, picks the limits or suppressed layout and sets up the toolbar.
 * OnResume registers bindings from view-model properties to those views, and changes to the
 * remaining or total amount redraw the progress bar. The static navigation parameter and the two
 * flags are the state these steps share. ReleaseAndroidReferences disposes the cached views and
 * detaches the toolbar from the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.AppBar;

namespace App.Claims
{
    /// <summary>
    /// Fragment bound to an ExtrasLeafViewModel; every method below reads the cached view fields,
    /// so none of them may run before OnCreateView has filled them.
    /// </summary>
    public class BenefitsFragment : BaseFragment<ExtrasLeafViewModel>
    {
        /// <summary>
        /// Static, so it outlives any one fragment instance; InitParameter only overwrites it with
        /// a non-null value, so a later instance whose intent yields no parameter reuses the last
        /// one stored.
        /// </summary>
        private static BookingRequest mNavigationParameter;
        /// <summary>
        /// Resolved from the Autofac container on first use rather than at construction, so
        /// creating the fragment does not touch the container.
        /// </summary>
        private readonly Lazy<IDateFormatter> mDateFormatter;
        private readonly Lazy<IParameterStore> mParameterStore;
        private AppBarLayout mAppBarLayout;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;
        private TextView mTextClaimsPaid;
        private TextView mLimitsTotal;
        private TextView mLimitsAvailable;
        private TextView mServiceNameText;
        private TextView mServiceDescriptionText;
        private TextView mTextLimitedMessage;
        private TextView mTextMessage;
        private TextView mBenefitNoteText;
        private TextView mLimitsTotalLabel;
        private TextView mUnlimitedMessage;
        private TextView mTextUnlimitedMessage;
        private AnimatedProgressView mLimitProgressView;
        private View mLimitMessageView;
        private View mUnlimitedView;
        private TextView mSecondaryLimitedMessage;
        private TextView mSuppressedTitleText;
        private TextView mSuppressedMessageText;
        private TextView mHeaderLimitsText;
        private View mDividerWithSpacesBottom;
        private View mDivider;
        /// <summary>
        /// Set by InitParameter from the service's suppress flag; OnResume registers the limit
        /// bindings only when this is true.
        /// </summary>
        private bool shouldShowLimits;
        /// <summary>
        /// True means the progress bar animates from full down to the remaining share; false sets
        /// the value directly with no animation.
        /// </summary>
        private bool shouldAnimateProgress;

        /// <summary>
        /// Default constructor; it sets up the same lazy services and animation default as the JNI
        /// constructor below.
        /// </summary>
        public BenefitsFragment()
        {
            this.mDateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this.mParameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.shouldAnimateProgress = true;
        }

        /// <summary>
        /// Constructor the Android runtime uses to wrap an existing Java object; it repeats the
        /// field setup because the default constructor does not run on this path.
        /// </summary>
        public BenefitsFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.mDateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this.mParameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.shouldAnimateProgress = true;
        }

        /// <summary>
        /// Runs after OnCreateView, so InitParameter can use the cached views.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            if (Activity?.Window != null)
            {
                // Stretches the host window to fill the screen in both directions.
                Activity.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }

            base.OnActivityCreated(savedInstanceState);
            this.InitParameter();
            if (this.mHeaderLimitsText != null)
            {
                // Sets the plain label first, then turns the link-text resource inside it into an
                // accent-coloured link that opens the product sheet.
                this.mHeaderLimitsText.Text = this.GetString(Resource.String.my_policy_limits_and_benefits_details_header_limits_label);
                SpannableTextExtensions.ConfigureLinkText(this.mHeaderLimitsText, Resource.String.my_policy_limits_and_benefits_details_header_limits_link_text, Resource.Color.bravavelAccent, this.ViewProductSheet);
            }
        }

        /// <summary>
        /// Inflates the details layout without attaching it to the container and caches each view;
        /// nothing else looks views up by id.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_my_limits_and_benefits_details, container, false);

            this.mToolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.mLimitProgressView = view.FindViewById<AnimatedProgressView>(Resource.Id.progress_item_benefit);
            this.mTextClaimsPaid = view.FindViewById<TextView>(Resource.Id.text_limits_used);
            this.mLimitsTotal = view.FindViewById<TextView>(Resource.Id.text_limits_total);
            this.mLimitsAvailable = view.FindViewById<TextView>(Resource.Id.text_limits_available);
            this.mServiceNameText = view.FindViewById<TextView>(Resource.Id.text_service_name);
            this.mServiceDescriptionText = view.FindViewById<TextView>(Resource.Id.text_service_description);
            this.mTextLimitedMessage = view.FindViewById<TextView>(Resource.Id.text_limited_message);
            this.mBenefitNoteText = view.FindViewById<TextView>(Resource.Id.text_benefit_note);
            this.mLimitsTotalLabel = view.FindViewById<TextView>(Resource.Id.text_limits_total_label);
            this.mUnlimitedMessage = view.FindViewById<TextView>(Resource.Id.unlimited_message);
            this.mTextMessage = view.FindViewById<TextView>(Resource.Id.text_message);
            this.mUnlimitedMessage = view.FindViewById<TextView>(Resource.Id.unlimited_message);
            this.mTextUnlimitedMessage = view.FindViewById<TextView>(Resource.Id.text_unlimited_message);
            this.mLimitMessageView = view.FindViewById<View>(Resource.Id.limit_message_view);
            this.mUnlimitedView = view.FindViewById<View>(Resource.Id.unlimited_view);
            this.mSuppressedTitleText = view.FindViewById<TextView>(Resource.Id.text_suppressed_title);
            this.mSuppressedMessageText = view.FindViewById<TextView>(Resource.Id.text_suppressed_message);
            this.mHeaderLimitsText = view.FindViewById<TextView>(Resource.Id.text_header_limits);
            this.mDividerWithSpacesBottom = view.FindViewById<View>(Resource.Id.divider_with_spaces_bottom);
            this.mDivider = view.FindViewById<View>(Resource.Id.divider);
            this.mSecondaryLimitedMessage = view.FindViewById<TextView>(Resource.Id.text_limited_message);
            return view;
        }

        /// <summary>
        /// Bindings are registered on every resume; the limit bindings only when the limits layout
        /// was chosen, and the service details bindings in every case.
        /// </summary>
        public override void OnResume()
        {
            if (this.shouldShowLimits)
            {
                this.UpdateLimitBenefitData();
            }

            if (this.Activity is AppCompatActivity activity)
            {
                // The activity title shows the raw service name, while the name text view shows
                // the formatted title from FormatServiceNameTitle.
                activity.Title = this.ViewModel.ServiceName;
            }

            this.UpdateServiceDetailsData();

            // Re-applies the header label and its link on each resume, the same way
            // OnActivityCreated does.
            this.mHeaderLimitsText.Text = this.GetString(Resource.String.my_policy_limits_and_benefits_details_header_limits_label);
            SpannableTextExtensions.ConfigureLinkText(this.mHeaderLimitsText, Resource.String.my_policy_limits_and_benefits_details_header_limits_link_text, Resource.Color.bravavelAccent, this.ViewProductSheet);

            base.OnResume();
            // Subscribed here and removed in OnPause, so the back handler is attached only while
            // the fragment is resumed and is never added twice across a pause and resume.
            this.mToolbar.NavigationClick += this.ToolbarOnNavigationClick;
            this.ViewModel.LogView();
        }

        /// <summary>
        /// Must stay paired with the subscription in OnResume.
        /// </summary>
        public override void OnPause()
        {
            this.mToolbar.NavigationClick -= this.ToolbarOnNavigationClick;
            base.OnPause();
        }

        /// <summary>
        /// Disposes each cached managed view wrapper and nulls the field, so the fragment keeps no
        /// view after release; each disposal is null-guarded, so running this on partly filled
        /// fields is allowed.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (this.mAppBarLayout != null)
            {
                this.mAppBarLayout.Dispose();
            }

            this.mAppBarLayout = null;

            if (this.mToolbar != null)
            {
                this.mToolbar.Dispose();
            }

            this.mToolbar = null;

            if (this.mLimitProgressView != null)
            {
                this.mLimitProgressView.Dispose();
            }

            this.mLimitProgressView = null;

            if (this.mTextClaimsPaid != null)
            {
                this.mTextClaimsPaid.Dispose();
            }

            this.mTextClaimsPaid = null;

            if (this.mLimitsTotal != null)
            {
                this.mLimitsTotal.Dispose();
            }

            this.mLimitsTotal = null;

            if (this.mLimitsAvailable != null)
            {
                this.mLimitsAvailable.Dispose();
            }

            this.mLimitsAvailable = null;

            if (this.mServiceNameText != null)
            {
                this.mServiceNameText.Dispose();
            }

            this.mServiceNameText = null;

            if (this.mServiceDescriptionText != null)
            {
                this.mServiceDescriptionText.Dispose();
            }

            this.mServiceDescriptionText = null;

            if (this.mTextLimitedMessage != null)
            {
                this.mTextLimitedMessage.Dispose();
            }

            this.mTextLimitedMessage = null;

            if (this.mBenefitNoteText != null)
            {
                this.mBenefitNoteText.Dispose();
            }

            this.mBenefitNoteText = null;

            if (this.mTextMessage != null)
            {
                // Removes the clickable spans from the banner before disposal; those spans were
                // attached by ConfigureLinkText with a callback into this fragment.
                SpannableTextExtensions.RemoveClickableSpans(this.mTextMessage);
            }

            if (this.mTextMessage != null)
            {
                this.mTextMessage.Dispose();
            }

            this.mTextMessage = null;

            if (this.mUnlimitedMessage != null)
            {
                this.mUnlimitedMessage.Dispose();
            }

            this.mUnlimitedMessage = null;

            if (this.mTextUnlimitedMessage != null)
            {
                this.mTextUnlimitedMessage.Dispose();
            }

            this.mTextUnlimitedMessage = null;

            if (this.mUnlimitedView != null)
            {
                this.mUnlimitedView.Dispose();
            }

            this.mUnlimitedView = null;

            if (this.mLimitsTotalLabel != null)
            {
                this.mLimitsTotalLabel.Dispose();
            }

            this.mLimitsTotalLabel = null;

            if (this.mSuppressedTitleText != null)
            {
                this.mSuppressedTitleText.Dispose();
            }

            this.mSuppressedTitleText = null;

            if (this.mSuppressedMessageText != null)
            {
                this.mSuppressedMessageText.Dispose();
            }

            this.mSuppressedMessageText = null;

            if (this.mHeaderLimitsText != null)
            {
                // Same span removal for the header link set in OnActivityCreated and OnResume.
                SpannableTextExtensions.RemoveClickableSpans(this.mHeaderLimitsText);
            }

            if (this.mHeaderLimitsText != null)
            {
                this.mHeaderLimitsText.Dispose();
            }

            this.mHeaderLimitsText = null;

            if (this.mDividerWithSpacesBottom != null)
            {
                this.mDividerWithSpacesBottom.Dispose();
            }

            this.mDividerWithSpacesBottom = null;

            if (this.mDivider != null)
            {
                this.mDivider.Dispose();
            }

            this.mDivider = null;

            if (this.mSecondaryLimitedMessage != null)
            {
                this.mSecondaryLimitedMessage.Dispose();
            }

            this.mSecondaryLimitedMessage = null;

            if (this.mLimitMessageView != null)
            {
                this.mLimitMessageView.Dispose();
            }

            this.mLimitMessageView = null;

            if (this.Activity is AppCompatActivity activity)
            {
                // Undoes the SetSupportActionBar call made in InitParameter, so the activity no
                // longer holds this fragment's toolbar.
                activity.SetSupportActionBar(null);
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// The toolbar's back arrow behaves like the system back button.
        /// </summary>
        private void ToolbarOnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            Activity.OnBackPressed();
        }

        /// <summary>
        /// Link target for the keyword inside the limit message banner; it runs the view model's
        /// product-sheet command with no parameter.
        /// </summary>
        private void ViewLimitInformation()
        {
            this.ViewModel.ViewProductSheetCommand.Execute(null);
        }

        /// <summary>
        /// Returns an empty string for null or empty input; otherwise Pascal-cases the whole name,
        /// then re-cases each segment that a '/' or '&amp;' separates.
        /// </summary>
        private string GetFormattedServiceName(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                return string.Empty;
            }

            string formattedServiceName = StringExtensions.ToPascalCase(serviceName, true);
            string[] serviceNameArray = default;
            string unformattedServiceName = default;

            int i = 0;
            // Reads the view model's ServiceName rather than the argument; because the test is
            // greater than 0, a separator found only at index 0 skips the segment pass.
            if (this.ViewModel.ServiceName.IndexOfAny(new char[] { '/', '&' }) > 0)
            {
                // Segments keep their surrounding spaces: "Physio & Chiro" splits into "Physio "
                // and " Chiro", and each is found case-insensitively in the already formatted
                // string and replaced by its own ToPascalCase(…, false) form.
                serviceNameArray = this.ViewModel.ServiceName.Split(new char[] { '/', '&' });

                while (i < serviceNameArray.Length)
                {
                    unformattedServiceName = serviceNameArray[i];
                    formattedServiceName = formattedServiceName.Replace(unformattedServiceName, StringExtensions.ToPascalCase(unformattedServiceName, false), StringComparison.OrdinalIgnoreCase);
                    i++;
                }
            }

            return formattedServiceName;
        }

        private void UpdateLimitsBenefitsProgress(decimal benefitsTotal, decimal benefitsRemaining, bool isUnlimited)
        {
            // An unlimited benefit fills the bar completely with 1.0. Otherwise the bar starts
            // full at 1.0, which stands for the whole total.
            this.mLimitProgressView.AdditionalClaimsPercentage = 1.0f;
            this.mLimitProgressView.SetPercentageViewed(this.mLimitProgressView.AdditionalClaimsPercentage);

            // Share of the limit still left. Example: total 500 and remaining 125 give 125 / 500 =
            // 0.25. A zero total yields 0 instead of dividing, which would throw for decimals.
            float percentage = isUnlimited ? 1.0f : (benefitsTotal == decimal.Zero ? 0f : (float)(benefitsRemaining / benefitsTotal));
            if (this.shouldAnimateProgress)
            {
                // Animates from the full value set above down to the computed share, with 1500 as
                // the duration argument.
                this.mLimitProgressView.SetViewPercentage(this.mLimitProgressView.AdditionalClaimsPercentage, percentage, 1500L);
            }
            else
            {
                this.mLimitProgressView.SetPercentageViewed(percentage);
            }

            // In a waiting period, an unlimited benefit shows the waiting-period text in the
            // unlimited message, made visible here, and returns early.
            if (this.ViewModel.IsInWaitingPeriod && this.ViewModel.IsUnlimited)
            {
                this.mTextUnlimitedMessage.Text = this.GetString(Resource.String.my_policy_limits_and_benefits_details_used_in_waiting_period_value);
                this.mTextUnlimitedMessage.SetTextColor(this.GetBravavelColour(Resource.Color.bravavelCharcoal100));
                this.mTextUnlimitedMessage.Visibility = ViewStates.Visible;
                return;
            }

            // A limited benefit in a waiting period gets the same text in the limited message, and
            // the available amount is tinted charcoal instead.
            if (this.ViewModel.IsInWaitingPeriod && !this.ViewModel.IsUnlimited)
            {
                this.mTextLimitedMessage.Text = this.GetString(Resource.String.my_policy_limits_and_benefits_details_used_in_waiting_period_value);
                this.mLimitsAvailable.SetTextColor(this.GetBravavelColour(Resource.Color.bravavelCharcoal100));
            }
        }

        /// <summary>
        /// Highlights the entitlement date inside the given text view's message.
        /// UpdateBenefitMessageBanner calls it after setting the banner text, so the formatted date
        /// can appear in that text.
        /// </summary>
        private void UpdatePreventiveServiceLimitsMessage(ExtrasLeafViewModel benefitsViewModel, TextView textView)
        {
            // Parallel lists: the colour at each index belongs to the text at that index.
            List<string> visitDate = new List<string>();
            List<Android.Graphics.Color> colours = new List<Android.Graphics.Color>();

            if (benefitsViewModel.EntitlementMessageDate != null)
            {
                string date;
                // Formats the date in the short format so it can match the date as written in the
                // message.
                date = this.mDateFormatter.Value.FormatDate(benefitsViewModel.EntitlementMessageDate.Value, DateFormat2.Short);
                visitDate.Add(date);
                colours.Add(this.GetBravavelColour(Resource.Color.bravavelCharcoal100));
            }

            // With no entitlement date both lists stay empty and no highlighting is applied.
            if (visitDate.Any() && colours.Any())
            {
                SpannableTextExtensions.HighlightText(textView, visitDate, colours);
            }
        }

        /// <summary>
        /// Loads the navigation parameter and configures the layout and toolbar from it; it returns
        /// before any of that if no parameter has ever been stored.
        /// </summary>
        private void InitParameter()
        {
            // Checked before the new parameter is read: animation runs only when no parameter was
            // stored earlier, so later instances set the bar without animating.
            this.shouldAnimateProgress = BenefitsFragment.mNavigationParameter is null;
            if (this.Activity.Intent != null)
            {
                // Reads the BookingRequest tied to this activity's intent; any other type becomes
                // null through the as cast and leaves the stored value unchanged.
                var navigationParameter = this.mParameterStore.Value.GetAndRemoveParameter(this.Activity.Intent) as BookingRequest;
                if (!(navigationParameter is null))
                {
                    BenefitsFragment.mNavigationParameter = navigationParameter;
                }
            }

            if (BenefitsFragment.mNavigationParameter is null)
            {
                return;
            }

            this.ViewModel.ApplyNavigationParameter(BenefitsFragment.mNavigationParameter);
            // Limits are shown unless the service asks for them to be suppressed; a missing
            // service counts as not suppressed.
            this.shouldShowLimits = !(BenefitsFragment.mNavigationParameter?.Service?.ShouldSuppressLimit ?? false);

            this.mHeaderLimitsText.Text = this.GetString(Resource.String.my_policy_limits_and_benefits_details_header_limits_label);
            // Picks the limits or suppressed layout before any binding has filled the views.
            this.ConfigureLayoutForDataLoaded(this.shouldShowLimits);

            if (this.Activity is AppCompatActivity activity)
            {
                // Makes the cached toolbar the activity's action bar, with a back icon, its
                // accessibility description, and the title enabled.
                activity.SetSupportActionBar(this.mToolbar);
                this.mToolbar.SetNavigationIcon(Resource.Drawable.navigation_back);
                this.mToolbar.SetNavigationContentDescription(Resource.String.content_description_navigation_back_button);
                this.mToolbar.SetCollapsible(false);
                activity.SupportActionBar.SetDisplayShowTitleEnabled(true);
            }
        }

        /// <summary>
        /// Switches between the limits layout and the suppressed layout, and moves the divider
        /// below whichever section is shown.
        /// </summary>
        private void ConfigureLayoutForDataLoaded(bool showLimits)
        {
            RelativeLayout.LayoutParams layoutParams = null;

            if (showLimits)
            {
                Android.Graphics.Color limitColor = this.GetBravavelColour(Resource.Color.bravavelAccent);
                Android.Graphics.Color progressColor = this.GetBravavelColour(Resource.Color.bravavelCharcoal100);

                // The bar uses one colour: charcoal during a waiting period, the accent colour
                // otherwise.
                this.mLimitProgressView.SetProgressColors(new Android.Graphics.Color[] { this.ViewModel.IsInWaitingPeriod ? progressColor : limitColor });

                this.mSuppressedTitleText.Visibility = ViewStates.Gone;
                this.mSuppressedMessageText.Visibility = ViewStates.Gone;
                this.mHeaderLimitsText.Visibility = ViewStates.Gone;
                this.mDividerWithSpacesBottom.Visibility = ViewStates.Gone;
                this.mLimitMessageView.Visibility = ViewStates.Visible;

                layoutParams = this.mDivider.LayoutParameters as RelativeLayout.LayoutParams;

                // If the divider is not inside a RelativeLayout, only the re-anchoring is skipped,
                // because it is the last step of this branch.
                if (layoutParams is null)
                {
                    return;
                }

                layoutParams.RemoveRule(LayoutRules.Below);
                // Drops the old Below rule before adding the new one, so the divider is anchored
                // only to the limit message view.
                layoutParams.AddRule(LayoutRules.Below, this.mLimitMessageView.Id);
            }
            else
            {
                // The suppressed layout never animates, and the bar is reset to empty.
                this.shouldAnimateProgress = false;

                this.mLimitProgressView.SetPercentageViewed(0f);
                this.mSuppressedTitleText.Visibility = ViewStates.Visible;
                this.mSuppressedMessageText.Visibility = ViewStates.Visible;
                this.mHeaderLimitsText.Visibility = ViewStates.Visible;
                this.mDividerWithSpacesBottom.Visibility = ViewStates.Visible;
                // Hides every limit-related view, including those the IsUnlimited bindings would
                // otherwise toggle; those bindings are only registered when limits are shown.
                this.mSecondaryLimitedMessage.Visibility = ViewStates.Gone;
                this.mLimitMessageView.Visibility = ViewStates.Gone;
                this.mLimitsAvailable.Visibility = ViewStates.Gone;
                this.mTextUnlimitedMessage.Visibility = ViewStates.Gone;
                this.mUnlimitedMessage.Visibility = ViewStates.Gone;
                this.mLimitsTotal.Visibility = ViewStates.Gone;
                this.mUnlimitedView.Visibility = ViewStates.Gone;

                layoutParams = this.mDivider.LayoutParameters as RelativeLayout.LayoutParams;

                if (layoutParams != null)
                {
                    layoutParams.RemoveRule(LayoutRules.Below);
                    // Anchors the divider below the spaced divider that this branch makes visible.
                    layoutParams.AddRule(LayoutRules.Below, this.mDividerWithSpacesBottom.Id);
                }
            }
        }

        /// <summary>
        /// Binds description, formatted name and amount used to their text views; decimal.Zero is
        /// passed as both fallback values of the amount binding.
        /// </summary>
        private void UpdateServiceDetailsData()
        {
            this.RegisterBinding<string, string>(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => this.ViewModel.ServiceDescription,
                    () => this.mServiceDescriptionText.Text,
                    ListStyle.First,
                    null,
                    null));

            this.RegisterBinding<string, string>(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => this.ViewModel.ServiceName,
                    () => this.mServiceNameText.Text,
                    ListStyle.First,
                    null,
                    null)
                .ConvertSourceToTarget(this.FormatServiceNameTitle));

            // The used amount is turned into formatted text through
            // DensityExtensions.ToCharSequence, the same converter used for the remaining and
            // total amounts.
            this.RegisterBinding<decimal, Java.Lang.ICharSequence>(
                BindingFactory.SetBinding<decimal, Java.Lang.ICharSequence>(
                    this,
                    () => this.ViewModel.BenefitsUsed,
                    () => this.mTextClaimsPaid.TextFormatted,
                    ListStyle.First,
                    decimal.Zero,
                    decimal.Zero)
                .ConvertSourceToTarget(value => DensityExtensions.ToCharSequence(value)));
        }

        /// <summary>
        /// Binds the limit section to the view model. IsUnlimited shows either the limited views
        /// (total, total label, available amount, limited message) or the unlimited ones.
        /// LimitMessage picks between the message view and the unlimited view, and the two amounts
        /// drive the bar.
        /// </summary>
        private void UpdateLimitBenefitData()
        {
            this.RegisterBinding<bool, ViewStates>(
                BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.IsUnlimited, () => this.mLimitsTotal.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(isUnlimited => isUnlimited ? ViewStates.Gone : ViewStates.Visible));
            this.RegisterBinding<bool, ViewStates>(
                BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.IsUnlimited, () => this.mUnlimitedMessage.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(isUnlimited => isUnlimited ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding<bool, ViewStates>(
                BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.IsUnlimited, () => this.mLimitsTotalLabel.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(isUnlimited => isUnlimited ? ViewStates.Gone : ViewStates.Visible));
            this.RegisterBinding<bool, ViewStates>(
                BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.IsUnlimited, () => this.mLimitsAvailable.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(isUnlimited => isUnlimited ? ViewStates.Gone : ViewStates.Visible));
            this.RegisterBinding<bool, ViewStates>(
                BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.IsUnlimited, () => this.mTextLimitedMessage.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(isUnlimited => isUnlimited ? ViewStates.Gone : ViewStates.Visible));
            this.RegisterBinding<bool, ViewStates>(
                BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.IsUnlimited, () => this.mTextUnlimitedMessage.Visibility, ListStyle.First, false, false)
                .ConvertSourceToTarget(isUnlimited => isUnlimited ? ViewStates.Visible : ViewStates.Gone));
            // A null, empty or whitespace-only message hides the message view and shows the
            // unlimited view; any other message does the reverse.
            this.RegisterBinding<string, ViewStates>(
                BindingFactory.SetBinding<string, ViewStates>(this, () => this.ViewModel.LimitMessage, () => this.mLimitMessageView.Visibility, ListStyle.First, null, null)
                .ConvertSourceToTarget(message => string.IsNullOrWhiteSpace(message) ? ViewStates.Gone : ViewStates.Visible));
            this.RegisterBinding<string, ViewStates>(
                BindingFactory.SetBinding<string, ViewStates>(this, () => this.ViewModel.LimitMessage, () => this.mUnlimitedView.Visibility, ListStyle.First, null, null)
                .ConvertSourceToTarget(message => string.IsNullOrWhiteSpace(message) ? ViewStates.Visible : ViewStates.Gone));
            // Target-less binding: each change of LimitMessage only triggers
            // UpdateBenefitMessageBanner.
            this.RegisterBinding<string, string>(
                BindingFactory.SetBinding<string>(this, () => this.ViewModel.LimitMessage, ListStyle.First, null, null)
                .WhenSourceChanges(this.UpdateBenefitMessageBanner));
            this.RegisterBinding<decimal, Java.Lang.ICharSequence>(
                BindingFactory.SetBinding<decimal, Java.Lang.ICharSequence>(this, () => this.ViewModel.BenefitsRemaining, () => this.mLimitsAvailable.TextFormatted, ListStyle.First, decimal.Zero, decimal.Zero)
                .ConvertSourceToTarget(value => DensityExtensions.ToCharSequence(value)));
            this.RegisterBinding<decimal, Java.Lang.ICharSequence>(
                BindingFactory.SetBinding<decimal, Java.Lang.ICharSequence>(this, () => this.ViewModel.BenefitsTotal, () => this.mLimitsTotal.TextFormatted, ListStyle.First, decimal.Zero, decimal.Zero)
                .ConvertSourceToTarget(value => DensityExtensions.ToCharSequence(value)));

            // These two bindings have no target and exist only to redraw the progress bar when
            // either amount changes.
            this.RegisterBinding<decimal, decimal>(
                BindingFactory.SetBinding<decimal>(this, () => this.ViewModel.BenefitsRemaining, ListStyle.First, decimal.Zero, decimal.Zero)
                .WhenSourceChanges(this.OnBenefitsRemainingChanged));

            this.RegisterBinding<decimal, decimal>(
                BindingFactory.SetBinding<decimal>(this, () => this.ViewModel.BenefitsTotal, ListStyle.First, decimal.Zero, decimal.Zero)
                .WhenSourceChanges(this.OnBenefitsTotalChanged));
        }

        private void ViewProductSheet()
        {
            this.ViewModel.ViewProductSheetCommand.Execute(null);
        }

        /// <summary>
        /// Resolves a colour resource into an Android colour, using the host activity as the
        /// context.
        /// </summary>
        private Android.Graphics.Color GetBravavelColour(int resource) => new Android.Graphics.Color(ContextCompat.GetColor(this.Activity as AppCompatActivity, resource));

        private string FormatServiceNameTitle(string serviceName)
        {
            // Builds the title as the message prefix string, a space, and the formatted name; an
            // empty name leaves the prefix and a trailing space.
            return this.GetString(Resource.String.my_policy_limits_and_benefits_additional_claims_message_part_1) + Constants.Space + this.GetFormattedServiceName(serviceName);
        }

        /// <summary>
        /// Fills the banner from LimitMessage; a null or empty message returns early and leaves the
        /// previous text in place.
        /// </summary>
        private void UpdateBenefitMessageBanner()
        {
            if (string.IsNullOrEmpty(this.ViewModel.LimitMessage))
            {
                return;
            }

            // Replaces the NonBreakingSpace constant with a plain space before display.
            this.mTextMessage.Text = this.ViewModel.LimitMessage.Replace(Constants.NonBreakingSpace, Constants.Space);
            this.UpdatePreventiveServiceLimitsMessage(this.ViewModel, this.mTextMessage);
            // Makes the keyword a link only when the message contains it; the link runs
            // ViewLimitInformation.
            if (this.ViewModel.LimitMessage.Contains(this.GetString(Resource.String.my_policy_limits_and_benefits_additional_claims_message_keyword)))
            {
                SpannableTextExtensions.ConfigureLinkText(
                    this.mTextMessage,
                    Resource.String.my_policy_limits_and_benefits_additional_claims_message_keyword,
                    Resource.Color.bravavelAccent,
                    this.ViewLimitInformation);
            }
        }

        /// <summary>
        /// A zero remaining amount skips the redraw here. If the total is non-zero,
        /// OnBenefitsTotalChanged can still draw it: zero remaining over total 500 gives a share of
        /// 0.
        /// </summary>
        private void OnBenefitsRemainingChanged()
        {
            if (this.ViewModel.BenefitsRemaining == decimal.Zero)
            {
                return;
            }

            // Each redraw restarts the bar from full, so when both amounts change, the later call
            // sets the final state.
            this.UpdateLimitsBenefitsProgress(this.ViewModel.BenefitsTotal, this.ViewModel.BenefitsRemaining, this.ViewModel.IsUnlimited);
        }

        /// <summary>
        /// A zero total is skipped; otherwise the bar is redrawn with the current remaining amount
        /// and unlimited flag.
        /// </summary>
        private void OnBenefitsTotalChanged()
        {
            if (this.ViewModel.BenefitsTotal == decimal.Zero)
            {
                return;
            }

            this.UpdateLimitsBenefitsProgress(this.ViewModel.BenefitsTotal, this.ViewModel.BenefitsRemaining, this.ViewModel.IsUnlimited);
        }
    }
}
