/*
 * Shows a paid claim summary. Three amounts from the view model become currency-formatted styled
 * text, the coverage-used figure drives an animated progress ring, and a description string is
 * copied into a text view. OnCreate inflates the layout, sets up the toolbar and the collapsing
 * toolbar title, and binds the treatment items. Each view is found lazily and cached in a nullable
 * field. ReleaseAndroidReferences lets the base release first, then disposes and clears each
 * cached view so that a later read would look it up again.
 */
namespace App.Claims
{
	[global::Android.App.Activity(
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden,
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		WindowSoftInputMode = global::Android.Views.SoftInput.AdjustResize | global::Android.Views.SoftInput.StateHidden)]
	public class ClaimSummaryActivity
		: ClaimDetailActivityBase<ClaimPaidViewModel>
	{
		/// <summary>
		/// Backing fields for the lazy view properties below; each stays null until its property is
		/// first read and is reset to null on release.
		/// </summary>
		global::App.Claims.ProgressRing? SprBarView;
		global::Android.Widget.TextView? ClaimPaidValue;
		global::Android.Widget.TextView? CoverageUsed;
		global::Android.Widget.TextView? ServicesInvoiceTotal;
		global::Google.Android.Material.AppBar.CollapsingToolbarLayout? ProgressBarLayout;
		global::Android.Widget.TextView? ClaimPaidDescription;

		public ClaimSummaryActivity()
		{
		}

		public ClaimSummaryActivity(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		global::Google.Android.Material.AppBar.CollapsingToolbarLayout? ClaimProgressBarCollapsingToolbar => ProgressBarLayout ?? (ProgressBarLayout = FindViewById<Google.Android.Material.AppBar.CollapsingToolbarLayout> (2131362318));
		global::App.Claims.ProgressRing? SprBar => SprBarView ?? (SprBarView = FindViewById<ProgressRing> (2131362216));
		global::Android.Widget.TextView? progressClaimPaid => ClaimPaidValue ?? (ClaimPaidValue = FindViewById<Android.Widget.TextView> (2131362222));
		global::Android.Widget.TextView? progressCoverageUsed => CoverageUsed ?? (CoverageUsed = FindViewById<Android.Widget.TextView> (2131362225));
		global::Android.Widget.TextView? progressServicesInvoiceTotal => ServicesInvoiceTotal ?? (ServicesInvoiceTotal = FindViewById<Android.Widget.TextView> (2131362218));
		global::Android.Widget.TextView? txtClaimPaidDescription => ClaimPaidDescription ?? (ClaimPaidDescription = FindViewById<Android.Widget.TextView> (2131362097));

		/// <summary>
		/// Replaces the base class's treatment item layout id with this screen's own layout
		/// resource.
		/// </summary>
		protected override int TreatmentItemLayoutId => 2131558506;

		protected override void OnCreate (global::Android.OS.Bundle? savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView(2131558499);
			SetSupportActionBar(ToolbarView);

			ToolbarView.SetNavigationIcon(2131231066);
			ToolbarView.SetNavigationContentDescription(2131951714);
			// The title is read from the view model once, not bound, so later changes to
			// ToolbarTitle do not reach the collapsing toolbar.
			ClaimProgressBarCollapsingToolbar!.SetTitle(ClaimContext.ToolbarTitle);
			// Unlike the other claim screens, the treatment items are bound here in OnCreate
			// rather than in AttachBindings.
			BindTreatmentItems();
		}

		protected override void AttachBindings()
		{
			base.AttachBindings();

			// All three amount bindings work the same way: a nullable decimal goes through
			// FormatCurrencySpanned and is written one way to the view's TextFormatted. FeeCharged
			// feeds the coverage-used view, BenefitPaid the claim-paid view and OutOfPocketValue
			// the invoice-total view.
			AddBinding(BindingFactory2.CreateBinding<decimal?, global::Java.Lang.ICharSequence>(
					this,
					() => ClaimContext.FeeCharged,
					() => progressCoverageUsed!.TextFormatted!,
					BindingMode.OneWay,
					null,
					null)
				.ConvertSourceToTarget(amount => DisplayExtensions.FormatCurrencySpanned(amount)));

			AddBinding(BindingFactory2.CreateBinding<decimal?, global::Java.Lang.ICharSequence>(
					this,
					() => ClaimContext.BenefitPaid,
					() => progressClaimPaid!.TextFormatted!,
					BindingMode.OneWay,
					null,
					null)
				.ConvertSourceToTarget(amount => DisplayExtensions.FormatCurrencySpanned(amount)));

			AddBinding(BindingFactory2.CreateBinding<decimal?, global::Java.Lang.ICharSequence>(
					this,
					() => ClaimContext.OutOfPocketValue,
					() => progressServicesInvoiceTotal!.TextFormatted!,
					BindingMode.OneWay,
					null,
					null)
				.ConvertSourceToTarget(amount => DisplayExtensions.FormatCurrencySpanned(amount)));

			// This binding has no view target and passes 0 for both fallback values; it only
			// watches CoverageUsed and calls OnCoverageUsedValueChanged on each change.
			AddBinding(BindingFactory2.CreateBinding<float>(
					this,
					() => ClaimContext.CoverageUsed,
					BindingMode.Default,
					0f,
					0f)
				.WhenSourceChanges(OnCoverageUsedValueChanged));

			AddBinding(BindingFactory2.CreateBinding<string, string>(
				this,
				() => ClaimContext.ClaimPaidDescriptionText,
				() => txtClaimPaidDescription!.Text!,
				BindingMode.OneWay,
				null,
				null));
		}

		protected override void ReleaseAndroidReferences()
		{
			base.ReleaseAndroidReferences();

			if (SprBarView != null)
			{
				SprBarView.Dispose();
				SprBarView = null;
			}
			if (ClaimPaidValue != null)
			{
				ClaimPaidValue.Dispose();
				ClaimPaidValue = null;
			}
			if (CoverageUsed != null)
			{
				CoverageUsed.Dispose();
				CoverageUsed = null;
			}
			if (ServicesInvoiceTotal != null)
			{
				ServicesInvoiceTotal.Dispose();
				ServicesInvoiceTotal = null;
			}
			if (ProgressBarLayout != null)
			{
				ProgressBarLayout.Dispose();
				ProgressBarLayout = null;
			}
			if (ClaimPaidDescription != null)
			{
				ClaimPaidDescription.Dispose();
				ClaimPaidDescription = null;
			}

			// Detaches the toolbar from the action bar after the views above are disposed.
			SetSupportActionBar(null);
		}

		/// <summary>
		/// The value is read again from the view model rather than taken from the binding, and the
		/// ring animates to it with a duration argument of 1500. SprBar is dereferenced without a
		/// check, so the layout must already be inflated.
		/// </summary>
		private void OnCoverageUsedValueChanged()
		{
			SprBar!.SetWithAnimation(ClaimContext.CoverageUsed, 1500L);
		}

	}
}
