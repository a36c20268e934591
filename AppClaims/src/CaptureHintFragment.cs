/*
 * Hosts a collapsible hint panel above a provider list: a bottom sheet whose title shows the first
 * question from the view model and whose web view shows its answer. OnCreateView looks up the
 * child views and hooks a one-time layout callback that sizes the sheet from the measured title.
 * OnActivityCreated then fills in the content and, on recreation, reapplies the saved sheet state.
 * Taps on the header or the sheet toggle it between collapsed and expanded with a fade and a
 * chevron rotation, and the final state is kept in bottomSheetState for saving and for OnResume.
 * View references are nulled when the view is destroyed and disposed in ReleaseAndroidReferences.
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
using static System.Linq.Enumerable;

namespace App.Claims
{
    public class CaptureHintFragment : ProviderSearchFragment2
    {
        private const string HintStateKey = "hint.state";
        private ProviderSearchViewModel2 viewModel;
        private Android.Webkit.WebView webView;
        private Android.Views.ViewGroup captureHints;
        private Android.Views.View dragHandle;
        private Android.Views.View header;
        private Android.Widget.ImageView dropdownIcon;
        private Android.Widget.TextView titleTextView;
        /// <summary>
        /// The last settled sheet state. It is written only when a toggle animation ends or when
        /// read from the saved bundle, and RestoreBottomSheetState pushes it back to the sheet.
        /// </summary>
        private int bottomSheetState = BottomSheetBehavior.StateCollapsed;

        private static readonly TimeSpan RotationDuration = TimeSpan.FromMilliseconds(400);
        public CaptureHintFragment()
        {
        }

        public CaptureHintFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Resolved once from the shared lifetime scope and then cached, so later reads return the
        /// same instance.
        /// </summary>
        protected override ProviderSearchViewModel2 ViewModel => viewModel ??= ViewModelLocator.Instance.Resolve<ProviderSearchViewModel2>(LifetimeScopeHolder.LifetimeScope);

        public override Android.Views.View OnCreateView(
            LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View? view = base.OnCreateView(inflater, container, savedInstanceState)!;

            titleTextView = view.FindViewById<TextView>(Resource.Id.expandable_popup_container_title);

            webView = view.FindViewById<WebView>(Resource.Id.expandable_popup_container_message);

            captureHints = view.FindViewById<Android.Views.ViewGroup>(Resource.Id.expandable_popup_container);

            // Sizing needs measured heights, which exist only after layout. OnGlobalLayout
            // detaches itself on its first call, so the sizing runs once.
            captureHints.ViewTreeObserver.GlobalLayout += OnGlobalLayout;

            dragHandle = view.FindViewById<Android.Views.View>(Resource.Id.expandable_popup_container_chevron);

            dropdownIcon = view.FindViewById<ImageView>(Resource.Id.expandable_popup_container_image);

            header = view.FindViewById<Android.Views.View>(Resource.Id.dimming_overlay);

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Persists the state of the last finished toggle. If a toggle is still animating, its
            // starting state is what gets saved.
            outState.PutInt(StringTable3.Get(2884), bottomSheetState);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            InitData(savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and removed in OnPause, so repeated resume and pause
            // cycles never stack duplicate subscriptions.
            header.Click += OnHeaderClick;
            captureHints.Click += OnHeaderClick;
            // Reapplies the stored state to the sheet and to the header, answer and chevron each
            // time the fragment resumes.
            RestoreBottomSheetState();
        }

        public override void OnPause()
        {
            captureHints.Click -= OnHeaderClick;
            header.Click -= OnHeaderClick;
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            // Cancelled before the fields are cleared because the animation's end action reads
            // header, webView and captureHints.
            header?.Animate().Cancel();
            dragHandle = null;
            header = null;
            dropdownIcon = null;
            webView = null;
            titleTextView = null;
            captureHints.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
            captureHints = null;
            base.OnDestroyView();
        }

        protected override void OnFieldValidated(
            string fieldName, string value, bool isValid, ref bool handled)
        {
            // no op
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each view is unhooked and disposed only if still held, so fields already cleared by
            // OnDestroyView are skipped.
            if (captureHints is not null)
            {
                captureHints.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;
                captureHints.Dispose();
                captureHints = null;
            }

            if (webView is not null)
            {
                webView.Dispose();
                webView = null;
            }

            if (dragHandle is not null)
            {
                dragHandle.Dispose();
                dragHandle = null;
            }

            if (header is not null)
            {
                header.ClearAnimation();
                header.Dispose();
                header = null;
            }

            if (dropdownIcon is not null)
            {
                dropdownIcon.Dispose();
                dropdownIcon = null;
            }

            if (titleTextView is not null)
            {
                titleTextView.Dispose();
                titleTextView = null;
            }

            base.ReleaseAndroidReferences();
        }

        private void OnGlobalLayout(object? sender, EventArgs? e)
        {
            if (captureHints is null)
            {
                return;
            }

            captureHints.ViewTreeObserver.GlobalLayout -= OnGlobalLayout;

            if (View is not null)
            {
                // The integer division happens first. A 1000 px root gives 1000 / 4 = 250, times 3
                // = 750 px, and a 1002 px root also gives 750.
                var halfHeight = View.MeasuredHeight / 4 * 3;

                using (var parentBehaviour = BottomSheetBehavior.From(captureHints))
                {
                    // The peek height is what stays visible when the sheet is collapsed: the
                    // title, its bottom margin and the sheet's top padding, for example 48 + 8 +
                    // 16 = 72 px.
                    var height = titleTextView.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(titleTextView) + captureHints.PaddingTop;
                    parentBehaviour.PeekHeight = (int)height;
                    // The list gets bottom padding equal to the peek height so its last rows can
                    // scroll clear of the collapsed sheet.
                    View.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.provider_listview)!.SetPadding(0, 0, 0, (int)height);
                }

                var layoutParameters = captureHints.LayoutParameters;
                layoutParameters.Height = halfHeight;
                captureHints.LayoutParameters = layoutParameters;
            }
        }

        private void OnHeaderClick(object? sender, EventArgs? e)
        {
            using var parentBehaviour = BottomSheetBehavior.From(captureHints);
            // Any state other than collapsed, including expanded or mid-drag, counts as open, so
            // the tap collapses the sheet.
            var mustExpand = parentBehaviour.State == BottomSheetBehavior.StateCollapsed;
            parentBehaviour.State = mustExpand ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

            header.ClearAnimation();
            var alphaTo = mustExpand ? 1f : 0;

            header.Animate()
                .SetInterpolator(new AccelerateDecelerateInterpolator())
                .SetDuration(200)
                .Alpha(alphaTo)
                .WithStartAction(
                    new Java.Lang.Runnable(
                        () =>
                        {
                            // When expanding, the header and answer are made visible before the
                            // fade-in so the alpha change can be seen. When collapsing, header
                            // taps are only disabled here, and hiding waits for the fade-out to
                            // finish.
                            if (mustExpand)
                            {
                                header.Visibility = ViewStates.Visible;
                                webView.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                header.Clickable = false;
                            }

                            // The chevron turns from 180 to 0 degrees when expanding and back when
                            // collapsing. It runs for RotationDuration (400 ms), twice as long as
                            // the 200 ms fade.
                            var rotationFrom = mustExpand ? 180 : 0;
                            var rotationTo = mustExpand ? 0 : 180;
                            var animationDropdown = AnimateRotation(dragHandle, rotationFrom, rotationTo);
                            animationDropdown.Start();
                        }))
                .WithEndAction(
                    new Java.Lang.Runnable(
                        () =>
                        {
                            if (mustExpand)
                            {
                                header.Clickable = true;
                                // The tap command fires only after an expand animation completes,
                                // never on collapse.
                                ViewModel.CaptureHintTappedCommand.Execute(default);
                            }
                            else
                            {
                                header.Visibility = ViewStates.Gone;
                                webView.Visibility = ViewStates.Invisible;
                            }

                            // State is recorded only here, so bottomSheetState lags behind the
                            // sheet until the fade ends. While the sheet is expanded it stops
                            // taking clicks, which leaves the header as the only toggle target.
                            bottomSheetState = mustExpand ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                            captureHints.Clickable = !mustExpand;
                        }))
                .Start();
        }

        private void InitData(Bundle? savedInstanceState)
        {
            if (ViewModel is not null)
            {
                // First throws if QuestionsAndAnswers is empty, and only the first pair is ever
                // shown.
                var questionAndAnswer = ViewModel.QuestionsAndAnswers.First();

                var question = questionAndAnswer.Question;

                var answer = questionAndAnswer.Answer;

                // The answer is wrapped between two fixed strings to form the page the web view
                // loads.
                webView.LoadDataWithBaseURL(
                    StringTable3.Get(2897),
                    StringTable3.Get(2819) + answer + StringTable3.Get(2833),
                    StringTable3.Get(2727),
                    StringTable3.Get(2738),
                    default);
                webView.SetBackgroundColor(Color.Transparent);
                webView.Clickable = false;

                titleTextView.Text = question;

                header.SetBackgroundColor(new Color(ContextCompat.GetColor(Activity, 2131100715)));
                captureHints.Clickable = true;
                captureHints.Enabled = true;
            }

            if (savedInstanceState != null)
            {
                bottomSheetState = savedInstanceState.GetInt(StringTable3.Get(2740));
                // Applied at once here, and OnResume applies the same state again.
                RestoreBottomSheetState();
            }
        }

        private void RestoreBottomSheetState()
        {
            using (var parentBehaviour = BottomSheetBehavior.From(captureHints))
            {
                parentBehaviour.State = bottomSheetState;
            }

            // This flag is true when the stored state is collapsed. In that case the header is
            // hidden and transparent, the answer is invisible and the chevron sits at 180 degrees,
            // matching the end of a collapse animation. Any other stored state gets the expanded
            // look.
            var isExpanded = bottomSheetState == BottomSheetBehavior.StateCollapsed;

            header.Visibility = isExpanded ? ViewStates.Gone : ViewStates.Visible;
            header.Alpha = isExpanded ? 0 : 1;
            webView.Visibility = isExpanded ? ViewStates.Invisible : ViewStates.Visible;
            dragHandle.Rotation = isExpanded ? 180 : 0;
        }

        private ValueAnimator AnimateRotation(Android.Views.View target, float from, float to)
        {
            // Returns the animator without starting it, so the caller decides when it runs. Linear
            // interpolation gives a constant turning speed.
            var objectAnimator = ObjectAnimator.OfFloat(target, StringTable3.Get(2706), from, to);
            objectAnimator.SetDuration((long)RotationDuration.TotalMilliseconds);
            objectAnimator.SetInterpolator(new LinearInterpolator());
            return objectAnimator;
        }
    }
}
