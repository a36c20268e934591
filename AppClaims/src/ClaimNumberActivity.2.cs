/*
 * Shows the screen for a pending claim on top of the shared claim detail base. OnCreate inflates
 * the layout and installs the toolbar as the action bar with a navigation icon and description.
 * AttachBindings adds the base bindings, a one-way binding from the view model's claim number to a
 * header text view, and the treatment items. The header view is found lazily and cached in a
 * field. ReleaseAndroidReferences disposes and clears that field and detaches the toolbar before
 * the base releases its own references.
 */
namespace App.Claims
{
	[global::Android.App.Activity(
		Label = "@string/ClaimSubmittedPending",
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden,
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		WindowSoftInputMode = global::Android.Views.SoftInput.AdjustResize | global::Android.Views.SoftInput.StateHidden)]
	public class ClaimNumberActivity
		: ClaimDetailActivityBase<ClaimPendingViewModel>
	{
		global::Android.Widget.TextView? ClaimNumberHeader;

		public ClaimNumberActivity()
		{
		}

		public ClaimNumberActivity(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		/// <summary>
		/// The first read calls FindViewById and stores the result, so later reads reuse the cached
		/// view until ReleaseAndroidReferences sets the field back to null.
		/// </summary>
		global::Android.Widget.TextView? tvClaimSubmittedHeader => ClaimNumberHeader ?? (ClaimNumberHeader = FindViewById<Android.Widget.TextView> (2131362258));

		protected override void OnCreate (global::Android.OS.Bundle? savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView(2131558500);
			SetSupportActionBar(ToolbarView);
			ToolbarView.SetNavigationIcon(2131231066);
			ToolbarView.SetNavigationContentDescription(2131951714);
		}

		protected override void ReleaseAndroidReferences()
		{
			if (ClaimNumberHeader != null)
			{
				ClaimNumberHeader.Dispose();
				ClaimNumberHeader = null;
			}
			SetSupportActionBar(null);

			base.ReleaseAndroidReferences();
		}

		protected override void AttachBindings()
		{
			base.AttachBindings();

			// Each change of ClaimNumber is written as a resource string prefix followed by the
			// number; a null number concatenates as empty, leaving just the prefix.
			AddBinding(BindingFactory2.CreateBinding<string, string>(
					this,
					() => ClaimContext.ClaimNumber,
					() => tvClaimSubmittedHeader!.Text!,
					BindingMode.OneWay,
					null,
					null)
				.ConvertSourceToTarget(claimNumber => ResourceStrings.GetString(22716) + claimNumber));

			BindTreatmentItems();
		}
	}
}
