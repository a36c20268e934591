/*
 * Shows a service's benefit usage on Android. The fragment inflates a layout, caches its views and
 * binds them one-way to a ServiceDetailViewModel's amounts, limit message and waiting-period
 * state. On activity creation it takes navigation arguments from the activity intent and keeps
 * them in a static field. It applies them to the view model and then shows either the limit
 * section or the product-sheet section. On resume it installs bindings, sets the title and link
 * text, and subscribes the toolbar back handler, which pause removes. Release disposes the cached
 * views and detaches the support action bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.Views;
using Android.Widget;

using Google.Android.Material.AppBar;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;

using Autofac;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// The ViewModel property and the Bind method used throughout come from the generic base class.
    /// Binding setup runs on every resume rather than once at view creation.
    /// </summary>
    public class BenefitsFragment : ViewModelFragment2<ServiceDetailViewModel>
    {
        /// <summary>
        /// Static, so it is shared by every instance and outlives a recreated fragment. A later
        /// fragment whose intent carries no arguments reuses the last stored ones. Whether it is
        /// still null when SetParameters starts decides if the ring animates.
        /// </summary>
        private static NavigationArguments2 receivedParameters;

        /// <summary>
        /// Resolved from the container only on first Value access, so the container must be ready
        /// by the first date formatting, not at construction.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter = new Lazy<IDateFormatter>(() => ContainerSetup.Container.Resolve<IDateFormatter>());
        /// <summary>
        /// Used only to pull the navigation argument object out of the activity intent in
        /// SetParameters.
        /// </summary>
        private readonly Lazy<IParameterExtractor> navigator = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());

        private AppBarLayout appBarLayout;
        private Toolbar toolBar;
        private TextView benefitsUsedValueTextView;
        private TextView benefitsTotalValueTextView;
        private TextView benefitsRemainingValueTextView;
        private TextView serviceNameTextView;
        private TextView memberServiceDescriptionMessage;
        private TextView warningUnlimitedValueTextView;
        private TextView warningMessageTextView;
        private TextView serviceLevelTextView;
        private TextView limitMessageAmountValueTextView;
        private TextView aggregatedLimitMessageTextView;
        private TextView errorUnlimitedValueTextView;
        private ProgressRing progressRing;
        private View limitCardView;
        private View noLimitCardView;
        private TextView unlimitedMessageTextView;
        private TextView memberServiceDescriptionExpandMessage;
        private TextView productSheetMessageTextView;
        private TextView memberServiceDescriptionLinkText;
        private View viewProductSheetCardView;
        private View benefitDetailsView;
        /// <summary>
        /// Set by SetParameters from ShouldSuppressLimit and read in OnResume. It stays false when
        /// no arguments were ever received, so the limit bindings are then never installed.
        /// </summary>
        private bool isLimitVisible;
        /// <summary>
        /// Starts true. SetParameters clears it when arguments were already stored, and
        /// UpdateLimitVisibility clears it when the limit is hidden. SetProgressIndicatorActivity
        /// then jumps instead of animating.
        /// </summary>
        private bool animateIndicator = true;
        private string timingData;

        /// <summary>
        /// Android needs a public parameterless constructor to recreate the fragment after process
        /// or configuration changes.
        /// </summary>
        public BenefitsFragment()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime to wrap an existing Java-side instance from its JNI handle.
        /// </summary>
        public BenefitsFragment(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // -1 is Android's MATCH_PARENT, so the window fills the screen in both directions. The
            // null-conditional skips this when the activity has no window.
            this.Activity.Window?.SetLayout(-1, -1);
            base.OnActivityCreated(savedInstanceState);
            // Runs after OnCreateView has filled the view fields, since SetParameters touches the
            // toolbar, progress ring and layout views.
            this.SetParameters();

            if (this.memberServiceDescriptionLinkText != null)
            {
                this.memberServiceDescriptionLinkText.Text = this.GetString(2131952298);
                // Turns part of the link text into a clickable span coloured with the given colour
                // resource; a tap runs OnProductSheetLinkClicked. OnResume repeats this step, so
                // the link is rebuilt each time the fragment returns.
                TextSpanExtensions.SetClickableResourceText(this.memberServiceDescriptionLinkText, 2131952299, 2131099733, this.OnProductSheetLinkClicked);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(2131558556, container, false);
            this.toolBar = view.FindViewById<Toolbar>(2131362017);
            this.progressRing = view.FindViewById<ProgressRing>(2131362216);
            this.benefitsUsedValueTextView = view.FindViewById<TextView>(2131362225);
            this.benefitsTotalValueTextView = view.FindViewById<TextView>(2131362218);
            this.benefitsRemainingValueTextView = view.FindViewById<TextView>(2131362222);
            this.serviceNameTextView = view.FindViewById<TextView>(2131361828);
            this.memberServiceDescriptionMessage = view.FindViewById<TextView>(2131361827);
            this.warningUnlimitedValueTextView = view.FindViewById<TextView>(2131362223);
            this.serviceLevelTextView = view.FindViewById<TextView>(2131362226);
            this.limitMessageAmountValueTextView = view.FindViewById<TextView>(2131362219);
            this.aggregatedLimitMessageTextView = view.FindViewById<TextView>(2131362224);
            this.warningMessageTextView = view.FindViewById<TextView>(2131362823);
            this.errorUnlimitedValueTextView = view.FindViewById<TextView>(2131362221);
            this.limitCardView = view.FindViewById<View>(2131362769);
            this.noLimitCardView = view.FindViewById<View>(2131363926);
            this.memberServiceDescriptionExpandMessage = view.FindViewById<TextView>(2131362217);
            this.productSheetMessageTextView = view.FindViewById<TextView>(2131362220);
            this.memberServiceDescriptionLinkText = view.FindViewById<TextView>(2131362005);
            this.viewProductSheetCardView = view.FindViewById<View>(2131362768);
            this.benefitDetailsView = view.FindViewById<View>(2131363710);
            // Looked up with the same id as warningUnlimitedValueTextView, so both fields reach
            // the same view. Visibility set through either one affects it.
            this.unlimitedMessageTextView = view.FindViewById<TextView>(2131362223);

            return view;
        }

        public override void OnResume()
        {
            // Skipped when the limit is suppressed. The IsUnlimited visibility bindings would
            // otherwise overwrite the Gone states UpdateLimitVisibility set.
            if (this.isLimitVisible)
            {
                this.SetLimitBindings();
            }

            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.Title = this.ViewModel.ServiceName;
            }

            this.SetMyBravavelAccountBindings();

            // Unlike OnActivityCreated this has no null guard, so OnCreateView must have found the
            // link view.
            this.memberServiceDescriptionLinkText.Text = this.GetString(2131952298);
            TextSpanExtensions.SetClickableResourceText(this.memberServiceDescriptionLinkText, 2131952299, 2131099733, this.OnProductSheetLinkClicked);

            base.OnResume();
            // Subscribed after base.OnResume and removed in OnPause. The handler is therefore
            // attached once per resumed period rather than stacking up.
            this.toolBar.NavigationClick += this.OnToolbarBackPressed;
            // Called on every resume, including returns from other screens, not just the first
            // display.
            this.ViewModel.TrackLeafView();
        }

        public override void OnPause()
        {
            this.toolBar.NavigationClick -= this.OnToolbarBackPressed;
            base.OnPause();
        }

        /// <summary>
        /// Each cached view's managed peer is disposed and its field set to null. A repeated
        /// release or a stale access then finds null instead of a disposed object. Base release
        /// runs last, after the fragment's own references are gone.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (this.appBarLayout != null)
            {
                this.appBarLayout.Dispose();
            }

            this.appBarLayout = null;

            if (this.toolBar != null)
            {
                this.toolBar.Dispose();
            }

            this.toolBar = null;

            if (this.progressRing != null)
            {
                this.progressRing.Dispose();
            }

            this.progressRing = null;

            if (this.benefitsUsedValueTextView != null)
            {
                this.benefitsUsedValueTextView.Dispose();
            }

            this.benefitsUsedValueTextView = null;

            if (this.benefitsTotalValueTextView != null)
            {
                this.benefitsTotalValueTextView.Dispose();
            }

            this.benefitsTotalValueTextView = null;

            if (this.benefitsRemainingValueTextView != null)
            {
                this.benefitsRemainingValueTextView.Dispose();
            }

            this.benefitsRemainingValueTextView = null;

            if (this.serviceNameTextView != null)
            {
                this.serviceNameTextView.Dispose();
            }

            this.serviceNameTextView = null;

            if (this.memberServiceDescriptionMessage != null)
            {
                this.memberServiceDescriptionMessage.Dispose();
            }

            this.memberServiceDescriptionMessage = null;

            if (this.warningUnlimitedValueTextView != null)
            {
                this.warningUnlimitedValueTextView.Dispose();
            }

            this.warningUnlimitedValueTextView = null;

            if (this.serviceLevelTextView != null)
            {
                this.serviceLevelTextView.Dispose();
            }

            this.serviceLevelTextView = null;

            // The warning text can carry a clickable span added in SetLimitMessageValues, so spans
            // are cleared before the view is disposed.
            if (this.warningMessageTextView != null)
            {
                TextSpanExtensions.ClearClickableSpans(this.warningMessageTextView);
            }

            if (this.warningMessageTextView != null)
            {
                this.warningMessageTextView.Dispose();
            }

            this.warningMessageTextView = null;

            if (this.aggregatedLimitMessageTextView != null)
            {
                this.aggregatedLimitMessageTextView.Dispose();
            }

            this.aggregatedLimitMessageTextView = null;

            if (this.errorUnlimitedValueTextView != null)
            {
                this.errorUnlimitedValueTextView.Dispose();
            }

            this.errorUnlimitedValueTextView = null;

            if (this.noLimitCardView != null)
            {
                this.noLimitCardView.Dispose();
            }

            this.noLimitCardView = null;

            if (this.limitMessageAmountValueTextView != null)
            {
                this.limitMessageAmountValueTextView.Dispose();
            }

            this.limitMessageAmountValueTextView = null;

            if (this.memberServiceDescriptionExpandMessage != null)
            {
                this.memberServiceDescriptionExpandMessage.Dispose();
            }

            this.memberServiceDescriptionExpandMessage = null;

            if (this.productSheetMessageTextView != null)
            {
                this.productSheetMessageTextView.Dispose();
            }

            this.productSheetMessageTextView = null;

            // This link view received a clickable span in OnActivityCreated and OnResume, so it is
            // cleared the same way before disposal.
            if (this.memberServiceDescriptionLinkText != null)
            {
                TextSpanExtensions.ClearClickableSpans(this.memberServiceDescriptionLinkText);
            }

            if (this.memberServiceDescriptionLinkText != null)
            {
                this.memberServiceDescriptionLinkText.Dispose();
            }

            this.memberServiceDescriptionLinkText = null;

            if (this.viewProductSheetCardView != null)
            {
                this.viewProductSheetCardView.Dispose();
            }

            this.viewProductSheetCardView = null;

            if (this.benefitDetailsView != null)
            {
                this.benefitDetailsView.Dispose();
            }

            this.benefitDetailsView = null;

            if (this.unlimitedMessageTextView != null)
            {
                this.unlimitedMessageTextView.Dispose();
            }

            this.unlimitedMessageTextView = null;

            if (this.limitCardView != null)
            {
                this.limitCardView.Dispose();
            }

            this.limitCardView = null;

            // Drops the support action bar that SetParameters pointed at this fragment's toolbar,
            // so the activity stops referring to it.
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.SetSupportActionBar(null);
            }

            base.ReleaseAndroidReferences();
        }

        private void OnToolbarBackPressed(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // The toolbar's navigation icon behaves like the system back button.
            this.Activity.OnBackPressed();
        }

        private void OnViewProductSheetClicked()
        {
            // Reached from the clickable span that SetLimitMessageValues puts in the warning
            // message.
            this.ViewModel.ViewProductSheetCommand.Execute(null);
        }

        private string FormatServiceTitle(string value)
        {
            // Null or empty input yields an empty title rather than throwing in the casing helper.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // The whole value is cased first with the flag true. Segments are then re-cased below
            // with the flag false.
            var formattedName = StringExtensions2.ToPascalCase(value, true);

            // The check uses > 0 rather than >= 0, so a separator at the very first character
            // skips segment re-casing. The split uses ServiceName, which the binding also passes
            // in as value. For "a/b" each of "a" and "b" is found case-insensitively in the cased
            // title and replaced by its own flag-false casing.
            if (this.ViewModel.ServiceName.IndexOfAny(new char[] { '/', '&' }) > 0)
            {
                var splitName = this.ViewModel.ServiceName.Split('/', '&');

                for (var i = 0; i < splitName.Length; i++)
                {
                    var name = splitName[i];
                    formattedName = formattedName.Replace(name, StringExtensions2.ToPascalCase(name, false), StringComparison.OrdinalIgnoreCase);
                }
            }

            return formattedName;
        }

        private void SetProgressIndicatorActivity(decimal total, decimal remaining, bool isUnlimited)
        {
            // The start position is the total, or 1 when unlimited. The first call places the ring
            // there before any animation.
            this.progressRing.MoveIndicatorPosition = isUnlimited ? 1 : (float)total;
            this.progressRing.AnimateValueOfIndicator(this.progressRing.MoveIndicatorPosition);

            // For total 500 and remaining 200, the ring starts at 500 and moves to 200 over 1500.
            // When unlimited, start and target are both 1, so the ring does not move.
            var targetedIndicatorPosition = isUnlimited ? 1 : (float)remaining;
            if (this.animateIndicator)
            {
                this.progressRing.AnimateValueOfIndicator(this.progressRing.MoveIndicatorPosition, targetedIndicatorPosition, 1500);
            }
            else
            {
                this.progressRing.AnimateValueOfIndicator(targetedIndicatorPosition);
            }

            // Outside a waiting period neither branch runs, and the text and colours keep what the
            // bindings set. Unlimited services show the waiting text in the error view. Limited
            // ones put it in the warning view and recolour the remaining amount.
            if (this.ViewModel.IsInWaitingPeriod && this.ViewModel.IsUnlimited)
            {
                this.errorUnlimitedValueTextView.Text = this.GetString(2131952374);
                this.errorUnlimitedValueTextView.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this.Activity as AppCompatActivity, 2131100740)));
                this.errorUnlimitedValueTextView.Visibility = ViewStates.Visible;
            }
            else if (this.ViewModel.IsInWaitingPeriod && !this.ViewModel.IsUnlimited)
            {
                this.warningUnlimitedValueTextView.Text = this.GetString(2131952374);
                this.benefitsRemainingValueTextView.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this.Activity as AppCompatActivity, 2131100740)));
            }
        }

        /// <summary>
        /// Builds a word list and a colour list in step, one colour per word, for ColorizeWords.
        /// Only the entitlement date, formatted in the default date format, is added. When that
        /// date is null both lists stay empty and the text is left uncoloured.
        /// </summary>
        private void SetIndicators(ServiceDetailViewModel viewModel, TextView indicatorTextView)
        {
            var bindingWords = new List<string>();
            var bindingList = new List<global::Android.Graphics.Color>();

            if (viewModel.EntitlementMessageDate != null)
            {
                var bodyMessage = this.dateFormatter.Value.FormatDate(viewModel.EntitlementMessageDate.Value, DateFormat2.Default);
                bindingWords.Add(bodyMessage);
                bindingList.Add(this.ToColor(2131100740));
            }

            if (bindingWords.Any() && bindingList.Any())
            {
                TextSpanExtensions.ColorizeWords(indicatorTextView, bindingWords, bindingList);
            }
        }

        private void SetMyBravavelAccountBindings()
        {
            // Title, description and used amount are bound whether or not the limit is shown.
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.ServiceDescription, () => this.memberServiceDescriptionMessage.Text, BindingMode.OneWay, null, null));

            // The title joins a resource string, a separator from ResourceStrings and the
            // formatted service name.
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.ServiceName, () => this.serviceNameTextView.Text, BindingMode.OneWay, null, null)
                .WithConversion(value => this.GetString(2131952297) + ResourceStrings.GetString(24154) + this.FormatServiceTitle(value)));

            // decimal.Zero is passed as both fallback values, so a missing amount displays as
            // zero.
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.BenefitsUsed, () => this.benefitsUsedValueTextView.TextFormatted, BindingMode.OneWay, decimal.Zero, decimal.Zero)
                .WithConversion(value => DisplayExtensions.FormatDecimalSpanned(value)));
        }

        /// <summary>
        /// IsUnlimited splits the views into two groups. False shows the total, limit amount,
        /// remaining and warning views. True shows the aggregated message and error views.
        /// LimitMessage decides between the limit card and the no-limit card, so exactly one of
        /// them is visible.
        /// </summary>
        private void SetLimitBindings()
        {
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnlimited, () => this.benefitsTotalValueTextView.Visibility, BindingMode.OneWay, false, false)
                .WithConversion(value => !value ? ViewStates.Visible : ViewStates.Gone));
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnlimited, () => this.aggregatedLimitMessageTextView.Visibility, BindingMode.OneWay, false, false)
                .WithConversion(value => value ? ViewStates.Visible : ViewStates.Gone));
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnlimited, () => this.limitMessageAmountValueTextView.Visibility, BindingMode.OneWay, false, false)
                .WithConversion(value => !value ? ViewStates.Visible : ViewStates.Gone));
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnlimited, () => this.benefitsRemainingValueTextView.Visibility, BindingMode.OneWay, false, false)
                .WithConversion(value => !value ? ViewStates.Visible : ViewStates.Gone));
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnlimited, () => this.warningUnlimitedValueTextView.Visibility, BindingMode.OneWay, false, false)
                .WithConversion(value => !value ? ViewStates.Visible : ViewStates.Gone));
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnlimited, () => this.errorUnlimitedValueTextView.Visibility, BindingMode.OneWay, false, false)
                .WithConversion(value => value ? ViewStates.Visible : ViewStates.Gone));

            // A whitespace-only message counts as empty here. SetLimitMessageValues checks only
            // for null or empty, so it still writes such text into the hidden card.
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.LimitMessage, () => this.limitCardView.Visibility, BindingMode.OneWay, null, null)
                .WithConversion(value => !string.IsNullOrWhiteSpace(value) ? ViewStates.Visible : ViewStates.Gone));

            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.LimitMessage, () => this.noLimitCardView.Visibility, BindingMode.OneWay, null, null)
                .WithConversion(value => !string.IsNullOrWhiteSpace(value) ? ViewStates.Gone : ViewStates.Visible));

            // This binding has no target; each change of LimitMessage reruns
            // SetLimitMessageValues.
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.LimitMessage, BindingMode.OneWay, null, null).PropertyChanged(this.SetLimitMessageValues));

            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.BenefitsRemaining, () => this.benefitsRemainingValueTextView.TextFormatted, BindingMode.OneWay, decimal.Zero, decimal.Zero)
                .WithConversion(value => DisplayExtensions.FormatDecimalSpanned(value)));

            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.BenefitsTotal, () => this.benefitsTotalValueTextView.TextFormatted, BindingMode.OneWay, decimal.Zero, decimal.Zero)
                .WithConversion(value => DisplayExtensions.FormatDecimalSpanned(value)));

            // Both amount handlers call the same ring update, but each only when its own value is
            // nonzero. With total 500 and remaining 0, only the total handler runs and the ring
            // animates from 500 to 0.
            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.BenefitsRemaining, BindingMode.OneWay, decimal.Zero, decimal.Zero).PropertyChanged(() =>
            {
                if (this.ViewModel.BenefitsRemaining != decimal.Zero)
                {
                    this.SetProgressIndicatorActivity(this.ViewModel.BenefitsTotal, this.ViewModel.BenefitsRemaining, this.ViewModel.IsUnlimited);
                }
            }));

            this.Bind(BindingFactory2.CreateBinding(this, () => this.ViewModel.BenefitsTotal, BindingMode.OneWay, decimal.Zero, decimal.Zero).PropertyChanged(() =>
            {
                if (this.ViewModel.BenefitsTotal != decimal.Zero)
                {
                    this.SetProgressIndicatorActivity(this.ViewModel.BenefitsTotal, this.ViewModel.BenefitsRemaining, this.ViewModel.IsUnlimited);
                }
            }));
        }

        private void SetParameters()
        {
            // Evaluated before this call stores anything. Only a fragment that finds no previously
            // stored arguments animates the ring.
            this.animateIndicator = BenefitsFragment.receivedParameters == null;

            if (this.Activity.Intent != null)
            {
                // A null result or a different type leaves the stored static arguments untouched,
                // so earlier ones still apply.
                var receivedParameter = this.navigator.Value.GetAndRemoveParameter(this.Activity.Intent) as NavigationArguments2;
                if (receivedParameter != null)
                {
                    BenefitsFragment.receivedParameters = receivedParameter;
                }
            }

            // Without arguments the method stops here: the view model gets nothing, isLimitVisible
            // stays false and the toolbar is never installed.
            if (BenefitsFragment.receivedParameters == null)
            {
                return;
            }

            this.ViewModel.ApplyNavigationArguments(BenefitsFragment.receivedParameters);

            // A missing service or flag counts as not suppressed, so the limit is shown by
            // default.
            this.isLimitVisible = !(BenefitsFragment.receivedParameters?.Service?.ShouldSuppressLimit ?? false);

            this.memberServiceDescriptionLinkText.Text = this.GetString(2131952298);
            this.UpdateLimitVisibility(this.isLimitVisible);

            // Toolbar setup needs AppCompatActivity, since only it offers SetSupportActionBar.
            if (!(this.Activity is AppCompatActivity))
            {
                return;
            }

            var androidAppCompatObject = this.Activity as AppCompatActivity;

            // Must come before SupportActionBar is read, because that property reflects the
            // toolbar set here.
            androidAppCompatObject.SetSupportActionBar(this.toolBar);

            this.toolBar.SetNavigationIcon(2131231066);
            this.toolBar.SetNavigationContentDescription(2131951714);
            this.toolBar.SetCollapsible(false);
            androidAppCompatObject.SupportActionBar.SetDisplayShowTitleEnabled(true);
        }

        /// <summary>
        /// The two branches are mirror layouts. True shows the limit card with the ring coloured by
        /// waiting state and hides the product-sheet views. False does the opposite. Each branch
        /// re-anchors the details view below the card it shows.
        /// </summary>
        private void UpdateLimitVisibility(bool showLimit)
        {
            if (showLimit)
            {
                var defaultColor = this.ToColor(2131099733);
                var waitingColor = this.ToColor(2131100740);
                // The ring gets a single colour: the waiting colour during a waiting period,
                // otherwise the default one.
                this.progressRing.SetIndicatorColors(new global::Android.Graphics.Color[] { this.ViewModel.IsInWaitingPeriod ? waitingColor : defaultColor });

                this.memberServiceDescriptionExpandMessage.Visibility = ViewStates.Gone;
                this.productSheetMessageTextView.Visibility = ViewStates.Gone;
                this.memberServiceDescriptionLinkText.Visibility = ViewStates.Gone;
                this.viewProductSheetCardView.Visibility = ViewStates.Gone;
                this.limitCardView.Visibility = ViewStates.Visible;

                if (this.benefitDetailsView.LayoutParameters is RelativeLayout.LayoutParams limitParameters)
                {
                    // The old Below rule is removed before adding the new one, so the details view
                    // has exactly one anchor.
                    limitParameters.RemoveRule(LayoutRules.Below);
                    limitParameters.AddRule(LayoutRules.Below, this.limitCardView.Id);
                }

                return;
            }

            // With the limit hidden the ring is reset to 0 and later amount updates jump instead
            // of animating.
            this.animateIndicator = false;

            this.progressRing.AnimateValueOfIndicator(0f);

            this.memberServiceDescriptionExpandMessage.Visibility = ViewStates.Visible;
            this.productSheetMessageTextView.Visibility = ViewStates.Visible;
            this.memberServiceDescriptionLinkText.Visibility = ViewStates.Visible;
            this.viewProductSheetCardView.Visibility = ViewStates.Visible;

            this.unlimitedMessageTextView.Visibility = ViewStates.Gone;
            this.limitCardView.Visibility = ViewStates.Gone;
            this.benefitsRemainingValueTextView.Visibility = ViewStates.Gone;
            this.errorUnlimitedValueTextView.Visibility = ViewStates.Gone;
            this.aggregatedLimitMessageTextView.Visibility = ViewStates.Gone;
            this.benefitsTotalValueTextView.Visibility = ViewStates.Gone;
            this.noLimitCardView.Visibility = ViewStates.Gone;

            if (this.benefitDetailsView.LayoutParameters is RelativeLayout.LayoutParams parameters)
            {
                parameters.RemoveRule(LayoutRules.Below);
                parameters.AddRule(LayoutRules.Below, this.viewProductSheetCardView.Id);
            }
        }

        private void OnProductSheetLinkClicked()
        {
            this.ViewModel.ViewProductSheetCommand.Execute(null);
        }

        private global::Android.Graphics.Color ToColor(int resourceId)
        {
            // Colour resources are resolved through the activity as context, so this needs an
            // attached fragment.
            return new global::Android.Graphics.Color(ContextCompat.GetColor(this.Activity as AppCompatActivity, resourceId));
        }

        private void SetLimitMessageValues()
        {
            // A null or empty message leaves the previous warning text in place.
            if (string.IsNullOrEmpty(this.ViewModel.LimitMessage))
            {
                return;
            }

            // The text is set first, because the date colouring and the clickable span below both
            // work on the current text of this view.
            this.warningMessageTextView.Text = this.ViewModel.LimitMessage.Replace(ResourceStrings.GetString(24179), ResourceStrings.GetString(24182));
            this.SetIndicators(this.ViewModel, this.warningMessageTextView);

            // The clickable span is added only when the message contains the product-sheet
            // resource string. A tap then runs OnViewProductSheetClicked.
            if (this.ViewModel.LimitMessage.Contains(this.GetString(2131952538)))
            {
                TextSpanExtensions.SetClickableResourceText(this.warningMessageTextView, 2131952538, 2131099733, this.OnViewProductSheetClicked);
            }
        }
    }
}
