/*
 * Drives one claim-form step that asks whether an injury came from an accident, which kind of
 * accident it was and the claim manager details, and pairs that form with a bottom sheet holding a
 * hint. OnCreateView finds the views, OnActivityCreated links the view model to the active claim
 * flow and fills the sheet, and AttachBindings ties the radio groups and text box to view-model
 * properties. Taps on the sheet or the dimming overlay toggle the sheet between collapsed and
 * expanded and animate the overlay and chevron to match. The open/closed state lives in
 * _hintState, which is saved and restored across recreation and reapplied on every resume.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.BottomSheet;
using Core = Bravavel.Mobile.MyBravavel.Core;

namespace App.Claims
{
    public class ClaimAccidentFragment : FormStepFragment<AccidentQuestionViewModel>
	{
		/// <summary>
		/// Bundle key under which _hintState survives recreation of the fragment.
		/// </summary>
		private const string HintStateKey = "hint.state";
		private TextView hintTitleView;
		private TextView hintDetailView;
		private TextView stateLegalText;
		private BindableRadioGroup _stateRadioGroup;
		private BindableRadioGroup _radioGroup;
		private LinearLayout _radioGroupView;
		private EditText _claimManageDetailsView;
		private WebView captureHintWebView;
		private ViewGroup bottomSheetDialog;
		private View bottomSheetViewWatcher;
		private View backgroundViewWatcher;
		private ImageView captureHintInfoView;
		private TextView claimHintView;
		private View dragView;
		/// <summary>
		/// Duration of the chevron rotation, kept separate from the 200 ms overlay fade.
		/// </summary>
		private static readonly TimeSpan _collapseAnimationTimeSpan = TimeSpan.FromMilliseconds(400);
		/// <summary>
		/// Holds a BottomSheetBehavior state constant; the sheet starts collapsed unless a saved
		/// state overrides it.
		/// </summary>
		private int _hintState = BottomSheetBehavior.StateCollapsed;
		public ClaimAccidentFragment() { }
		/// <summary>
		/// Lets the Android runtime rebuild the managed peer from an existing Java object.
		/// </summary>
		public ClaimAccidentFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);

			ScreenName = StringTable2.Text042;
			// The view model must hold the active flow before SyncFromClaimFlow can copy its
			// answers into the bound properties.
			ViewModel.ClaimFlow = ActiveFlow;
			ViewModel.SyncFromClaimFlow();
			var backgroundColor = new Color(ContextCompat.GetColor(Activity, 2131100715));
			backgroundViewWatcher.SetBackgroundColor(backgroundColor);
			// One-shot listener: OnGlobalLayout removes itself once the first layout pass gives
			// real measured heights.
			bottomSheetDialog.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
			// Runs after the views exist and the view model is synced, because it reads the first
			// question and answer.
			SetUpUI(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.AccidentThirdPartyStepFragment, null);

			bottomSheetDialog = view.FindViewById<ViewGroup>(Resource.Id.expandable_popup_container);
			bottomSheetViewWatcher = view.FindViewById<View>(Resource.Id.expandable_popup_container_chevron);
			backgroundViewWatcher = view.FindViewById<View>(Resource.Id.dimming_overlay);
			captureHintInfoView = view.FindViewById<ImageView>(Resource.Id.expandable_popup_container_image);
			captureHintWebView = view.FindViewById<WebView>(Resource.Id.expandable_popup_container_message);
			claimHintView = view.FindViewById<TextView>(Resource.Id.expandable_popup_container_title);
			hintTitleView = view.FindViewById<TextView>(Resource.Id.medical_is_accident_error_text);
			hintDetailView = view.FindViewById<TextView>(Resource.Id.medical_accident_type_error_text);
			stateLegalText = view.FindViewById<TextView>(Resource.Id.medical_claim_manager_error_text);
			_stateRadioGroup = view.FindViewById<BindableRadioGroup>(Resource.Id.is_accident_radio_group);
			_radioGroup = view.FindViewById<BindableRadioGroup>(Resource.Id.accident_type_radio_group);
			_radioGroupView = view.FindViewById<LinearLayout>(Resource.Id.accident_type_container);
			_claimManageDetailsView = view.FindViewById<EditText>(Resource.Id.claim_manager_input_text_view);
			dragView = view.FindViewById<View>(Resource.Id.scroll_view_container);
			return view;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// Only the sheet state is saved here; the form values are restored through the view
			// model.
			outState.PutInt(HintStateKey, _hintState);
		}

		public override void OnResume()
		{
			base.OnResume();
			// Handlers are added on resume and removed on pause, so taps are ignored while the
			// fragment is not in the foreground.
			backgroundViewWatcher.Click += BottomSheetDialog_OnClick;
			bottomSheetDialog.Click += BottomSheetDialog_OnClick;
			// Reapplies _hintState so the overlay, web view and chevron match the sheet after
			// returning to the screen.
			ConfigureState();
		}

		public override void OnPause()
		{
			backgroundViewWatcher.Click -= BottomSheetDialog_OnClick;
			bottomSheetDialog.Click -= BottomSheetDialog_OnClick;
			base.OnPause();
		}

		public override void OnDestroyView()
		{
			// Stops any running fade so its end action does not touch views that are about to be
			// released.
			backgroundViewWatcher?.Animate().Cancel();
			hintTitleView = null;
			hintDetailView = null;
			stateLegalText = null;
			_stateRadioGroup = null;
			_radioGroup = null;
			_radioGroupView = null;
			_claimManageDetailsView = null;
			captureHintWebView = null;
			bottomSheetViewWatcher = null;
			backgroundViewWatcher = null;
			captureHintInfoView = null;
			claimHintView = null;
			// The layout handler is removed before the field is cleared, since it can no longer be
			// reached afterwards.
			bottomSheetDialog.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
			bottomSheetDialog = null;
			dragView = null;
			base.OnDestroyView();
		}

		protected override void ReleaseAndroidReferences()
		{
			base.ReleaseAndroidReferences();
			// Each view is disposed only if OnDestroyView has not already cleared its field.
			if (bottomSheetDialog != null)
			{
				bottomSheetDialog.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
				bottomSheetDialog.Dispose();
				bottomSheetDialog = null;
			}
			if (captureHintWebView != null)
			{
				captureHintWebView.Dispose();
				captureHintWebView = null;
			}
			if (bottomSheetViewWatcher != null)
			{
				bottomSheetViewWatcher.Dispose();
				bottomSheetViewWatcher = null;
			}
			if (backgroundViewWatcher != null)
			{
				backgroundViewWatcher.ClearAnimation();
				backgroundViewWatcher.Dispose();
				backgroundViewWatcher = null;
			}
			if (captureHintInfoView != null)
			{
				captureHintInfoView.Dispose();
				captureHintInfoView = null;
			}
			if (captureHintWebView != null)
			{
				captureHintWebView.Dispose();
				captureHintWebView = null;
			}
			if (claimHintView != null)
			{
				claimHintView.Dispose();
				claimHintView = null;
			}
			if (hintTitleView != null)
			{
				hintTitleView.Dispose();
				hintTitleView = null;
			}
			if (hintDetailView != null)
			{
				hintDetailView.Dispose();
				hintDetailView = null;
			}
			if (stateLegalText != null)
			{
				stateLegalText.Dispose();
				stateLegalText = null;
			}
			if (_stateRadioGroup != null)
			{
				_stateRadioGroup.Dispose();
				_stateRadioGroup = null;
			}
			if (_radioGroup != null)
			{
				_radioGroup.Dispose();
				_radioGroup = null;
			}
			if (_radioGroupView != null)
			{
				_radioGroupView.Dispose();
				_radioGroupView = null;
			}
			if (_claimManageDetailsView != null)
			{
				_claimManageDetailsView.Dispose();
				_claimManageDetailsView = null;
			}
			if (dragView != null)
			{
				dragView.Dispose();
				dragView = null;
			}
		}

		protected override void AttachBindings()
		{
			// Maps IsAccident to the yes/no buttons: true to yes, false to no, and null to 0,
			// which matches no button. Going back, only the yes id gives true, so "no" and an
			// empty selection (-1) both give false.
			RegisterBinding(BindingFactory.Create<bool?, int>(this, () => ViewModel.IsAccident, () => _stateRadioGroup.CheckedId, ListStyle.Fourth, null, null)
				.UpdateSourceOn<RadioGroup.CheckedChangeEventArgs>("CheckedChange")
				.WithConverter(isAccident => isAccident.HasValue ? (isAccident.Value ? Resource.Id.accident_yes_radio_button : Resource.Id.accident_no_radio_button) : 0)
				.WithBackConverter(resId => resId == Resource.Id.accident_yes_radio_button));
			// The accident-type group is shown only when IsAccident is true; null and false both
			// hide it.
			RegisterBinding(BindingFactory.Create<bool?, ViewStates>(this, () => ViewModel.IsAccident, () => _radioGroupView.Visibility, ListStyle.Third, null, null)
				.WithConverter(isAccident => isAccident.GetValueOrDefault() ? ViewStates.Visible : ViewStates.Gone));
			// The back converter reads _radioGroup.CheckedId directly and ignores the id handed to
			// the lambda.
			RegisterBinding(BindingFactory.Create<Core.ViewModels.Claims.AccidentType?, int>(this, () => ViewModel.AccidentType, () => _radioGroup.CheckedId, ListStyle.Fourth, null, null)
				.UpdateSourceOn<RadioGroup.CheckedChangeEventArgs>("CheckedChange")
				.WithBackConverter(resID => ConvertIdToActivityType(_radioGroup.CheckedId))
				.WithConverter(accidentType => ConvertAccidentTypeToId(accidentType)));
			RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.ClaimManagerDetails, () => _claimManageDetailsView.Text, ListStyle.Fourth, null, null));
		}

		/// <summary>
		/// For each of the three validated fields a failure shows the message under that field and
		/// a pass clears and hides it; any other event name is ignored.
		/// </summary>
		protected override void OnFieldValidated(string eventName, string resourceValue, bool disableFields, ref bool validationResult)
		{
			switch (eventName)
			{
				case AccidentQuestionViewModel.IsAccidentEvent:
					hintTitleView.Text = validationResult ? null : resourceValue;
					hintTitleView.Visibility = validationResult ? ViewStates.Gone : ViewStates.Visible;
					ScrollWhenLaidOut(validationResult, disableFields, hintTitleView);
					break;

				case AccidentQuestionViewModel.TypeOfAccidentEvent:
					hintDetailView.Text = validationResult ? null : resourceValue;
					hintDetailView.Visibility = validationResult ? ViewStates.Gone : ViewStates.Visible;
					ScrollWhenLaidOut(validationResult, disableFields, hintDetailView);
					break;

				case AccidentQuestionViewModel.ClaimManagerDetailsEvent:
					stateLegalText.Text = validationResult ? null : resourceValue;
					stateLegalText.Visibility = validationResult ? ViewStates.Gone : ViewStates.Visible;
					ScrollWhenLaidOut(validationResult, disableFields, stateLegalText);
					break;
			}
		}

		/// <summary>
		/// Any id without its own case, including -1 when nothing is checked, maps to
		/// PublicLiability.
		/// </summary>
		private Core.ViewModels.Claims.AccidentType ConvertIdToActivityType(int resID)
		{
			return resID switch
			{
				Resource.Id.accident_common_law_option => Core.ViewModels.Claims.AccidentType.CommonLaw,
				Resource.Id.accident_ctp_option => Core.ViewModels.Claims.AccidentType.CompulsoryThirdParty,
				Resource.Id.accident_medical_negligence_option => Core.ViewModels.Claims.AccidentType.MedicalNegligence,
				Resource.Id.accident_product_liability_option => Core.ViewModels.Claims.AccidentType.ProductLiability,
				Resource.Id.accident_work_cover_option => Core.ViewModels.Claims.AccidentType.WorkCover,
				_ => Core.ViewModels.Claims.AccidentType.PublicLiability
			};
		}

		/// <summary>
		/// Inverse of ConvertIdToActivityType; null returns 0, which leaves no option selected.
		/// </summary>
		private int ConvertAccidentTypeToId(Core.ViewModels.Claims.AccidentType? activityType)
		{
			if (activityType == null)
			{
				return default;
			}
			return activityType.Value switch
			{
				Core.ViewModels.Claims.AccidentType.CommonLaw => Resource.Id.accident_common_law_option,
				Core.ViewModels.Claims.AccidentType.CompulsoryThirdParty => Resource.Id.accident_ctp_option,
				Core.ViewModels.Claims.AccidentType.MedicalNegligence => Resource.Id.accident_medical_negligence_option,
				Core.ViewModels.Claims.AccidentType.ProductLiability => Resource.Id.accident_product_liability_option,
				Core.ViewModels.Claims.AccidentType.WorkCover => Resource.Id.accident_work_cover_option,
				_ => Resource.Id.accident_public_liability_option
			};
		}

		/// <summary>
		/// Unhooks itself first so the sizing runs once, even though setting LayoutParameters
		/// causes another layout pass.
		/// </summary>
		private void OnGlobalLayout(object sender, EventArgs eventArgs)
		{
			if (bottomSheetDialog is not null)
			{
				bottomSheetDialog.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
				if (View != null)
				{
					// Integer division happens first, so a root height of 1001 px gives 1001 / 4 =
					// 250, then 250 * 3 = 750 px for the sheet.
					var height = View.MeasuredHeight / 4 * 3;
					using (BottomSheetBehavior behavior = BottomSheetBehavior.From(bottomSheetDialog))
					{
						// The peek height shows only the title row: for example a 48 px title, 16
						// px bottom margin and 8 px top padding leave 72 px visible while
						// collapsed.
						float result = claimHintView.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(claimHintView) + bottomSheetDialog.PaddingTop;
						behavior.PeekHeight = (int)result;
					}

					var layoutParams = bottomSheetDialog.LayoutParameters;
					layoutParams.Height = height;
					bottomSheetDialog.LayoutParameters = layoutParams;
				}
			}
		}

		private void BottomSheetDialog_OnClick(object sender, EventArgs eventArgs)
		{
			using (BottomSheetBehavior behavior = BottomSheetBehavior.From(bottomSheetDialog))
			{
				// isCollapsed is captured at tap time, and both animation callbacks use it to know
				// which way the toggle is going.
				var isCollapsed = behavior.State == BottomSheetBehavior.StateCollapsed;
				behavior.State = isCollapsed ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
				// Clears any old view animation on the overlay before the new alpha fade starts.
				backgroundViewWatcher.ClearAnimation();
				var alpha = isCollapsed ? 1f : 0f;
				backgroundViewWatcher.Animate()
					.SetInterpolator(new AccelerateDecelerateInterpolator())
					.SetDuration(200)
					.Alpha(alpha)
					.WithStartAction(new ActionRunnable(() =>
					{
						// When expanding, the overlay and web view become visible before the
						// fade-in so it can be seen.
						if (isCollapsed)
						{
							backgroundViewWatcher.Visibility = ViewStates.Visible;
							captureHintWebView.Visibility = ViewStates.Visible;
						}
						else
						{
							// When collapsing, the overlay stops taking taps at once so a second
							// tap during the fade-out cannot toggle again.
							backgroundViewWatcher.Clickable = false;
						}

						var toPropertyValuesHolder = isCollapsed ? 180f : 0f;
						var fromPropertyValuesHolder = isCollapsed ? 0f : 180f;
						// The arguments reach CreateValueAnimator as (from, to), so expanding
						// rotates the chevron 180 to 0 degrees and collapsing 0 to 180, in line
						// with ConfigureState.
						CreateValueAnimator(bottomSheetViewWatcher, toPropertyValuesHolder, fromPropertyValuesHolder).Start();
					}))
					.WithEndAction(new ActionRunnable(() =>
					{
						if (isCollapsed)
						{
							backgroundViewWatcher.Clickable = true;
						}
						else
						{
							// After collapsing, the overlay is removed from layout, while the web
							// view stays Invisible so it keeps its space in the sheet.
							backgroundViewWatcher.Visibility = ViewStates.Gone;
							captureHintWebView.Visibility = ViewStates.Invisible;
						}
						_hintState = isCollapsed ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
						// While expanded the sheet itself ignores taps and only the overlay can
						// collapse it; once collapsed the sheet takes taps again.
						bottomSheetDialog.Clickable = !isCollapsed;
						// The command runs each time an expand finishes, so every opening of the
						// hint is reported.
						if (_hintState == BottomSheetBehavior.StateExpanded)
							ViewModel.CaptureHintTappedCommand.Execute(null);
					}))
					.Start();
			}
		}

		/// <summary>
		/// Builds an unstarted rotation animator of linear speed lasting
		/// _collapseAnimationTimeSpan; the caller starts it.
		/// </summary>
		private ValueAnimator CreateValueAnimator(View view, float fromPropertyValuesHolder, float toPropertyValuesHolder)
		{
			var animation = ObjectAnimator.OfFloat(view, "rotation", new[] { fromPropertyValuesHolder, toPropertyValuesHolder });
			animation.SetDuration((long)_collapseAnimationTimeSpan.TotalMilliseconds);
			animation.SetInterpolator(new LinearInterpolator());
			return animation;
		}

		private void SetUpUI(Bundle savedInstanceState)
		{
			// First() throws if QuestionsAndAnswers is empty; only the first pair is shown.
			var claimHint = ViewModel.QuestionsAndAnswers.First().Question;
			string answer = ViewModel.QuestionsAndAnswers.First().Answer;
			claimHintView.Text = claimHint;
			// The answer is inserted as raw HTML. The asset base URL lets relative references load
			// from app assets, and the base target sends links to the top frame.
			captureHintWebView.LoadDataWithBaseURL("file:///android_asset/", "<head><base target='_top' /><style type=\"text/css\"> body{overflow-wrap: normal;word-wrap: normal; font-size:14px} </style></head><body>" + answer + "</body>", "text/html", "UTF-8", null);
			// A transparent background lets the sheet's own colour show behind the HTML.
			captureHintWebView.SetBackgroundColor(Color.Transparent);
			captureHintWebView.Clickable = false;
			bottomSheetDialog.Clickable = true;
			bottomSheetDialog.Enabled = true;
			captureHintInfoView.Visibility = ViewStates.Gone;
			if (savedInstanceState != null)
			{
				// On recreation the saved state replaces the collapsed default before OnResume
				// calls ConfigureState again.
				_hintState = savedInstanceState.GetInt(HintStateKey);
				ConfigureState();
			}
		}

		/// <summary>
		/// Sets the sheet, overlay, web view and chevron straight to their final state for
		/// _hintState, with none of the toggle's fades.
		/// </summary>
		private void ConfigureState()
		{
			using (BottomSheetBehavior behavior = BottomSheetBehavior.From(bottomSheetDialog))
			{
				behavior.State = _hintState;
			}
			var isCollapsed = _hintState == BottomSheetBehavior.StateCollapsed;
			backgroundViewWatcher.Visibility = isCollapsed ? ViewStates.Gone : ViewStates.Visible;
			backgroundViewWatcher.Alpha = isCollapsed ? 0f : 1f;
			captureHintWebView.Visibility = isCollapsed ? ViewStates.Invisible : ViewStates.Visible;
			bottomSheetViewWatcher.Rotation = isCollapsed ? 180f : 0f;
			// Measuring with zero specs (unspecified) gives the title's natural height even before
			// layout has run.
			claimHintView.Measure(0, 0);
			var height = claimHintView.MeasuredHeight;
			var horizontalMargin = (int)Resources.GetDimension(2131165445);
			var topMargin = (int)Resources.GetDimension(2131165446);
			var bottomMargin = (int)Resources.GetDimension(2131165444);
			var totalBottomSpacing = bottomMargin + height;
			// The bottom padding is the bottom dimension plus the title height, so the form can
			// scroll above the peeking sheet.
			dragView.SetPadding(horizontalMargin, 0, topMargin, totalBottomSpacing);
		}

		/// <summary>
		/// Wraps a managed delegate as a Java Runnable for the animator's start and end actions.
		/// </summary>
		private class ActionRunnable : Java.Lang.Object, Java.Lang.IRunnable
		{
			private readonly Action _action;

			public ActionRunnable(Action action)
			{
				_action = action;
			}

			/// <summary>
			/// Used by the runtime when it rebuilds the peer; _action stays null then, which Run
			/// tolerates.
			/// </summary>
			public ActionRunnable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

			public void Run()
			{
				_action?.Invoke();
			}
		}
	}
}
