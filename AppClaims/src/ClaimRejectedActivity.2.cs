/*
 * Shows the screen for a rejected claim on the shared claim detail base. It inflates its layout
 * and installs the toolbar with a navigation icon and description. Its bindings are only the base
 * bindings plus the treatment items. It caches no views of its own, so release mostly defers to
 * the base.
 */
namespace App.Claims
{
	[global::Android.App.Activity(
		Label = "@string/ClaimRejectedTitle",
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden,
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		WindowSoftInputMode = global::Android.Views.SoftInput.AdjustResize | global::Android.Views.SoftInput.StateHidden)]
	public class ClaimRejectedActivity
		: ClaimDetailActivityBase<ClaimRejectedViewModel>
	{
		public ClaimRejectedActivity()
		{
		}

		public ClaimRejectedActivity(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		protected override void OnCreate (global::Android.OS.Bundle? savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView(2131558504);
			SetSupportActionBar(ToolbarView);

			ToolbarView.SetNavigationIcon(2131231066);
			ToolbarView.SetNavigationContentDescription(2131951714);
		}

		protected override void AttachBindings()
		{
			base.AttachBindings();
			BindTreatmentItems();
		}

		/// <summary>
		/// The base releases its references first, and only then is the toolbar passed to
		/// SetSupportActionBar.
		/// </summary>
		protected override void ReleaseAndroidReferences()
		{
			base.ReleaseAndroidReferences();
			SetSupportActionBar(ToolbarView);
		}
	}
}
