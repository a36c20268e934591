/*
 * Shows a list of provider search results under a bottom sheet hint. The collapsed sheet shows the
 * first question, and the expanded sheet shows its answer in a web view. OnCreateView finds the
 * views and subscribes a layout listener that sizes the sheet once. OnActivityCreated wires the
 * view model and result adapter, fills the hint and restores the saved sheet state. Clicks on the
 * sheet or the close item, attached in OnResume and detached in OnPause, toggle the sheet and
 * animate the close item and arrow. bottomSheetState records the outcome so it can be saved across
 * rotation and reapplied on resume; the search mode lives in a static field shared by every
 * instance.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using Android.Animation;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Webkit;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.RecyclerView.Widget;
    using Bravavel.Mobile.MyBravavel.Droid;
    using Google.Android.Material.BottomSheet;
    using Java.Lang;

    /// <summary>
    /// The referring provider search fragment with a collapsible hint.
    /// </summary>
    public class HintFragment2 : ViewModelFragment3<ReferringProviderSearchViewModel>
    {
        /// <summary>
        /// The key of the hint state for when the orientation changes.
        /// </summary>
        private const string HintStateKey = "hint.state";

        /// <summary>
        /// The search mode.
        /// </summary>
        private static SearchMode2 lastSearchMode = SearchMode2.Providers;

        /// <summary>
        /// Animation time span.
        /// </summary>
        private static readonly TimeSpan AnimationDuration = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// The search result recycler view.
        /// </summary>
        private RecyclerView searchResultsRecyclerView;

        /// <summary>
        /// The adapter.
        /// </summary>
        private RecyclerView.Adapter adapter;

        /// <summary>
        /// The web view.
        /// </summary>
        private WebView hintWebView;

        /// <summary>
        /// The bottom sheet.
        /// </summary>
        private ViewGroup bottomSheet;

        /// <summary>
        /// The arrow.
        /// </summary>
        private View arrow;

        /// <summary>
        /// The close action.
        /// </summary>
        private View closeView;

        /// <summary>
        /// The tab icon.
        /// </summary>
        private ImageView tabIcon;

        /// <summary>
        /// The hint message.
        /// </summary>
        private TextView hintMessage;

        /// <summary>
        /// The info icon.
        /// </summary>
        private ImageView infoIcon;

        /// <summary>
        /// The bottom sheet state.
        /// </summary>
        private int bottomSheetState = BottomSheetBehavior.StateCollapsed;

        /// <summary>
        /// Initializes a new instance of the <see cref="HintFragment2"/> class.
        /// </summary>
        public HintFragment2() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HintFragment2"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The handle ownership.</param>
        public HintFragment2(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
              : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.ScreenName = StringTable.Text033;
            var view = inflater.Inflate(Resource.Layout.find_a_provider_tab, container, false);
            this.searchResultsRecyclerView = view?.FindViewById<RecyclerView>(Resource.Id.rvSearchResults);
            this.bottomSheet = view.FindViewById<ViewGroup>(Resource.Id.clHint);
            // The sheet and result list can only be sized after layout has measured them, so this
            // listener waits for the first global layout pass and then removes itself.
            this.bottomSheet.ViewTreeObserver.GlobalLayout += this.OnBottomSheetGlobalLayout;
            this.arrow = view.FindViewById<View>(Resource.Id.tabArrow);
            this.closeView = view.FindViewById<View>(Resource.Id.bgHintClose);
            this.tabIcon = view.FindViewById<ImageView>(Resource.Id.imgTabIcon);
            this.hintWebView = view.FindViewById<WebView>(Resource.Id.wvHint);
            this.hintMessage = view.FindViewById<TextView>(Resource.Id.tvHint);
            this.infoIcon = view.FindViewById<ImageView>(Resource.Id.imgTabInfo);
            // The result list gets its layout manager and adapter later, in OnActivityCreated,
            // because the adapter needs the view model and the activity.
            this.infoIcon.SetImageResource(Resource.Drawable.ic_information_small);
            return view;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The claim flow is handed to the view model before the search state is updated and
            // previous providers are loaded, so both steps can use it.
            this.ViewModel.ClaimFlow = this.ClaimFlowName;
            this.ViewModel.UpdateSearchState();
            this.ViewModel.DoLoadPreviousProvidersCommand.Execute(null);
            this.SearchPrompt = this.GetString(Resource.String.ask_for_covered_location_to_search);
            this.adapter = new ReferringProviderAdapter2(this.ViewModel, this.Activity);
            this.searchResultsRecyclerView.HasFixedSize = false;
            this.searchResultsRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            this.searchResultsRecyclerView.SetAdapter(this.adapter);
            this.adapter.NotifyDataSetChanged();
            // Restores the mode that OnSaveInstanceState put in the static field, so a recreated
            // fragment reopens on the same search mode; before any save it is Providers.
            this.ViewModel.SearchMode = lastSearchMode;
            // Runs after the view model is set up, because it reads the first question and answer
            // and may reapply the saved sheet state.
            this.SetupHintContent(savedInstanceState);
        }

        /// <inheritdoc/>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The search mode goes to a static field rather than the bundle, so it also carries
            // over to a newly created instance of this fragment.
            lastSearchMode = this.ViewModel.SearchMode;
            // Holds the last state stored by a completed toggle animation; a save made during a
            // running animation keeps the state from before the click.
            outState.PutInt(HintStateKey, this.bottomSheetState);
        }

        /// <inheritdoc/>
        public override void OnDestroyView()
        {
            // Stops any running fade on the close item before its field is cleared.
            this.closeView?.Animate().Cancel();
            this.searchResultsRecyclerView = null;
            this.arrow = null;
            this.closeView = null;
            this.tabIcon = null;
            this.hintWebView = null;
            this.hintMessage = null;
            // The layout listener is removed before the field is cleared, so it cannot run against
            // a view that is no longer held.
            this.bottomSheet.ViewTreeObserver.GlobalLayout -= this.OnBottomSheetGlobalLayout;
            this.bottomSheet = null;
            this.infoIcon = null;
            base.OnDestroyView();
        }

        /// <inheritdoc/>
        public override void OnDestroy()
        {
            this.ViewModel.IsActive = false;
            base.OnDestroy();
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // The handlers are added here and removed in OnPause, so each resume and pause pair
            // adds exactly one subscription per view and clicks never toggle twice.
            this.closeView.Click += this.OnToggleClicked;
            this.bottomSheet.Click += this.OnToggleClicked;
            // Brings the sheet, close item, web view and arrow back in line with the stored state
            // each time the fragment becomes visible.
            this.ApplyBottomSheetState();
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            this.bottomSheet.Click -= this.OnToggleClicked;
            this.closeView.Click -= this.OnToggleClicked;
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Each change of IsBusy triggers ScrollResultsToTop, so an updated result list starts
            // again at its first item.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsBusy, BindingMode.OneWay, false, false).OnTrigger(this.ScrollResultsToTop));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string fieldName, string message, bool isValid, ref bool handled)
        {
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // Each field is checked for null because OnDestroyView may already have cleared it.
            if (this.searchResultsRecyclerView != null)
            {
                // The adapter is detached from the list before either of them is disposed.
                this.searchResultsRecyclerView.SetAdapter(null);
                this.searchResultsRecyclerView.Dispose();
                this.searchResultsRecyclerView = null;
            }

            if (this.adapter != null)
            {
                this.adapter.Dispose();
                this.adapter = null;
            }

            if (this.bottomSheet != null)
            {
                this.bottomSheet.ViewTreeObserver.GlobalLayout -= this.OnBottomSheetGlobalLayout;
                this.bottomSheet.Dispose();
                this.bottomSheet = null;
            }

            if (this.hintWebView != null)
            {
                this.hintWebView.Dispose();
                this.hintWebView = null;
            }

            if (this.arrow != null)
            {
                this.arrow.Dispose();
                this.arrow = null;
            }

            if (this.closeView != null)
            {
                this.closeView.Animate().Cancel();
                this.closeView.Dispose();
                this.closeView = null;
            }

            if (this.tabIcon != null)
            {
                this.tabIcon.Dispose();
                this.tabIcon = null;
            }

            if (this.hintWebView != null)
            {
                this.hintWebView.SetWebViewClient(null);
                this.hintWebView.SetWebChromeClient(null);
                this.hintWebView.Dispose();
                this.hintWebView = null;
            }

            if (this.hintMessage != null)
            {
                this.hintMessage.Dispose();
                this.hintMessage = null;
            }

            if (this.infoIcon != null)
            {
                this.infoIcon.Dispose();
                this.infoIcon = null;
            }
        }

        /// <summary>
        /// Update the view port dimensions.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBottomSheetGlobalLayout(object sender, System.EventArgs e)
        {
            if (this.bottomSheet == null)
            {
                return;
            }

            // Unsubscribing at once limits the sizing to the first layout pass; later layouts
            // leave the sheet and padding as they are.
            this.bottomSheet.ViewTreeObserver.GlobalLayout -= this.OnBottomSheetGlobalLayout;

            if (this.View != null)
            {
                // Integer division runs before the multiplication, so a measured height of 1001
                // gives 1001 / 4 = 250, then 750 for the expanded sheet.
                var peekHeight = this.View.MeasuredHeight / 4 * 3;
                using (var bottomSheetBehaviour = BottomSheetBehavior.From(this.bottomSheet))
                {
                    // The collapsed sheet shows just the question text plus its bottom margin and
                    // the sheet's top padding. For example, 60 + 8 + 12 gives a peek height of 80.
                    var height = this.hintMessage.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(this.hintMessage) + this.bottomSheet.PaddingTop;
                    // The result list gets the same bottom padding as the peek height, so its last
                    // items can scroll above the collapsed sheet instead of ending up behind it.
                    this.View.FindViewById<RecyclerView>(Resource.Id.rvSearchResults).SetPadding(0, 0, 0, (int)height);
                    bottomSheetBehaviour.PeekHeight = (int)height;
                }

                var layoutParams = this.bottomSheet.LayoutParameters;
                // Fixes the sheet's full height to three quarters of the fragment's height, which
                // is how far it opens when expanded.
                layoutParams.Height = peekHeight;
                this.bottomSheet.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// Toggles the hint when the sheet or the close item is clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnToggleClicked(object sender, System.EventArgs e)
        {
            using (var bottomSheetBehaviour = BottomSheetBehavior.From(this.bottomSheet))
            {
                // isExpanded is true when the sheet is collapsed at the moment of the click, so
                // here it means the click is opening the sheet.
                var isExpanded = bottomSheetBehaviour.State == BottomSheetBehavior.StateCollapsed;

                bottomSheetBehaviour.State = isExpanded ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;

                this.closeView.ClearAnimation();

                // The close item fades in to full alpha when the sheet opens and fades out to zero
                // when it closes, over 200 ms.
                var targetAlpha = isExpanded ? 1 : 0;

                // Animate the close item
                this.closeView.Animate()
                    .SetInterpolator(new AccelerateDecelerateInterpolator())
                    .SetDuration(200)
                    .Alpha(targetAlpha)
                    .WithStartAction(new Runnable(() =>
                    {
                        // On opening, the close item and answer must be visible before the fade
                        // starts, or the fade-in would not be seen. On closing, the close item
                        // stops taking clicks at once, so it cannot toggle again while it fades.
                        if (isExpanded)
                        {
                            this.closeView.Visibility = ViewStates.Visible;
                            this.hintWebView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            this.closeView.Clickable = false;
                        }

                        // Animate down or up arrow
                        var start = isExpanded ? 180f : 0f;
                        var end = isExpanded ? 0f : 180f;
                        // The arrow turns from 180 to 0 degrees on opening and back on closing,
                        // over the 400 ms of AnimationDuration; these end angles match the ones
                        // ApplyBottomSheetState sets.
                        this.CreateRotationAnimator(this.arrow, start, end).Start();
                    }))
                    .WithEndAction(new Runnable(() =>
                    {
                        if (isExpanded)
                        {
                            // The close item takes clicks again only after it has fully faded in.
                            // Each completed opening also reports the hint tap through the view
                            // model.
                            this.closeView.Clickable = true;
                            this.ViewModel.CaptureHintTappedCommand.Execute(null);
                        }
                        else
                        {
                            // Hiding the close item and answer waits until the fade-out ends, so
                            // the fade stays visible.
                            this.closeView.Visibility = ViewStates.Gone;
                            this.hintWebView.Visibility = ViewStates.Invisible;
                        }

                        // The state is stored only when the animation finishes, so
                        // OnSaveInstanceState and ApplyBottomSheetState see the finished state.
                        this.bottomSheetState = isExpanded ? BottomSheetBehavior.StateExpanded : BottomSheetBehavior.StateCollapsed;
                        // The sheet itself takes clicks only while collapsed; once it is open,
                        // only the close item closes it.
                        this.bottomSheet.Clickable = !isExpanded;
                    })).Start();
            }
        }

        /// <summary>
        /// Setup the hint content view.
        /// </summary>
        /// <param name="savedInstanceState">The saved instance state.</param>
        private void SetupHintContent(Bundle savedInstanceState)
        {
            if (this.ViewModel != null)
            {
                // Only the first question and answer pair is shown. First throws if
                // QuestionsAndAnswers is empty.
                var question = this.ViewModel.QuestionsAndAnswers.First().Question;

                var answer = this.ViewModel.QuestionsAndAnswers.First().Answer;

                var backgroundColor = new Color(ContextCompat.GetColor(this.Activity, Resource.Color.blue_4));

                this.closeView.SetBackgroundColor(backgroundColor);

                this.bottomSheet.Enabled = true;
                this.hintMessage.Text = question;
                // The answer is inserted as HTML inside a body with inline text styles and loaded
                // against a base URL taken from resources.
                this.hintWebView.LoadDataWithBaseURL(this.GetString(Resource.String.dummy_base_url), $"<body style=\"color:#757575;background-color:#fff;line-height:1.75;font-size:16px;font-family:Muller\">{answer}</body>", "text/html", "utf-8", null);
                // A transparent web view lets the sheet's own background show behind the answer.
                this.hintWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                this.hintWebView.Clickable = false;

                this.bottomSheet.Clickable = true;
            }

            // A saved bundle exists only when the fragment is recreated. The sheet state from
            // before that is restored here; otherwise the field keeps its collapsed default.
            if (savedInstanceState != null)
            {
                this.bottomSheetState = savedInstanceState.GetInt(HintStateKey);
                this.ApplyBottomSheetState();
            }
        }

        /// <summary>
        /// Applies the stored state to the bottom sheet and its elements.
        /// </summary>
        private void ApplyBottomSheetState()
        {
            using (var bottomSheetBehaviour = BottomSheetBehavior.From(this.bottomSheet))
            {
                // Sets the sheet state directly, without animation. The close item, web view and
                // arrow are then set to the matching end values the toggle animation would reach.
                bottomSheetBehaviour.State = this.bottomSheetState;
            }

            // Any state other than collapsed, such as expanded, shows the close item and answer
            // with the arrow at 0 degrees.
            var isCollapsed = this.bottomSheetState == BottomSheetBehavior.StateCollapsed;

            // set the close element's visibility and alpha
            this.closeView.Visibility = isCollapsed ? ViewStates.Gone : ViewStates.Visible;
            this.closeView.Alpha = isCollapsed ? 0.0f : 1.0f;

            // set the webview visibility
            this.hintWebView.Visibility = isCollapsed ? ViewStates.Invisible : ViewStates.Visible;

            // set the down arrow rotation
            this.arrow.Rotation = isCollapsed ? 180f : 0f;
        }

        /// <summary>
        /// Returns a new rotation animator.
        /// </summary>
        /// <param name="view">The view to rotate.</param>
        /// <param name="start">The start angle.</param>
        /// <param name="end">The end angle.</param>
        /// <returns>A new <see cref="ObjectAnimator"/>.</returns>
        private ValueAnimator CreateRotationAnimator(View view, float start, float end)
        {
            // Animates the view's "rotation" property by name, in degrees, from start to end at a
            // constant rate.
            var animator = ObjectAnimator.OfFloat(view, "rotation", start, end);
            animator.SetDuration((long)AnimationDuration.TotalMilliseconds);
            animator.SetInterpolator(new LinearInterpolator());
            return animator;
        }

        /// <summary>
        /// Move search recycler view to the top when the search results update.
        /// </summary>
        private void ScrollResultsToTop()
        {
            // Called by the IsBusy binding set up in AttachBindings.
            this.searchResultsRecyclerView.ScrollToPosition(0);
        }
    }
}
