/*
 * Shows a paid claim: fee charged, benefit paid, out-of-pocket value, a description text, an
 * animated coverage bar and a treatment list using a benefit-limit row layout. Each view is found
 * lazily from the layout set in OnCreate and cached in a field. AttachBindings connects view-model
 * properties to those views, and the coverage bar is driven by a change callback rather than a
 * property binding. ReleaseAndroidReferences disposes every cached view and clears its field, so
 * any later access would look the view up afresh.
 */
namespace App.Claims
{
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Google.Android.Material.AppBar;
    using System;

    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class ClaimSummaryActivity : ClaimDetailActivity<ClaimPaidViewModel>
    {
        /// <summary>
        /// Cached views, each filled on first access by its matching property below and cleared in
        /// ReleaseAndroidReferences.
        /// </summary>
        private AnimatedProgressView coverageProgressView;
        private TextView claimsPaidText;
        private TextView balanceText;
        private TextView limitPerClaimValueText;
        private CollapsingToolbarLayout collapsingToolbarLayout;
        private TextView benefitLimitConsumedValueText;

        public ClaimSummaryActivity()
        {
        }

        public ClaimSummaryActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private CollapsingToolbarLayout CollapsingToolbar
        {
            // Every view property here follows the same lazy pattern: a null lookup result is not
            // stored, so the next access retries the lookup.
            get => collapsingToolbarLayout ?? (collapsingToolbarLayout = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsingToolbar));
        }

        private AnimatedProgressView CoverageProgress
        {
            get => coverageProgressView ?? (coverageProgressView = FindViewById<AnimatedProgressView>(Resource.Id.claimsPaidSubmitted));
        }

        private TextView ClaimsPaidText
        {
            get => claimsPaidText ?? (claimsPaidText = FindViewById<TextView>(Resource.Id.claimsPaid));
        }

        private TextView BalanceText
        {
            get => balanceText ?? (balanceText = FindViewById<TextView>(Resource.Id.balance));
        }

        private TextView LimitPerClaimValueText
        {
            // Found under the pendingClaims id. AttachBindings fills it with OutOfPocketValue,
            // despite the property's name.
            get => limitPerClaimValueText ?? (limitPerClaimValueText = FindViewById<TextView>(Resource.Id.pendingClaims));
        }

        private TextView BenefitLimitConsumedValueText
        {
            get => benefitLimitConsumedValueText ?? (benefitLimitConsumedValueText = FindViewById<TextView>(Resource.Id.claimsPaidDescriptionTextView));
        }

        /// <summary>
        /// Overrides the row layout the base treatment list inflates, so rows on this screen use
        /// the benefit-limit variant.
        /// </summary>
        protected override int TreatmentItemLayoutId => Resource.Layout.treatment_item_benefit_limit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_claim_status_paid);
            SetSupportActionBar(ToolbarView);
            ToolbarView.SetNavigationIcon(Resource.Drawable.icon_btn_back_default);
            ToolbarView.SetNavigationContentDescription(Resource.String.action_back);
            // The title is read from the view model once, at creation, and is not bound, so later
            // changes to ToolbarTitle do not update it.
            CollapsingToolbar.SetTitle(ViewModel.ToolbarTitle);

            // The treatment list is bound here during creation rather than inside AttachBindings,
            // as the other claim screens do.
            BindTreatmentList();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Each amount binding passes the nullable decimal, null included, to
            // DensityExtensions.ToCharSequence and writes the result to TextFormatted, so the
            // converter decides how amounts and missing values are styled.
            AddBinding(
                BindingFactory.SetBinding<decimal?, Java.Lang.ICharSequence>(
                    this,
                    () => ViewModel.FeeCharged,
                    () => BalanceText.TextFormatted,
                    ListStyle.Third,
                    default(decimal?),
                    default(decimal?))
                    .ConvertSourceToTarget(value => DensityExtensions.ToCharSequence(value)));

            AddBinding(
                BindingFactory.SetBinding<decimal?, Java.Lang.ICharSequence>(
                    this,
                    () => ViewModel.BenefitPaid,
                    () => ClaimsPaidText.TextFormatted,
                    ListStyle.Third,
                    default(decimal?),
                    default(decimal?))
                    .ConvertSourceToTarget(value => DensityExtensions.ToCharSequence(value)));

            AddBinding(
                BindingFactory.SetBinding<decimal?, Java.Lang.ICharSequence>(
                    this,
                    () => ViewModel.OutOfPocketValue,
                    () => LimitPerClaimValueText.TextFormatted,
                    ListStyle.Third,
                    default(decimal?),
                    default(decimal?))
                    .ConvertSourceToTarget(value => DensityExtensions.ToCharSequence(value)));

            // This binding has no target view. Whenever CoverageUsed changes,
            // AnimateCoverageProgress runs and reads the current value back from the view model.
            AddBinding(
                BindingFactory.SetBinding<float>(
                    this,
                    () => ViewModel.CoverageUsed,
                    ListStyle.First,
                    0f,
                    0f)
                    .WhenSourceChanges(new Action(AnimateCoverageProgress)));

            AddBinding(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => ViewModel.ClaimPaidDescriptionText,
                    () => BenefitLimitConsumedValueText.Text,
                    ListStyle.Third,
                    null,
                    null));
        }

        /// <summary>
        /// Here the base references are released first. Then each cached view is disposed and its
        /// field nulled, and finally the action bar is detached.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            coverageProgressView?.Dispose();
            coverageProgressView = null;
            claimsPaidText?.Dispose();
            claimsPaidText = null;
            balanceText?.Dispose();
            balanceText = null;
            limitPerClaimValueText?.Dispose();
            limitPerClaimValueText = null;
            collapsingToolbarLayout?.Dispose();
            collapsingToolbarLayout = null;
            benefitLimitConsumedValueText?.Dispose();
            benefitLimitConsumedValueText = null;
            SetSupportActionBar(null);
        }

        private void AnimateCoverageProgress()
        {
            // Hands the current CoverageUsed and a duration argument of 1500 to the progress view.
            // CoverageProgress finds the view on its first use.
            CoverageProgress.UpdateProgress(ViewModel.CoverageUsed, 1500L);
        }
    }
}
