/*
 * Shows a posted claim that is waiting for receipts. OnCreate inflates the layout, installs the
 * toolbar and wires the download button to the view model's claim form command. When the activity
 * is re-created, it also restores the ReceiptsReceived flag from the saved bundle, and
 * OnSaveInstanceState writes that flag back out. The bindings show the claim number with a prefix
 * and use the flag to switch between two text views, so exactly one of them is visible. Views are
 * found lazily and cached; release disposes three cached fields, detaches the toolbar, then lets
 * the base release.
 */
namespace App.Claims
{
	[global::Android.App.Activity(
		Label = "@string/ClaimSubmittedPending",
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden,
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		WindowSoftInputMode = global::Android.Views.SoftInput.AdjustResize | global::Android.Views.SoftInput.StateHidden)]
	public class ReceiptsActivity
		: ClaimDetailActivityBase<ClaimPostedViewModel>
	{
		const string receiptsReceivedStateKey = "vm.ReceiptsReceived";
		global::Android.Widget.Button? ClaimReceiptsReceived;
		global::Android.Widget.Button? DownloadClaimFormButton;
		global::Android.Widget.TextView? PendingClaimNumber;
		global::Android.Widget.TextView? ReceiptsHeader;
		global::Android.Widget.TextView? Text1ClaimSubmittedPending;

		public ReceiptsActivity()
		{
		}

		public ReceiptsActivity(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		global::Android.Widget.Button? DownloadClaimButton => DownloadClaimFormButton ?? (DownloadClaimFormButton = FindViewById<Android.Widget.Button> (2131362274));
		global::Android.Widget.TextView? ClaimNumberText => PendingClaimNumber ?? (PendingClaimNumber = FindViewById<Android.Widget.TextView> (2131362258));
		global::Android.Widget.TextView? ReceiptsHeaderTextView => ReceiptsHeader ?? (ReceiptsHeader = FindViewById<Android.Widget.TextView> (2131362230));
		global::Android.Widget.TextView? ClaimSubmittedPendingTextView => Text1ClaimSubmittedPending ?? (Text1ClaimSubmittedPending = FindViewById<Android.Widget.TextView> (2131362256));

		protected override void OnCreate (global::Android.OS.Bundle? savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			SetContentView(2131558501);
			SetSupportActionBar(ToolbarView);

			ToolbarView.SetNavigationIcon(2131231066);
			ToolbarView.SetNavigationContentDescription(2131951714);
			// The command is attached once here rather than in AttachBindings, so the button is
			// looked up right after the layout is set.
			BindingFactory2.SetSearchCommand(DownloadClaimButton, ClaimContext.DownloadClaimFormCommand);

			// savedInstanceState is null on a first launch, leaving the view model's current flag
			// as it is. On re-creation, GetBoolean returns false when the bundle has no matching
			// entry.
			if (savedInstanceState != null)
			{
				ClaimContext.ReceiptsReceived = savedInstanceState.GetBoolean(ResourceStrings.GetString(22764), false);
			}

			ScreenName = StringTable.Text030;
		}

		protected override void OnSaveInstanceState(global::Android.OS.Bundle outState)
		{
			// Stores the current flag so that a re-created activity can restore it in OnCreate.
			outState.PutBoolean(ResourceStrings.GetString(22816), ClaimContext.ReceiptsReceived);
			base.OnSaveInstanceState(outState);
		}

		protected override void ReleaseAndroidReferences()
		{
			if (ClaimReceiptsReceived != null)
			{
				ClaimReceiptsReceived.Dispose();
				ClaimReceiptsReceived = null;
			}
			if (DownloadClaimFormButton != null)
			{
				DownloadClaimFormButton.Dispose();
				DownloadClaimFormButton = null;
			}
			if (PendingClaimNumber != null)
			{
				PendingClaimNumber.Dispose();
				PendingClaimNumber = null;
			}

			SetSupportActionBar(null);
			base.ReleaseAndroidReferences();
		}

		protected override void AttachBindings()
		{
			base.AttachBindings();

			// The claim number is shown after a resource string prefix; a null number yields just
			// the prefix.
			AddBinding(BindingFactory2.CreateBinding<string, string>(
					this,
					() => ClaimContext.ClaimNumber,
					() => ClaimNumberText!.Text!,
					BindingMode.OneWay,
					null,
					null)
				.ConvertSourceToTarget(claimNumber => ResourceStrings.GetString(22859) + claimNumber));

			// This binding and the next watch the same flag with opposite converters. True shows
			// the pending text and hides the receipts header, and false does the reverse.
			// Invisible rather than Gone keeps each hidden view's space in the layout.
			AddBinding(BindingFactory2.CreateBinding<bool, global::Android.Views.ViewStates>(
					this,
					() => ClaimContext.ReceiptsReceived,
					() => ClaimSubmittedPendingTextView!.Visibility,
					BindingMode.OneWay,
					false,
					false)
				.ConvertSourceToTarget(boolValue => boolValue ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible));

			AddBinding(BindingFactory2.CreateBinding<bool, global::Android.Views.ViewStates>(
					this,
					() => ClaimContext.ReceiptsReceived,
					() => ReceiptsHeaderTextView!.Visibility,
					BindingMode.OneWay,
					false,
					false)
				.ConvertSourceToTarget(boolValue => boolValue ? Android.Views.ViewStates.Invisible : Android.Views.ViewStates.Visible));

			BindTreatmentItems();
		}
	}
}
