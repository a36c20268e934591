/*
 * Shows the first question and answer from a view model as a bottom sheet that the user taps to
 * expand or collapse. OnCreateView finds the views and hooks a one-shot layout handler that sets
 * the sheet's height and collapsed height. OnActivityCreated fills the title and web view and
 * restores the saved state. OnResume wires the tap handlers and applies that state without
 * animation. Each tap flips the sheet, fades the shadow, rotates the arrow, and records the new
 * state in hintState once the fade ends; hintState is what gets saved.
 */
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using System;
using System.Linq;

namespace App.Claims
{
    public class HintBottomSheetFragment : ProviderSearchFragment2
    {
        /// <summary>
        /// Duration of the arrow rotation built by SetPlayPause. The shadow fade in OnHintTapped
        /// uses its own 200 ms.
        /// </summary>
        private static readonly TimeSpan AnimationDuration = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// Bundle key under which hintState is saved and read back in InitializeWebView.
        /// </summary>
        private const string StateKey = "hint.state";

        private ProviderSearchViewModel2 viewModel;

        private WebView questionAnswerWebView;

        private ViewGroup llHintContainer;
        private View vHintArrow;
        private View vHintShadow;

        private ImageView ivBackArrow;
        private TextView tvTitle;

        /// <summary>
        /// Last settled sheet state. It changes only when a tap animation ends or when state is
        /// restored, so a save taken mid-animation stores the previous state.
        /// </summary>
        private int hintState = BottomSheetBehavior.StateCollapsed;

        public HintBottomSheetFragment()
        {
        }

        public HintBottomSheetFragment(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override ProviderSearchViewModel2 ViewModel
        {
            get
            {
                // Resolved on first access with the HintViewModel key and then cached for the
                // fragment's lifetime.
                return this.viewModel ??= ServiceLocator.Current.Resolve<ProviderSearchViewModel2>(ProviderViewModelKey.HintViewModel);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            this.llHintContainer = view.FindViewById<ViewGroup>(Resource.Id.llHintContainer);
            // Runs after layout, when measured sizes exist. OnWebSettingChanged unsubscribes
            // itself on its first call.
            this.llHintContainer.ViewTreeObserver.GlobalLayout += this.OnWebSettingChanged;
            this.vHintArrow = view.FindViewById<View>(Resource.Id.vHintArrow);
            this.vHintShadow = view.FindViewById<View>(Resource.Id.vHintShadow);
            this.ivBackArrow = view.FindViewById<ImageView>(Resource.Id.ivBackArrow);
            this.questionAnswerWebView = view.FindViewById<WebView>(Resource.Id.wvQuestionAnswer);
            this.tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle);

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores the settled state, not the live behavior state, so an unfinished drag is not
            // kept.
            outState.PutInt(StateKey, this.hintState);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            this.InitializeWebView(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Tap handlers exist only between OnResume and OnPause. DisplayHint snaps the sheet
            // back to hintState on every resume.
            this.vHintShadow.Click += this.OnHintTapped;
            this.llHintContainer.Click += this.OnHintTapped;
            this.DisplayHint();
        }

        public override void OnPause()
        {
            this.llHintContainer.Click -= this.OnHintTapped;
            this.vHintShadow.Click -= this.OnHintTapped;

            base.OnPause();
        }

        public override void OnDestroyView()
        {
            // Stops any running shadow fade before the view fields below are cleared.
            this.vHintShadow?.Animate().Cancel();
            this.vHintArrow = null;
            this.vHintShadow = null;
            this.ivBackArrow = null;
            this.questionAnswerWebView = null;
            this.tvTitle = null;
            // Removing an already-removed handler is harmless here, since the layout handler may
            // have unsubscribed itself already.
            this.llHintContainer.ViewTreeObserver.GlobalLayout -= this.OnWebSettingChanged;
            this.llHintContainer = null;

            base.OnDestroyView();
        }

        /// <summary>
        /// Left empty, so validation results are ignored on this screen.
        /// </summary>
        protected override void OnFieldValidated(string propertyName, string error, bool isValid, ref bool handled)
        {
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each field is null-checked because OnDestroyView may already have cleared it.
            // Non-null ones are disposed and then cleared.
            if (this.llHintContainer != null)
            {
                this.llHintContainer.ViewTreeObserver.GlobalLayout -= this.OnWebSettingChanged;
                this.llHintContainer.Dispose();
                this.llHintContainer = null;
            }

            if (this.questionAnswerWebView != null)
            {
                this.questionAnswerWebView.Dispose();
                this.questionAnswerWebView = null;
            }

            if (this.vHintArrow != null)
            {
                this.vHintArrow.Dispose();
                this.vHintArrow = null;
            }

            if (this.vHintShadow != null)
            {
                this.vHintShadow.ClearAnimation();
                this.vHintShadow.Dispose();
                this.vHintShadow = null;
            }

            if (this.ivBackArrow != null)
            {
                this.ivBackArrow.Dispose();
                this.ivBackArrow = null;
            }

            if (this.tvTitle != null)
            {
                this.tvTitle.Dispose();
                this.tvTitle = null;
            }

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Sizes the sheet once: it becomes three quarters of the fragment's height and collapses
        /// down to the title row.
        /// </summary>
        private void OnWebSettingChanged(object sender, EventArgs e)
        {
            if (this.llHintContainer == null)
            {
                return;
            }

            // Unsubscribes first, so later layout passes never resize the sheet again.
            this.llHintContainer.ViewTreeObserver.GlobalLayout -= this.OnWebSettingChanged;
            if (this.View != null)
            {
                // Integer division runs before the multiply. A height of 1000 or 1001 gives 250 ×
                // 3 = 750.
                var height = this.View.MeasuredHeight / 4 * 3;
                using (var bsb = BottomSheetBehavior.From(this.llHintContainer))
                {
                    // Collapsed height is the title row plus its bottom margin plus the
                    // container's top padding, for example 60 + 16 + 24 = 100 px.
                    var desireHeight = tvTitle.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(tvTitle)
                        + this.llHintContainer.PaddingTop;

                    bsb.PeekHeight = (int)desireHeight;

                    // Bottom padding equal to the collapsed height lets the list's last rows
                    // scroll clear of the collapsed sheet.
                    this.View.FindViewById<RecyclerView>(Resource.Id.rvQa).SetPadding(0, 0, 0, (int)desireHeight);
                }

                // The changed height takes effect only when the layout parameters are assigned
                // back.
                var layoutParams = this.llHintContainer.LayoutParameters;
                layoutParams.Height = height;
                this.llHintContainer.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// Flips the sheet between expanded and collapsed and animates the shadow and arrow to
        /// match.
        /// </summary>
        private void OnHintTapped(object sender, EventArgs eventArgs)
        {
            using var bsb = BottomSheetBehavior.From(this.llHintContainer);
            // Only the collapsed state leads to expanding. Expanded, dragging or settling all lead
            // to collapsing.
            var desiredExpand = bsb.State == BottomSheetBehavior.StateCollapsed;

            bsb.State = desiredExpand ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

            // Stops any earlier fade, so two quick taps do not run competing animations.
            this.vHintShadow.ClearAnimation();
            var targetAlpha = desiredExpand ? 1f : 0f;

            this.vHintShadow.Animate()
                .SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator())
                .SetDuration(200)
                .Alpha(targetAlpha)
                .WithStartAction(new Java.Lang.Runnable(
                    () =>
                    {
                        // When expanding, the shadow and answer become visible before the fade-in
                        // starts. When collapsing, the shadow stops taking clicks at once, which
                        // blocks a second toggle during the fade-out.
                        if (desiredExpand)
                        {
                            this.vHintShadow.Visibility = ViewStates.Visible;
                            this.questionAnswerWebView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            this.vHintShadow.Clickable = false;
                        }

                        // The arrow turns from 180° to 0° on expand and from 0° to 180° on
                        // collapse. These match the rotations DisplayHint sets without animation.
                        var from = desiredExpand ? 180f : 0f;
                        var to = desiredExpand ? 0f : 180f;
                        this.SetPlayPause(this.vHintArrow, from, to).Start();
                    }))
                .WithEndAction(new Java.Lang.Runnable(
                    () =>
                    {
                        // The end action can fire after the view was torn down and the fields
                        // nulled. In that case nothing is touched and hintState stays unchanged.
                        if (this.vHintShadow == null || this.questionAnswerWebView == null || this.llHintContainer == null)
                        {
                            return;
                        }

                        if (desiredExpand)
                        {
                            this.vHintShadow.Clickable = true;
                            // The tap command runs only after an expand finishes, not on a
                            // collapse.
                            this.ViewModel.CaptureHintTappedCommand.Execute(null);
                        }
                        else
                        {
                            this.vHintShadow.Visibility = ViewStates.Gone;
                            this.questionAnswerWebView.Visibility = ViewStates.Invisible;
                        }

                        // While expanded, the container ignores clicks, so the sheet is closed by
                        // tapping the shadow instead.
                        this.hintState = desiredExpand ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                        this.llHintContainer.Clickable = !desiredExpand;
                    }))
                .Start();
        }

        /// <summary>
        /// Fills the title and answer from the first question-and-answer entry, colors the shadow,
        /// and reapplies any saved state.
        /// </summary>
        private void InitializeWebView(Bundle savedInstanceState)
        {
            var viewModel = this.ViewModel;
            if (viewModel != null)
            {
                // QuestionsAndAnswers must hold at least one entry, because First throws on an
                // empty sequence.
                var first = viewModel.QuestionsAndAnswers.First().Question;

                var answer = viewModel.QuestionsAndAnswers.First().Answer;

                this.questionAnswerWebView.SetBackgroundColor(Color.Transparent);
                this.questionAnswerWebView.Clickable = false;
                this.llHintContainer.Enabled = true;
                this.llHintContainer.Clickable = true;
                this.tvTitle.Text = first;
                // The answer markup is wrapped in a page that sets the viewport, font and text
                // color. The base URL is empty and the encoding comes from a resource string.
                this.questionAnswerWebView.LoadDataWithBaseURL(
                    string.Empty, 
                    "<!DOCTYPE html><html lang=\"en-EN\"><head><meta name =\"viewport\" content = \"initial-scale=1.0\" ><style type=\"text/css\">body{font-size:1.2em;font-weight:lighter; font-family: Arial, Verdana; color: #323232;}@font-face{font-family:Arial;src:url(file:///android_res/font/arial_regular_nunitosans_bold.ttf); font-family:Verdana;src:url(file:///android_res/font/courier_new_normal_nunitosans_lite.ttf);}</style></head><body>" + answer + "</body></html>", 
                    "text/html", 
                    ResourceStrings.GetString(27254), 
                    null);

                var activeColor = new Android.Graphics.Color(
                    ContextCompat.GetColor(
                        this.Activity,
                        Resource.Color.brand_purple));
                this.vHintShadow.SetBackgroundColor(activeColor);
            }

            // Restores the saved state and applies it at once. OnResume will later apply it again.
            if (savedInstanceState != null)
            {
                this.hintState = savedInstanceState.GetInt(StateKey);
                this.DisplayHint();
            }
        }

        /// <summary>
        /// Puts the sheet, shadow, answer view and arrow straight into the state held in hintState,
        /// with no animation.
        /// </summary>
        private void DisplayHint()
        {
            using var bsb = BottomSheetBehavior.From(this.llHintContainer);
            bsb.State = this.hintState;

            var collapsed = this.hintState == BottomSheetBehavior.StateCollapsed;

            this.vHintShadow.Visibility = collapsed ? ViewStates.Gone : ViewStates.Visible;
            this.vHintShadow.Alpha = collapsed ? 0f : 1f;
            this.questionAnswerWebView.Visibility = collapsed ? ViewStates.Invisible : ViewStates.Visible;
            this.vHintArrow.Rotation = collapsed ? 180f : 0f;
        }

        /// <summary>
        /// Returns the rotation animator without starting it, so the caller decides when it runs.
        /// </summary>
        private ValueAnimator SetPlayPause(View view, float from, float to)
        {
            var playPause = ObjectAnimator.OfFloat(view, "rotation", from, to);
            playPause.SetDuration((long)AnimationDuration.TotalMilliseconds);
            playPause.SetInterpolator(new Android.Views.Animations.LinearInterpolator());

            return playPause;
        }
    }
}
