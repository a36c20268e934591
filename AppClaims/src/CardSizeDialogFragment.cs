/*
 * Shows a dialog built from the GenericErrorFragment layout, which closes when its done button is
 * pressed. When the dialog starts, its background is made transparent and it is set to full width,
 * with a height that fits its content but is capped at the screen height. The done button's click
 * handler is attached in OnResume and removed in OnPause. Whatever the cause of the dismissal,
 * subscribers are notified through the Dismissed event once the base OnDismiss has run.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WeakEvent;
using AndroidX.AppCompat.App;
using Bravavel.Mobile.MyBravavel.Droid;
namespace App.Claims {
public class CardSizeDialogFragment : AppCompatDialogFragment {
private Button doneButton;
/// <summary>
/// Dismissed handlers are stored in a WeakEventSource from the WeakEvent library rather than in an
/// ordinary delegate field.
/// </summary>
private readonly WeakEventSource<EventArgs> dismissedSource = new WeakEventSource<EventArgs>();
					public event EventHandler<EventArgs> Dismissed {
					add => dismissedSource.Subscribe(value);
					remove => dismissedSource.Unsubscribe(value);
					}
			public CardSizeDialogFragment() {}
			public CardSizeDialogFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer){}

			public override void OnViewCreated(View view, Bundle? savedInstanceState)
			{
			base.OnViewCreated(view, savedInstanceState);
			doneButton = view.FindViewById<Button>(Resource.Id.doneButton);
			}

			public override void OnStart()
			{
			base.OnStart();
			if (Dialog is { Window: { } window })
			{
			// Falls back to the application context when the fragment has no Context.
			window.SetBackgroundDrawable(ContextCompat.GetDrawable(Context ?? Application.Context, Android.Resource.Color.Transparent));
			}
			// Sizing happens in OnStart, after OnViewCreated, so View is normally present here.
			var dialogHeight = CalculateDialogHeight();
			Dialog?.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent, dialogHeight);
			}

			public override void OnResume()
			{
			base.OnResume();
			doneButton.Click += OnDoneButtonClicked;
			}

			public override void OnPause()
			{
			doneButton.Click -= OnDoneButtonClicked;
			base.OnPause();
			}
			public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
			{
				return inflater.Inflate(Resource.Layout.GenericErrorFragment, container, false);
			}

			public override void OnDestroyView()
			{
				doneButton?.Dispose();
				doneButton = null;
				base.OnDestroyView();
			}
			public override void OnDismiss(IDialogInterface dialog)
			{
			base.OnDismiss(dialog);
			// Raised after base.OnDismiss, so subscribers are notified only once the dialog has
			// been dismissed.
			dismissedSource.Raise(this, EventArgs.Empty);
			}
			private void OnDoneButtonClicked(object sender, EventArgs e)
			{
				Dismiss();
			}

private int CalculateDialogHeight()
{
	View? content = View;
	if (content == null)
	{
		// Without a view there is nothing to measure, so the dialog simply wraps its content.
		return ViewGroup.LayoutParams.WrapContent;
	}

	int screenWidth = Activity?.Resources?.DisplayMetrics?.WidthPixels ?? 0;
	int screenHeight = Activity?.Resources?.DisplayMetrics?.HeightPixels ?? 0;
	int contentHeight = content.MeasuredHeight;

	// Content that has not been measured yet is measured against the screen width.
	if (contentHeight == 0)
	{
		// An exact width with an unspecified height yields the content's natural height at full
		// screen width.
		var maxWidth = View.MeasureSpec.MakeMeasureSpec(screenWidth, MeasureSpecMode.Exactly);
		var maxHeight = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
		content.Measure(maxWidth, maxHeight);
		contentHeight = content.MeasuredHeight;
	}

	// If the dialog fits on the screen, let it be.
	if (contentHeight <= screenHeight)
	{
		// For example, 1500 px of content on a 2000 px screen gives WrapContent, while 2400 px of
		// content returns 2000 and caps the dialog at the screen height.
		return ViewGroup.LayoutParams.WrapContent;
	}

	return screenHeight;
}
			}
			}
