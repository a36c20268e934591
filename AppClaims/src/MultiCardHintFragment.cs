/*
 * Shows membership cards either as a swipeable stack or as a single card, and shows NFC readiness
 * through a pulsing view, a status message and a hint image that fades in and out. Views are
 * looked up in OnViewCreated, handlers are attached in OnResume and detached in OnPause, and
 * AttachBindings feeds the view model either into the single card view and its number label or
 * into the card stack and a one-time dialog. On resume, RefreshHintState either fades the hint
 * image in through ShowHint or shows the NFC state. When ShowHint's animation ends, a wait of
 * HintDisplayDelay follows, then HideHint fades the image out and OnHideHintEnded shows the NFC
 * state again. The flags showTapHint, hasShownMultiCardHint, isSingleCardLayout and isReleased
 * carry state between these lifecycle calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.View;
using Fragment = AndroidX.Fragment.App.Fragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims;

/// <summary>
/// Handles back presses and overlay decisions besides window insets, so the host can ask an
/// existing instance whether a new one should be stacked over it.
/// </summary>
public sealed class MultiCardHintFragment : ViewModelFragment2<DigitalCardViewModel2>, IOnApplyWindowInsetsListener, IBackPressHandler, IFragmentOverlayPolicy
{
    private const string MultiPolicyShownKey = "multipolicy.shown";
    private const string AlphaPropertyName = "alpha";
    /// <summary>
    /// Fade-in length for the hint image in ShowHint.
    /// </summary>
    private static readonly TimeSpan FadeInDuration = TimeSpan.FromMilliseconds(250);
    /// <summary>
    /// Used for every fade in HideHint, and for the pulse and label fade-out in ShowHint.
    /// </summary>
    private static readonly TimeSpan FadeOutDuration = TimeSpan.FromMilliseconds(300);
    /// <summary>
    /// How long the hint image stays fully shown before WaitAndHideHintAsync starts hiding it.
    /// </summary>
    private static readonly TimeSpan HintDisplayDelay = TimeSpan.FromMilliseconds(700);

    /// <summary>
    /// When true, the next RefreshHintState or RestartHint shows the hint image instead of the NFC
    /// state, then clears the flag.
    /// </summary>
    private bool showTapHint;
    /// <summary>
    /// Set once ReleaseAndroidReferences has run; CanShowFragmentOver then lets a new instance be
    /// shown rather than reusing this one.
    /// </summary>
    private bool isReleased;

    private Toolbar toolbar;
    private ImageView hintImage;
    private TextView hintLabel;
    private Button nfcSettingsButton;
    private View nfcStatusImage;
    private TextView nfcStatusLabel;
    private DigitalCardStack cardStack;
    private View nfcAnimationHolder;
    private ImageButton showCardButton;
    private PulsingCircleImageView2 pulseView;
    private ImageButton closeButton;
    private TextView cardNumberLabel;
    private DigitalCardView cardView;
    /// <summary>
    /// Replaced on each completed show animation; cancelling the previous one stops an older
    /// pending hide wait.
    /// </summary>
    private CancellationTokenSource hintCancellationSource;
    /// <summary>
    /// Keeps ShowMultiCardHintDialog from opening the dialog more than once while the state
    /// survives.
    /// </summary>
    private bool hasShownMultiCardHint;
    /// <summary>
    /// True when the layout has neither card stack nor toolbar; the hint and NFC views are then not
    /// used.
    /// </summary>
    private bool isSingleCardLayout;

    public MultiCardHintFragment()
    {
    }

    /// <summary>
    /// The view model is touched here, so it must already be available while the object is being
    /// constructed.
    /// </summary>
    public MultiCardHintFragment(bool showTapHint)
    {
        this.showTapHint = showTapHint;
        this.ViewModel.SetKeepDefaultSelection(this.showTapHint);
    }

    public MultiCardHintFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        this.ScreenName = StringTable.Text089;
        // Analytics parameters are set only when the screen is not opened to show the tap hint.
        if (!this.showTapHint)
        {
            this.ScreenParameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AnalyticsEvents.ContentId, ResourceStrings.GetString(24207))
            };
        }

        return inflater.Inflate(2131558542, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        if (savedInstanceState != null)
        {
            this.hasShownMultiCardHint = savedInstanceState.GetBoolean(ResourceStrings.GetString(24208), false);
        }

        var activity = this.RequireActivity();
        // Allows rotation while this screen is shown; OnDestroyView puts portrait back.
        activity.RequestedOrientation = ScreenOrientation.FullUser;
        ViewCompat.SetOnApplyWindowInsetsListener(view, this);

        this.toolbar = view.FindViewById<Toolbar>(2131363917);
        this.hintImage = view.FindViewById<ImageView>(2131362459);
        this.hintLabel = view.FindViewById<TextView>(2131362774);
        this.cardStack = view.FindViewById<DigitalCardStack>(2131362164);
        this.nfcStatusLabel = view.FindViewById<TextView>(2131363170);
        this.nfcStatusImage = view.FindViewById<View>(2131363171);
        this.nfcSettingsButton = view.FindViewById<Button>(2131363962);
        this.nfcAnimationHolder = view.FindViewById<View>(2131363868);
        this.showCardButton = view.FindViewById<ImageButton>(2131363539);
        this.pulseView = view.FindViewById<PulsingCircleImageView2>(2131363533);
        this.closeButton = view.FindViewById<ImageButton>(2131362678);
        this.cardView = view.FindViewById<DigitalCardView>(2131362162);
        this.cardNumberLabel = view.FindViewById<TextView>(2131362163);

        // This flag chooses the binding set in AttachBindings and makes the hint methods return
        // early, because those methods use the NFC and hint views without null checks.
        this.isSingleCardLayout = this.cardStack == null && this.toolbar == null;

        // After recreation the stack gets its saved order back, and the selected card is set to
        // its top card so the selection matches what is on screen.
        if (savedInstanceState != null && this.cardStack != null)
        {
            this.cardStack.RestoreState(savedInstanceState);
            this.ViewModel.SelectedCard = this.cardStack.TopCard;
        }

        this.InitToolbar(activity, this.toolbar);
    }

    public override void OnSaveInstanceState(Bundle outState)
    {
        base.OnSaveInstanceState(outState);
        this.cardStack?.SaveState(outState);
        outState.PutBoolean(ResourceStrings.GetString(24385), this.hasShownMultiCardHint);
    }

    public override void OnDestroyView()
    {
        var activity = this.RequireActivity();
        // Undoes the FullUser orientation from OnViewCreated before the view goes away.
        activity.RequestedOrientation = ScreenOrientation.Portrait;
        if (this.View != null)
        {
            // Removes this fragment as the insets listener so the view no longer calls back into
            // it.
            ViewCompat.SetOnApplyWindowInsetsListener(this.View, null);
        }
        base.OnDestroyView();
    }

    /// <summary>
    /// Each handler added here is removed in OnPause, so repeated resume and pause cycles never
    /// subscribe a handler twice.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        if (this.toolbar != null)
        {
            this.toolbar.NavigationClick += this.OnNavigationClick;
        }
        if (this.closeButton != null)
        {
            this.closeButton.Click += this.OnCloseClicked;
        }
        if (!this.isSingleCardLayout)
        {
            this.RefreshHintState();
        }
        if (this.cardStack != null)
        {
            this.cardStack.TopCardChanged += this.OnSelectedCardChanged;
        }
        if (this.showCardButton != null)
        {
            this.showCardButton.Click += this.OnShowCardClicked;
        }
        if (this.nfcSettingsButton != null)
        {
            this.nfcSettingsButton.Click += this.OnNfcSettingsClicked;
        }
    }

    public override void OnPause()
    {
        if (this.toolbar != null)
        {
            this.toolbar.NavigationClick -= this.OnNavigationClick;
        }
        if (this.closeButton != null)
        {
            this.closeButton.Click -= this.OnCloseClicked;
        }
        if (this.cardStack != null)
        {
            this.cardStack.TopCardChanged -= this.OnSelectedCardChanged;
        }
        if (this.showCardButton != null)
        {
            this.showCardButton.Click -= this.OnShowCardClicked;
        }
        if (this.nfcSettingsButton != null)
        {
            this.nfcSettingsButton.Click -= this.OnNfcSettingsClicked;
        }
        // Stops the pulse while the screen is paused; OnHideHintEnded or the cancel handlers start
        // it again.
        this.pulseView?.StopPulse();
        base.OnPause();
    }

    /// <summary>
    /// Applies the system bar bottom inset as the root view's bottom padding so content stays above
    /// the navigation bar, and returns the same insets unchanged.
    /// </summary>
    public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat insets)
    {
        var bottom = WindowInsetsExtensions.GetSystemBarsBottomInset(insets);
        this.View?.SetPadding(0, 0, 0, bottom);
        return insets;
    }

    public void BackPressed()
    {
        this.GoBack();
    }

    /// <summary>
    /// Returns false only when the existing fragment is this type, not released, and the activity's
    /// intent carries the boolean extra set to true; the existing one then replays its hint instead
    /// of a new one being stacked. In every other case it returns true. A null activity or intent
    /// gives a null result and therefore true. When the extra is read, this instance's view model
    /// is told whether to keep its default selection.
    /// </summary>
    public bool CanShowFragmentOver(Fragment fragment, Activity activity)
    {
        if (!(fragment is MultiCardHintFragment existing))
        {
            return true;
        }
        if (existing.isReleased)
        {
            return true;
        }
        bool? openNfc = activity?.Intent?.GetBooleanExtra(ResourceStrings.GetString(24407), false);
        if (!openNfc.HasValue)
        {
            return true;
        }
        this.ViewModel.SetKeepDefaultSelection(openNfc.Value);
        if (!openNfc.GetValueOrDefault())
        {
            return true;
        }
        existing.RestartHint();
        return false;
    }

    /// <summary>
    /// Disposes the Java wrappers of the stack, card view, close button, toolbar and show-card
    /// button, and marks the instance released for CanShowFragmentOver.
    /// </summary>
    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        this.cardStack?.Dispose();
        this.cardStack = null;
        this.cardView?.Dispose();
        this.cardView = null;
        this.closeButton?.Dispose();
        this.closeButton = null;
        this.toolbar?.Dispose();
        this.toolbar = null;
        this.showCardButton?.Dispose();
        this.showCardButton = null;
        this.isReleased = true;
    }

    protected override void AttachBindings()
    {
        base.AttachBindings();
        // The single-card layout binds the selected card to the card view and to the formatted
        // number label; the multi-card layout binds the card list and the dialog flag instead.
        if (this.isSingleCardLayout)
        {
            this.AddBinding(BindingFactory.CreateBinding<DigitalCard3, DigitalCard3>(this, () => this.ViewModel.SelectedCard, () => this.cardView.Details, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.CreateBinding<DigitalCard3, string>(this, () => this.ViewModel.SelectedCard, () => this.cardNumberLabel.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(this.GetCardNumberText));
            return;
        }
        // The list is copied into an array for the stack; a null list stays null.
        this.AddBinding(BindingFactory.CreateBinding<List<DigitalCard3>, DigitalCard3[]>(this, () => this.ViewModel.MembershipCards, () => this.cardStack.Cards, BindingMode.OneWay, null, null).ConvertSourceToTarget(cards => cards?.ToArray()));
        // Each change of the flag calls ShowMultiCardHintDialog, which checks the flag again
        // itself.
        this.AddBinding(BindingFactory.CreateBinding<bool>(this, () => this.ViewModel.ShowMultiCardHint, BindingMode.Default, false, false).WhenSourceChanges(this.ShowMultiCardHintDialog));
    }

    private void InitToolbar(Activity activity, Toolbar toolbar)
    {
        // Does nothing when the layout has no toolbar or the activity is not an AppCompatActivity.
        if (toolbar == null)
        {
            return;
        }
        if (!(activity is AppCompatActivity compatActivity))
        {
            return;
        }
        toolbar.SetNavigationIcon(2131231067);
        compatActivity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
        compatActivity.SetSupportActionBar(toolbar);
    }

    /// <summary>
    /// Hides the pulse and label and makes the image visible so ShowHint animates from the NFC
    /// state to the hint. Clearing showTapHint afterwards makes the next resume show the NFC state.
    /// </summary>
    private void RestartHint()
    {
        if (this.isSingleCardLayout)
        {
            return;
        }
        this.pulseView.Visibility = ViewStates.Gone;
        this.hintLabel.Visibility = ViewStates.Gone;
        this.hintImage.Visibility = ViewStates.Visible;
        this.ShowHint();
        this.showTapHint = false;
    }

    private void RefreshHintState()
    {
        if (this.showTapHint)
        {
            this.ShowHint();
            this.showTapHint = false;
        }
        else
        {
            // NFC counts as ready only when it is both available and turned on. For example,
            // available but off gives the first status text, shows the settings button and the
            // status image, and hides the animation holder; not available gives the second text
            // and hides the button.
            var nfcReady = this.ViewModel.IsNfcAvailable && this.ViewModel.IsNfcTurnedOn;
            if (nfcReady)
            {
                this.pulseView.Visibility = ViewStates.Visible;
                this.hintLabel.Visibility = ViewStates.Visible;
                this.pulseView.StartPulse();
            }
            else
            {
                this.nfcStatusLabel.Text = this.GetString(this.ViewModel.IsNfcAvailable ? 2131952217 : 2131952199);
                this.nfcSettingsButton.Visibility = this.ViewModel.IsNfcAvailable && !this.ViewModel.IsNfcTurnedOn ? ViewStates.Visible : ViewStates.Gone;
            }
            this.nfcAnimationHolder.Visibility = nfcReady ? ViewStates.Visible : ViewStates.Gone;
            this.nfcStatusImage.Visibility = nfcReady ? ViewStates.Gone : ViewStates.Visible;
        }

        // Any hint image that is not fully transparent gets a delayed hide on the thread pool,
        // without a cancellation token.
        if (this.hintImage != null && this.hintImage.Alpha > 0f)
        {
            Task.Run(this.HideHintAfterDelayAsync);
        }
    }

    /// <summary>
    /// Returns at once when the image is already gone and transparent. Otherwise it waits
    /// HintDisplayDelay; cancellation ends the wait with OperationCanceledException. HideHint is
    /// posted to the UI thread because this can run on a thread-pool thread, and nothing is posted
    /// once the activity is null.
    /// </summary>
    private async Task WaitAndHideHintAsync(CancellationToken cancellationToken)
    {
        if (this.hintImage?.Visibility == ViewStates.Gone && this.hintImage.Alpha < float.Epsilon)
        {
            return;
        }

        await Task.Delay(HintDisplayDelay, cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();

        if (this.hintImage == null)
        {
            return;
        }

        this.Activity?.RunOnUiThread(this.HideHint);
    }

    /// <summary>
    /// Returns early without an image or when it is already fully shown. A gone image is made
    /// visible at alpha 0 so it fades in from transparent. The pulse and label fade out together
    /// over 300 ms, then the image fades to full over 250 ms, 550 ms in total.
    /// </summary>
    private void ShowHint()
    {
        if (this.hintImage == null)
        {
            return;
        }
        if (this.hintImage.Visibility == ViewStates.Visible && Math.Abs(this.hintImage.Alpha - 1) < float.Epsilon)
        {
            return;
        }
        if (this.hintImage.Visibility == ViewStates.Gone)
        {
            this.hintImage.Alpha = 0;
            this.hintImage.Visibility = ViewStates.Visible;
        }
        this.pulseView.StopPulse();
        var fadeOut = new AnimatorSet();
        fadeOut.PlayTogether(this.CreateFadeAnimator(this.pulseView, this.pulseView.Alpha, 0, FadeOutDuration), this.CreateFadeAnimator(this.hintLabel, this.hintLabel.Alpha, 0, FadeOutDuration));
        var sequence = new AnimatorSet();
        sequence.PlaySequentially(fadeOut, this.CreateFadeAnimator(this.hintImage, this.hintImage.Alpha, 1, FadeInDuration));
        sequence.AnimationEnd += this.OnShowHintEnded;
        sequence.AnimationCancel += this.OnShowHintCancelled;
        sequence.Start();
    }

    /// <summary>
    /// The animated property name comes from the resource table. Each animator runs linearly and
    /// disposes itself through OnFadeAnimatorEnded when it ends. It returns null if OfFloat returns
    /// null.
    /// </summary>
    private ValueAnimator CreateFadeAnimator(View view, float fromAlpha, float toAlpha, TimeSpan duration)
    {
        var animator = ObjectAnimator.OfFloat(view, ResourceStrings.GetString(24435), fromAlpha, toAlpha);
        if (animator != null)
        {
            animator.SetDuration((long)duration.TotalMilliseconds);
        }
        if (animator != null)
        {
            animator.SetInterpolator(new LinearInterpolator());
        }
        if (animator != null)
        {
            animator.AnimationEnd += this.OnFadeAnimatorEnded;
        }

        return animator;
    }

    /// <summary>
    /// Opens the dialog only while the view model asks for it and it has not been shown yet. The
    /// dismiss handler removes itself and clears the view model flag, so the binding does not
    /// reopen the dialog.
    /// </summary>
    private void ShowMultiCardHintDialog()
    {
        if (!this.ViewModel.ShowMultiCardHint || this.hasShownMultiCardHint)
        {
            return;
        }
        var dialog = new CardSizeDialogFragment();

        void OnDialogDismissed(object sender, EventArgs e)
        {
            dialog.Dismissed -= OnDialogDismissed;
            this.ViewModel.ShowMultiCardHint = false;
        }

        dialog.Show(this.ChildFragmentManager, ResourceStrings.GetString(24455));
        dialog.Dismissed += OnDialogDismissed;
        this.hasShownMultiCardHint = true;
    }

    /// <summary>
    /// Cancels any earlier hide wait and starts a new one, so only the most recent show animation
    /// leads to a hide. The cancellation exception is swallowed because it only means a newer wait
    /// took over.
    /// </summary>
    private async void OnShowHintEnded(object sender, EventArgs e)
    {
        if (sender is ValueAnimator animator)
        {
            animator.AnimationEnd -= this.OnShowHintEnded;
            animator.AnimationEnd -= this.OnShowHintCancelled;
        }
        this.hintCancellationSource?.Cancel();
        this.hintCancellationSource = new CancellationTokenSource();
        var token = this.hintCancellationSource.Token;
        try
        {
            await this.WaitAndHideHintAsync(token);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Keeps the view model's selection equal to the card on top of the stack.
    /// </summary>
    private void OnSelectedCardChanged(object sender, DigitalCard3 card)
    {
        this.ViewModel.SelectedCard = card;
    }

    /// <summary>
    /// The dialog model is built from this view model and handed over through a factory lambda;
    /// nothing happens if the activity is not a HostActivity.
    /// </summary>
    private void OnShowCardClicked(object sender, EventArgs e)
    {
        var model = new ShowCardDialogModel(this.ViewModel);
        if (this.Activity is HostActivity hostActivity)
        {
            hostActivity.NavigateToFragment(() => model, ResourceStrings.GetString(24503), null, true, false);
        }
    }

    private void OnNfcSettingsClicked(object sender, EventArgs e)
    {
        this.ViewModel.ShowNfcSettingsCommand.Execute(null);
    }

    /// <summary>
    /// A cancelled hide hides the image and puts the label and pulse back at full opacity with the
    /// pulse running, so the screen is not left half-faded.
    /// </summary>
    private void OnHideHintCancelled(object sender, EventArgs e)
    {
        if (sender is ValueAnimator animator)
        {
            animator.AnimationCancel -= this.OnHideHintCancelled;
            animator.AnimationEnd -= this.OnHideHintEnded;
        }
        if (this.hintImage != null)
        {
            this.hintImage.Visibility = ViewStates.Gone;
        }
        if (this.pulseView != null)
        {
            this.pulseView.Alpha = 1;
            this.pulseView.StartPulse();
        }
        if (this.hintLabel != null)
        {
            this.hintLabel.Alpha = 1;
        }
    }

    /// <summary>
    /// Detaches itself and disposes the animator's Java wrapper once its fade is done.
    /// </summary>
    private void OnFadeAnimatorEnded(object sender, EventArgs e)
    {
        if (!(sender is ObjectAnimator animator))
        {
            return;
        }
        animator.AnimationEnd -= this.OnFadeAnimatorEnded;
        animator.Dispose();
    }

    /// <summary>
    /// A cancelled show leaves the NFC view instead: the image is hidden and the label and pulse go
    /// back to full opacity.
    /// </summary>
    private void OnShowHintCancelled(object sender, EventArgs e)
    {
        if (sender is ValueAnimator animator)
        {
            animator.AnimationEnd -= this.OnShowHintEnded;
            animator.AnimationEnd -= this.OnShowHintCancelled;
        }
        if (this.hintImage != null)
        {
            this.hintImage.Visibility = ViewStates.Gone;
        }
        if (this.hintLabel != null)
        {
            this.hintLabel.Alpha = 1;
        }
        if (this.pulseView != null)
        {
            this.pulseView.Alpha = 1;
            this.pulseView.StartPulse();
        }
    }

    /// <summary>
    /// Applies the same NFC-ready and not-ready display rules as RefreshHintState, but returns
    /// early in the single-card layout, where those views are not used.
    /// </summary>
    private void OnHideHintEnded(object sender, EventArgs e)
    {
        if (sender is ValueAnimator animator)
        {
            animator.AnimationCancel -= this.OnHideHintCancelled;
            animator.AnimationEnd -= this.OnHideHintEnded;
        }
        var nfcReady = this.ViewModel.IsNfcAvailable && this.ViewModel.IsNfcTurnedOn;
        if (this.isSingleCardLayout)
        {
            return;
        }
        if (nfcReady)
        {
            this.hintLabel.Visibility = ViewStates.Visible;
            this.pulseView.Visibility = ViewStates.Visible;
            this.pulseView?.StartPulse();
        }
        else
        {
            this.nfcStatusLabel.Text = this.GetString(this.ViewModel.IsNfcAvailable ? 2131952217 : 2131952199);
            this.nfcSettingsButton.Visibility = this.ViewModel.IsNfcAvailable && !this.ViewModel.IsNfcTurnedOn ? ViewStates.Visible : ViewStates.Gone;
        }
        this.nfcAnimationHolder.Visibility = nfcReady ? ViewStates.Visible : ViewStates.Gone;
        this.nfcStatusImage.Visibility = nfcReady ? ViewStates.Gone : ViewStates.Visible;
    }

    private void OnNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
    {
        this.GoBack();
    }

    private void OnCloseClicked(object sender, EventArgs e)
    {
        this.GoBack();
    }

    /// <summary>
    /// The back press, toolbar navigation and close button all come here; PopBackStack is passed as
    /// the command's parameter, so any popping goes through the view model's GoBackCommand.
    /// </summary>
    private void GoBack()
    {
        this.ViewModel.GoBackCommand.Execute(new Action(this.PopBackStack));
    }

    /// <summary>
    /// Does nothing once the fragment is detached and Activity is null; otherwise it pops the back
    /// stack synchronously.
    /// </summary>
    private void PopBackStack()
    {
        var activity = this.Activity;
        if (activity == null)
        {
            return;
        }
        activity.SupportFragmentManager.PopBackStackImmediate();
    }

    /// <summary>
    /// Joins a resource label, a resource separator and the spaced card number; a null card gives
    /// an empty string, which clears the label.
    /// </summary>
    private string GetCardNumberText(DigitalCard3 card)
    {
        if (card != null)
        {
            return this.GetString(2131951773) + ResourceStrings.GetString(24536) + StringExtensions2.FormatAsSpacedNumber(card.CardNumber);
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses CancellationToken.None, so the replacement of hintCancellationSource in OnShowHintEnded
    /// cannot stop this wait.
    /// </summary>
    private Task HideHintAfterDelayAsync()
    {
        return this.WaitAndHideHintAsync(CancellationToken.None);
    }

    /// <summary>
    /// Mirrors ShowHint: the image fades to transparent over 300 ms, then the label and pulse fade
    /// back to full together over 300 ms, 600 ms in total. It needs both the image and the label to
    /// exist.
    /// </summary>
    private void HideHint()
    {
        if (this.hintImage == null || this.hintLabel == null)
        {
            return;
        }
        var fadeIn = new AnimatorSet();
        fadeIn.PlayTogether(this.CreateFadeAnimator(this.hintLabel, this.hintLabel.Alpha, 1, FadeOutDuration), this.CreateFadeAnimator(this.pulseView, this.pulseView.Alpha, 1, FadeOutDuration));
        var sequence = new AnimatorSet();
        sequence.PlaySequentially(this.CreateFadeAnimator(this.hintImage, this.hintImage.Alpha, 0, FadeOutDuration), fadeIn);
        sequence.AnimationEnd += this.OnHideHintEnded;
        sequence.AnimationCancel += this.OnHideHintCancelled;
        sequence.Start();
    }
}
