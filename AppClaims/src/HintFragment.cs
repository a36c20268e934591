/*
 * Shows the referring-provider step of a claim: a list of providers fed by the view model, with a
 * bottom-sheet hint at the bottom of the screen that holds one question and its answer.
 * OnCreateView finds the views, and OnActivityCreated wires the list, restores the search mode and
 * fills the hint. The collapsed or expanded state of the sheet is kept in sheetState, which is
 * changed by taps and saved with the instance state. ApplySheetState then redraws the sheet from
 * that field on resume or restore. The other lifecycle overrides add and remove event handlers in
 * matching pairs, and release the Java-backed views when the view or fragment is torn down.
 */
namespace App.Claims;

public class HintFragment : FormStepFragment<ReferringProviderViewModel>
{
    private const string HintStateKey = "hint.state";

    /// <summary>
    /// Last settled bottom-sheet state; it starts collapsed, is updated when a toggle animation
    /// ends, and is written to and read from the saved bundle.
    /// </summary>
    private int sheetState = Google.Android.Material.BottomSheet.BottomSheetBehavior.StateCollapsed;
    /// <summary>
    /// Static, so the search mode taken from the view model in OnSaveInstanceState carries over to
    /// every later instance of this fragment in the same process, not just a recreated one.
    /// </summary>
    private static ProviderSearchKind searchKind = ProviderSearchKind.Second;
    /// <summary>
    /// Length of the chevron rotation; the overlay fade that runs with it takes 200 ms, so the
    /// arrow keeps turning after the fade ends.
    /// </summary>
    private static readonly System.TimeSpan RotationDuration = System.TimeSpan.FromMilliseconds(400);
    private AndroidX.RecyclerView.Widget.RecyclerView? recyclerView;
    private AndroidX.RecyclerView.Widget.RecyclerView.Adapter? adapter;
    private Android.Webkit.WebView? answerWebView;
    private Android.Views.ViewGroup? hintSheet;
    private Android.Views.View? arrowView;
    private Android.Views.View? overlayView;
    private Android.Widget.ImageView? hintIcon;
    private Android.Widget.TextView? questionText;
    private Android.Widget.ImageView? headerImage;

    public HintFragment()
    {
    }

    /// <summary>
    /// Runtime constructor that wraps an existing Java instance instead of creating a new one.
    /// </summary>
    public HintFragment(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup? container, Android.OS.Bundle? savedInstanceState)
    {
        ScreenName = StringTable2.Text033;
        var view = inflater.Inflate(
            Resource.Layout.ReferringProviderStepLayout,
            container,
            false);

        recyclerView = view?.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(
            Resource.Id.provider_listview);
        hintSheet = view!.FindViewById<Android.Views.ViewGroup>(
            Resource.Id.expandable_popup_container);
        // Sizing needs measured heights, so it waits for the first layout pass; the handler
        // unsubscribes itself after it runs.
        hintSheet!.ViewTreeObserver!.GlobalLayout += this.OnHintSheetGlobalLayout;
        arrowView = view.FindViewById<Android.Views.View>(
            Resource.Id.expandable_popup_container_chevron);
        overlayView = view.FindViewById<Android.Views.View>(
            Resource.Id.dimming_overlay);
        hintIcon = view.FindViewById<Android.Widget.ImageView>(
            Resource.Id.expandable_popup_container_image);
        answerWebView = view.FindViewById<Android.Webkit.WebView>(
            Resource.Id.expandable_popup_container_message);
        questionText = view.FindViewById<Android.Widget.TextView>(
            Resource.Id.expandable_popup_container_title);
        headerImage = view.FindViewById<Android.Widget.ImageView>(
            Resource.Id.image_help);
        headerImage?.SetImageResource(Resource.Drawable.ic_question);

        return view!;
    }

    public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);
        // The flow must be set before the refresh and the load of previous providers, which run
        // right after it on the same view model.
        this.ViewModel.ClaimFlow = ActiveFlow;
        this.ViewModel.RefreshSearchResults();
        this.ViewModel.DoLoadPreviousProvidersCommand.Execute(null);
        FooterText = this.GetString(
            2131952856);
        adapter = new ReferringProviderAdapter(
            this.ViewModel,
            this.Activity);
        recyclerView!.HasFixedSize = false;
        recyclerView?.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.Activity));
        recyclerView?.SetAdapter(adapter);
        adapter?.NotifyDataSetChanged();
        // Restores the search mode saved earlier; the static field keeps its default if nothing
        // has been saved in this process.
        this.ViewModel.SearchMode = searchKind;
        // Runs last because it needs the views found in OnCreateView and the view model's question
        // list.
        this.SetUpHint(savedInstanceState);
    }

    public override void OnSaveInstanceState(Android.OS.Bundle? outState)
    {
        base.OnSaveInstanceState(outState);
        // Copies the mode into the static field instead of the bundle, so it is restored in
        // OnActivityCreated.
        searchKind = this.ViewModel.SearchMode;
        outState!.PutInt(
            StringTable3.Get(3877),
            sheetState);
    }

    public override void OnDestroyView()
    {
        // Stops a running overlay fade before the fields its callbacks use are cleared.
        overlayView?.Animate()!.Cancel();
        recyclerView = null;
        arrowView = null;
        overlayView = null;
        hintIcon = null;
        answerWebView = null;
        questionText = null;
        // Unsubscribes in case the first layout never happened, so that the handler does not keep
        // this fragment alive.
        hintSheet!.ViewTreeObserver!.GlobalLayout -= this.OnHintSheetGlobalLayout;
        hintSheet = null;
        headerImage = null;
        base.OnDestroyView();
    }

    public override void OnDestroy()
    {
        this.ViewModel.IsActive = false;
        base.OnDestroy();
    }

    public override void OnResume()
    {
        base.OnResume();
        // Subscribed here and removed in OnPause, so each resume adds exactly one handler to each
        // view.
        overlayView!.Click += this.OnHintSheetClicked;
        hintSheet!.Click += this.OnHintSheetClicked;
        this.ApplySheetState();
    }

    public override void OnPause()
    {
        hintSheet!.Click -= this.OnHintSheetClicked;
        overlayView!.Click -= this.OnHintSheetClicked;
        base.OnPause();
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();
        // Each time the view model's IsBusy value changes, the provider list jumps back to its
        // first row.
        this.RegisterBinding<bool, bool>(BindingFactory.Create<bool>(
            this,
            () => this.ViewModel.IsBusy,
            ListStyle.First,
            false,
            false)
        .OnValueChanged(this.ScrollToTop));
    }

    /// <summary>
    /// Empty override: validation results for fields are not shown on this step.
    /// </summary>
    protected override void OnFieldValidated(string fieldName, string errorMessage, bool isValid, ref bool applySetter)
    {
    }

    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        if (recyclerView != null)
        {
            // Detaches the adapter before either object is disposed, so the list no longer holds
            // the adapter.
            recyclerView.SetAdapter(null);
            recyclerView.Dispose();

            recyclerView = null;
        }

        if (adapter != null)
        {
            adapter.Dispose();
            adapter = null;
        }

        if (hintSheet != null)
        {
            hintSheet!.ViewTreeObserver!.GlobalLayout -= this.OnHintSheetGlobalLayout;
            hintSheet.Dispose();
            hintSheet = null;
        }

        answerWebView?.Dispose();
        answerWebView = null;
        arrowView?.Dispose();
        arrowView = null;
        if (overlayView != null)
        {
            overlayView.Animate()!.Cancel();
            overlayView.Dispose();
            overlayView = null;
        }

        hintIcon?.Dispose();
        hintIcon = null;
        if (answerWebView != null)
        {
            answerWebView.SetWebViewClient(null);
            answerWebView.SetWebViewClient(null);
            answerWebView.Dispose();
            answerWebView = null;
        }

        questionText?.Dispose();
        questionText = null;
        headerImage?.Dispose();
        headerImage = null;
    }

    /// <summary>
    /// Runs once after the first layout. It sets the sheet to three quarters of the fragment's
    /// height and sets its collapsed height to the header only.
    /// </summary>
    private void OnHintSheetGlobalLayout(object? sender, System.EventArgs e)
    {
        if (hintSheet == null)
        {
            return;
        }

        hintSheet.ViewTreeObserver!.GlobalLayout -= this.OnHintSheetGlobalLayout;
        if (this.View != null)
        {
            // Integer division happens first, so the result drops the remainder: 1000 gives 250*3
            // = 750, and 1003 also gives 750.
            var bottomSheetHeight = this.View.MeasuredHeight / 4 * 3;
            using (var sheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior.From(hintSheet))
            {
                // Collapsed height is the question title plus its bottom margin plus the sheet's
                // top padding; e.g. 60 + 16 + 24 = 100 px.
                float headerHeight = questionText!.MeasuredHeight + ViewMarginExtensions.GetBottomMargin(questionText) + hintSheet.PaddingTop;
                sheetBehavior!.PeekHeight = (int)headerHeight;
                // Bottom padding equal to the peek height lets the last list rows scroll clear of
                // the collapsed sheet.
                this.View.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(
                    Resource.Id.provider_listview)!
                .SetPadding(0, 0, 0, (int)headerHeight);
            }

            var layoutParams = hintSheet.LayoutParameters;
            layoutParams!.Height = bottomSheetHeight;
            hintSheet.LayoutParameters = layoutParams;
        }
    }

    /// <summary>
    /// Shared by the sheet and the dimming overlay, so tapping either one toggles the sheet.
    /// </summary>
    private void OnHintSheetClicked(object? sender, System.EventArgs e)
    {
        using (var sheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior.From(hintSheet!))
        {
            // True when the sheet was collapsed, meaning this tap expands it; every branch below
            // reads it in that sense.
            var isExpanded = sheetBehavior!.State == Google.Android.Material.BottomSheet.BottomSheetBehavior.StateCollapsed;
            sheetBehavior.State = isExpanded
            ? Google.Android.Material.BottomSheet.BottomSheetBehavior.StateExpanded
            : Google.Android.Material.BottomSheet.BottomSheetBehavior.StateCollapsed;
            overlayView!.ClearAnimation();
            var targetAlpha = isExpanded ? 1.0f : 0.0f;
            // Fades the overlay in to alpha 1 on expand, or out to 0 on collapse, over 200 ms.
            overlayView.Animate()!.SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator())!.SetDuration(
            200L)!.Alpha(
            targetAlpha)!.WithStartAction(
            new Java.Lang.Runnable(() =>
            {
                // On collapse, the overlay stops taking taps at once; on expand, the overlay and
                // the answer are shown before the fade-in so it can be seen.
                if (!isExpanded)
                {
                    overlayView!.Clickable = false;
                }
                else
                {
                    overlayView!.Visibility = Android.Views.ViewStates.Visible;
                    answerWebView!.Visibility = Android.Views.ViewStates.Visible;
                }

                // The chevron turns 180 to 0 degrees on expand and 0 to 180 on collapse, matching
                // the rest angles set in ApplySheetState.
                var startAngle = isExpanded ? 180f : 0f;
                var endAngle = isExpanded ? 0f : 180f;

                this.CreateRotationAnimator(arrowView!, startAngle, endAngle).Start();
            }))!.WithEndAction(
            new Java.Lang.Runnable(() =>
            {
                // Only a completed expand makes the overlay tappable and records the hint tap; a
                // collapse hides the overlay fully and hides the answer but keeps its space.
                if (isExpanded)
                {
                    overlayView!.Clickable = true;
                    ViewModel.CaptureHintTappedCommand.Execute(null);
                }
                else
                {
                    overlayView!.Visibility = Android.Views.ViewStates.Gone;
                    answerWebView!.Visibility = Android.Views.ViewStates.Invisible;
                }

                // sheetState is updated only here, once the animation ends, so a state saved in
                // the middle of an animation still holds the old value.
                sheetState = isExpanded ? Google.Android.Material.BottomSheet.BottomSheetBehavior.StateExpanded : Google.Android.Material.BottomSheet.BottomSheetBehavior.StateCollapsed;
                // While expanded, the sheet itself ignores taps, so the clickable overlay is what
                // collapses it.
                hintSheet!.Clickable = !isExpanded;
            }))!.Start();
        }
    }

    private void SetUpHint(Android.OS.Bundle? savedInstanceState)
    {
        var provider = this.ViewModel;
        if (provider != null)
        {
            // Only the first question/answer pair is shown; Enumerable.First throws if the list is
            // empty.
            var question = System.Linq.Enumerable.First(provider.QuestionsAndAnswers).Question;
            var answer = System.Linq.Enumerable.First(provider.QuestionsAndAnswers).Answer;
            questionText!.Text = question;
            // The answer is wrapped between two fixed strings before it is loaded as page content,
            // together with a base URL, MIME type and encoding.
            answerWebView!.LoadDataWithBaseURL(
                StringTable3.Get(3868),
                StringTable3.Get(
                    3782) + answer + StringTable3.Get(3802),
                StringTable3.Get(3794),
                StringTable3.Get(3764),
                null);
            answerWebView!.SetBackgroundColor(
                    Android.Graphics.Color.Transparent);
            answerWebView!.Clickable = false;
            hintSheet!.Clickable = true;
            hintSheet.Enabled = true;
            var color = new Android.Graphics.Color(
                    AndroidX.Core.Content.ContextCompat.GetColor(this.Activity, 2131100715));
            overlayView?.SetBackgroundColor(color);
        }

        // On a fresh start the initial collapsed value of sheetState is kept; after recreation the
        // saved state is read back and applied at once.
        if (savedInstanceState != null)
        {
            sheetState = savedInstanceState.GetInt(
                StringTable3.Get(3728));
            this.ApplySheetState();
        }
    }

    /// <summary>
    /// Sets the sheet and its related views straight to sheetState with no animation; it is used on
    /// resume and on restore.
    /// </summary>
    private void ApplySheetState()
    {
        using (var sheetBehavior = Google.Android.Material.BottomSheet.BottomSheetBehavior.From(hintSheet!))
        {
            sheetBehavior!.State = sheetState;
        }

        var isCollapsed = sheetState == Google.Android.Material.BottomSheet.BottomSheetBehavior.StateCollapsed;
        overlayView!.Visibility = isCollapsed ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
        overlayView.Alpha = isCollapsed ? 0.0f : 1.0f;
        answerWebView!.Visibility = isCollapsed ? Android.Views.ViewStates.Invisible : Android.Views.ViewStates.Visible;
        // Rest angles: 180 degrees while collapsed and 0 degrees while expanded.
        arrowView!.Rotation = isCollapsed ? 180f : 0f;
    }

    /// <summary>
    /// Builds a linear, 400 ms float animator on the named property of the view; the caller starts
    /// it.
    /// </summary>
    private Android.Animation.ValueAnimator CreateRotationAnimator(Android.Views.View view, float angleStart, float angleEnd)
    {
        var objectAnimator = Android.Animation.ObjectAnimator.OfFloat(
            view,
            StringTable3.Get(3703),
            angleStart,
            angleEnd);
        objectAnimator.SetDuration(
            (long)RotationDuration.TotalMilliseconds);
        objectAnimator.SetInterpolator(new Android.Views.Animations.LinearInterpolator());
        return objectAnimator;
    }

    private void ScrollToTop()
    {
        // Jumps to the first row with no scroll animation, and does nothing once the list has been
        // released.
        recyclerView?.ScrollToPosition(0);
    }
}
