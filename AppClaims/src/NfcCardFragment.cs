/*
 * Hosts the membership card screen and drives an alpha-animation sequence between an NFC-waiting
 * state and a card image. The view model supplies the cards, NFC availability, commands and hint
 * flag, and bindings push those values into the views, which differ between a multi-card stack
 * layout and a single-card layout. Each resume wires the view events and sets up the NFC
 * interface, and each pause unwires them. When the card is to be shown directly, the NFC pulse and
 * text fade out and the card image fades in. After a delay the sequence reverses, and once the
 * animation ends or is cancelled the NFC interface is rebuilt from the view model's current NFC
 * state.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.App;
    using AndroidX.Core.View;
    using AndroidX.Fragment.App;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    /// <summary>
    /// Membership card fragment.
    /// </summary>
    public sealed class NfcCardFragment : BaseFragment<DigitalCardViewModel>, IOnApplyWindowInsetsListener, IBackPressHandler, IFragmentOverlayPolicy
    {
        /// <summary>
        /// Bundle key for whether the multi-card hint has been shown, so a recreated fragment does
        /// not show the dialog again.
        /// </summary>
        private const string MultiPolicyShownKey = "multipolicy.shown";
        private const string AlphaPropertyName = "alpha";
        /// <summary>
        /// Used by the NFC view and text fades in both directions and by the card image fade-out on
        /// the way back.
        /// </summary>
        private static readonly TimeSpan TransitionsAlphaAnimationDuration = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan CardFragmentAlphaAnimationDuration = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Wait between the end of the forward fade and the start of the reverse fade. The full
        /// cycle is 300 + 250 ms forward, 700 ms pause, then 300 + 300 ms back.
        /// </summary>
        private static readonly TimeSpan CardFragmentAlphaAnimationDelay = TimeSpan.FromMilliseconds(700);

        /// <summary>
        /// Set when the card is to be shown at once instead of the NFC prompt, and cleared after
        /// the fade starts so that later resumes show the NFC interface again.
        /// </summary>
        private bool showCardDirectly;
        /// <summary>
        /// Set by ReleaseAndroidReferences; CanShowFragmentOver lets any overlay through once the
        /// given fragment's views are released.
        /// </summary>
        private bool referencesReleased;

        private Toolbar? toolbar;
        private ImageView? imageViewLoadingNfc;
        private TextView? textViewLoadingNfcText;
        private Button? buttonNfcAction;
        private View? stripeViewNfc;
        private TextView? textViewNfcError;

        private DigitalCardStack? cardViewPager;
        private View? viewStripe;
        private ImageButton? infoButton;
        private PulsingCircleImageView2? nfcView;
        private ImageButton? backButton;
        private TextView? cardDescriptionTextView;
        private DigitalCard2? digitalCard;

        /// <summary>
        /// One source per completed forward fade; cancelling it stops the pending reverse fade of
        /// the previous cycle.
        /// </summary>
        private CancellationTokenSource? cardDisplayTransitionsCancellationToken;

        /// <summary>
        /// Starts from the saved bundle value, and ShowMultiCardHintDialog sets it after showing
        /// the dialog, so it blocks any second showing.
        /// </summary>
        private bool restoredMultiPolicyHintState;
        /// <summary>
        /// True when the inflated layout has neither the card stack nor the toolbar. That layout
        /// uses the single DigitalCard2 view and skips all NFC interface setup.
        /// </summary>
        private bool isSingleCardLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="NfcCardFragment"/> class.
        /// </summary>
        public NfcCardFragment()
        {
            // required default constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NfcCardFragment"/> class.
        /// </summary>
        public NfcCardFragment(bool showCardDirectly)
        {
            this.showCardDirectly = showCardDirectly;
            // Passes the flag to the view model straight away, before any view exists.
            this.ViewModel.SetKeepDefaultFlags(this.showCardDirectly);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NfcCardFragment"/> class.
        /// </summary>
        /// <param name="javaReference">A reference to the Java object that backs this C# object.</param>
        /// <param name="transfer">Indicates how to transfer the JNI handle.</param>
        public NfcCardFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // required protected constructor
        }

        /// <inheritdoc />
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? bundle)
        {
            this.ScreenName = StringTable2.Text088;
            // The extra screen parameter is reported only when the card is not shown directly.
            if (!this.showCardDirectly)
            {
                this.ScreenParameters = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text024, "Membership Card - Rooted Device Warning Displayed"),
                };
            }

            return inflater.Inflate(Resource.Layout.fragment_membership_card_host, container, false);
        }

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            // Note that this called this on every recreation of the fragment.
            base.OnViewCreated(view, savedInstanceState);

            if (savedInstanceState != null)
            {
                // Missing key defaults to false, so the hint can still be shown once.
                this.restoredMultiPolicyHintState = savedInstanceState.GetBoolean(NfcCardFragment.MultiPolicyShownKey, false);
            }

            var activity = this.RequireActivity();

            // Lets the user rotate freely while the card is visible; OnDestroyView puts portrait
            // back.
            activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.FullUser;
            ViewCompat.SetOnApplyWindowInsetsListener(view, this);
            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.my_toolbar);
            this.imageViewLoadingNfc = view.FindViewById<ImageView>(Resource.Id.image_view_loading_NFC);
            this.textViewLoadingNfcText = view.FindViewById<TextView>(Resource.Id.text_view_loading_nfc_text);
            this.cardViewPager = view.FindViewById<DigitalCardStack>(Resource.Id.card_view_pager);
            this.textViewNfcError = view.FindViewById<TextView>(Resource.Id.text_view_nfc_error);
            this.stripeViewNfc = view.FindViewById<View>(Resource.Id.stripe_view_nfc);
            this.buttonNfcAction = view.FindViewById<Button>(Resource.Id.button_nfc_action);
            this.viewStripe = view.FindViewById<View>(Resource.Id.view_stripe);
            this.infoButton = view.FindViewById<ImageButton>(Resource.Id.info_button);
            this.nfcView = view.FindViewById<PulsingCircleImageView2>(Resource.Id.nfc_view);
            this.backButton = view.FindViewById<ImageButton>(Resource.Id.back_button);
            this.digitalCard = view.FindViewById<DigitalCard2>(Resource.Id.digital_card);
            this.cardDescriptionTextView = view.FindViewById<TextView>(Resource.Id.card_description_text);
            // Must run after every FindViewById above, because the layout type depends only on
            // which views the inflated layout contains.
            this.isSingleCardLayout = this.cardViewPager == null && this.toolbar == null;
            // Restores the stack's order after recreation and copies its top card into the view
            // model, so the selection matches what is on screen.
            if (savedInstanceState != null && this.cardViewPager != null)
            {
                this.cardViewPager.RestoreState(savedInstanceState);
                this.ViewModel.SelectedCard = this.cardViewPager.TopCard;
            }

            // Returns early for the single-card layout, which has no toolbar.
            this.SetUpToolbarForDynamicNavigation(activity, this.toolbar);
        }

        /// <inheritdoc />
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            this.cardViewPager?.SaveState(outState);
            // Writes the shown flag even if it was never restored, so it survives repeated
            // recreations.
            outState.PutBoolean(NfcCardFragment.MultiPolicyShownKey, this.restoredMultiPolicyHintState);
        }

        /// <inheritdoc />
        public override void OnDestroyView()
        {
            // Undoes the full-user orientation set in OnViewCreated.
            this.RequireActivity().RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Portrait;
            if (this.View != null)
            {
                // Detaches this fragment as the insets listener so the destroyed view no longer
                // calls back into it.
                ViewCompat.SetOnApplyWindowInsetsListener(this.View, null);
            }

            base.OnDestroyView();
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();

            // Every subscription here is undone in OnPause, so each resume adds exactly one
            // handler per event.
            if (this.toolbar != null)
            {
                this.toolbar.NavigationClick += this.ToolbarNavigationClick;
            }

            if (this.backButton != null)
            {
                this.backButton.Click += this.BackButtonClick;
            }

            // The single-card layout lacks the NFC views that SetUpInterfaceForNfc uses with the
            // null-forgiving operator.
            if (!this.isSingleCardLayout)
            {
                // Runs on every resume, so NFC availability and on/off state are checked again
                // each time the screen comes back.
                this.SetUpInterfaceForNfc();
            }

            if (this.cardViewPager != null)
            {
                this.cardViewPager.TopCardChanged += this.OnSelectedMembershipCardChange;
            }

            if (this.infoButton != null)
            {
                this.infoButton.Click += this.InfoButtonClick;
            }

            if (this.buttonNfcAction != null)
            {
                this.buttonNfcAction.Click += this.ActionButtonClick;
            }
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            if (this.toolbar != null)
            {
                this.toolbar.NavigationClick -= this.ToolbarNavigationClick;
            }

            if (this.backButton != null)
            {
                this.backButton.Click -= this.BackButtonClick;
            }

            if (this.cardViewPager != null)
            {
                this.cardViewPager.TopCardChanged -= this.OnSelectedMembershipCardChange;
            }

            if (this.infoButton != null)
            {
                this.infoButton.Click -= this.InfoButtonClick;
            }

            if (this.buttonNfcAction != null)
            {
                this.buttonNfcAction.Click -= this.ActionButtonClick;
            }

            // Stops the pulse so it does not keep animating while paused. SetUpInterfaceForNfc or
            // the transition handlers restart it.
            if (this.nfcView != null)
            {
                this.nfcView.StopPulse();
            }

            base.OnPause();
        }

        /// <inheritdoc />
        public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
        {
            // Pads only the bottom by the system bar inset, keeping content above the navigation
            // bar. The insets are returned unconsumed.
            int insetBottom = WindowInsetsExtensions.GetSystemBarsBottomInset(insets);
            this.View?.SetPadding(0, 0, 0, insetBottom);
            return insets;
        }

        /// <inheritdoc />
        public void BackPressed()
        {
            this.OnBackPressed();
        }

        /// <inheritdoc />
        public bool CanShowFragmentOver(Fragment fragment, global::Android.App.Activity activity)
        {
            // Only another NfcCardFragment is ever refused, and any other fragment may always be
            // shown.
            if (fragment is not NfcCardFragment cardFragment)
            {
                return true;
            }

            // A fragment whose views are released cannot run ShowCardDirectly, so the overlay is
            // allowed.
            if (cardFragment.referencesReleased)
            {
                return true;
            }

            var activityIntent = activity?.Intent;
            // GetBooleanExtra returns a plain bool, so the nullable is null only when the activity
            // or its intent is null.
            var showCard = activityIntent?.GetBooleanExtra(RootCheckFragment.ShowRootCheckIntentDataKey, false);
            if (!showCard.HasValue)
            {
                return true;
            }

            // The flag goes to this fragment's view model even when the overlay ends up being
            // allowed.
            this.ViewModel.SetKeepDefaultFlags(showCard.Value);
            if (!showCard.Value)
            {
                return true;
            }

            // Refuses the overlay and has the given fragment run its show-card fade instead.
            cardFragment.ShowCardDirectly();
            return false;
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Disposes only these five views and nulls them, so later null checks skip them. After
            // this, referencesReleased marks the fragment for CanShowFragmentOver.
            this.cardViewPager?.Dispose();
            this.cardViewPager = null;
            this.digitalCard?.Dispose();
            this.digitalCard = null;
            this.backButton?.Dispose();
            this.backButton = null;
            this.toolbar?.Dispose();
            this.toolbar = null;
            this.infoButton?.Dispose();
            this.infoButton = null;
            this.referencesReleased = true;
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            // The single-card layout binds the selected card to the card view and to its
            // description text, and stops here so the stack bindings never touch the missing stack
            // view.
            if (this.isSingleCardLayout)
            {
                this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.SelectedCard, () => this.digitalCard!.Data, ListStyle.Third, null, null));
                this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.SelectedCard, () => this.cardDescriptionTextView!.Text, ListStyle.Third, null, null).WithConverter(this.GetCardDescription));
                return;
            }

            // The converter copies the card list into an array for the stack, and a null list
            // stays null.
            this.RegisterBinding(BindingExtensions.BindPropertyPair(this, () => this.ViewModel.MembershipCards, () => this.cardViewPager!.Cards, ListStyle.Third, null, null).WithConverter(cards => cards?.ToArray()));
            // Every change of the hint flag calls ShowMultiCardHintDialog, which itself checks
            // both the flag and the shown state.
            this.RegisterBinding(BindingExtensions.BindProperty(this, () => this.ViewModel.ShowMultiCardHint, ListStyle.First, false, false).OnValueChanged(this.ShowMultiCardHintDialog));
        }

        private void SetUpToolbarForDynamicNavigation(global::Android.App.Activity? activity, Toolbar? toolbar)
        {
            if (toolbar == null)
            {
                return;
            }

            // Nothing happens unless the activity is an AppCompatActivity.
            if (activity is AppCompatActivity appCompatActivity)
            {
                toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
                appCompatActivity.SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
                appCompatActivity.SetSupportActionBar(toolbar);
            }
        }

        /// <summary>
        /// Called through CanShowFragmentOver on a fragment that is already showing. It hides the
        /// NFC pulse and text and shows the card image, then starts the fade.
        /// FadeIntoMembershipCard returns at once when the image is already fully visible.
        /// </summary>
        private void ShowCardDirectly()
        {
            if (this.isSingleCardLayout)
            {
                return;
            }

            this.nfcView!.Visibility = ViewStates.Gone;
            this.textViewLoadingNfcText!.Visibility = ViewStates.Gone;
            this.imageViewLoadingNfc!.Visibility = ViewStates.Visible;
            this.FadeIntoMembershipCard();
            this.showCardDirectly = false;
        }

        private void ShowMultiCardHintDialog()
        {
            // Shows nothing when the flag is off or the dialog was already shown in this or an
            // earlier instance.
            if (!this.ViewModel.ShowMultiCardHint || this.restoredMultiPolicyHintState)
            {
                return;
            }

            var dialogSheet = new CardSizeDialogFragment();

            // Local handler that unsubscribes itself and clears the view model flag, so the
            // binding will not bring the dialog back after it is dismissed.
            void OnDialogDismissed(object? sender, EventArgs e)
            {
                dialogSheet.Dismissed -= OnDialogDismissed;
                this.ViewModel.ShowMultiCardHint = false;
            }

            dialogSheet.Show(this.ChildFragmentManager, "PolicyHintBottomSheet");
            dialogSheet.Dismissed += OnDialogDismissed;
            // Marked as shown at once, without waiting for dismissal, so a flag change before
            // dismissal cannot open a second sheet.
            this.restoredMultiPolicyHintState = true;
        }

        private void SetUpInterfaceForNfc()
        {
            if (this.showCardDirectly)
            {
                // Direct display skips all NFC state views and goes straight to the fade into the
                // card.
                this.FadeIntoMembershipCard();
                this.showCardDirectly = false;
            }
            else
            {
                // Both conditions must hold to show the pulse. If NFC is present but off, the
                // error text asks to enable it and the action button is shown. If NFC is absent,
                // the not-available message shows and the button is hidden.
                bool nfcTurnedOnAndAvailable = this.ViewModel.IsNfcAvailable && this.ViewModel.IsNfcTurnedOn;
                if (nfcTurnedOnAndAvailable)
                {
                    this.nfcView!.Visibility = ViewStates.Visible;
                    this.textViewLoadingNfcText!.Visibility = ViewStates.Visible;
                    this.nfcView.StartPulse();
                }
                else
                {
                    this.textViewNfcError!.Text = this.GetString(this.ViewModel.IsNfcAvailable ? Resource.String.nfc_not_enabled_message : Resource.String.nfc_not_available);
                    this.buttonNfcAction!.Visibility = this.ViewModel.IsNfcAvailable && !this.ViewModel.IsNfcTurnedOn ? ViewStates.Visible : ViewStates.Gone;
                }

                // The two stripes are exclusive: one is shown in the ready state and the other in
                // the error state.
                this.viewStripe!.Visibility = nfcTurnedOnAndAvailable ? ViewStates.Visible : ViewStates.Gone;
                this.stripeViewNfc!.Visibility = nfcTurnedOnAndAvailable ? ViewStates.Gone : ViewStates.Visible;
            }

            // A card image that is still partly visible gets the delayed reverse fade. It runs on
            // a worker task with no cancellation token, so no later fade can cancel it.
            if (this.imageViewLoadingNfc != null && this.imageViewLoadingNfc.Alpha > 0)
            {
                Task.Run(() => this.CardDisplayTransitions());
            }
        }

        /// <summary>
        /// Waits the 700 ms delay and then posts the reverse fade to the UI thread. A card image
        /// that is already gone and fully transparent needs no reversal, so the method returns
        /// without waiting. Cancellation during or right after the delay throws
        /// OperationCanceledException.
        /// </summary>
        private async Task CardDisplayTransitions(CancellationToken cancellationToken)
        {
            if (this.imageViewLoadingNfc != null &&
                this.imageViewLoadingNfc.Visibility == ViewStates.Gone && this.imageViewLoadingNfc.Alpha < float.Epsilon)
            {
                return;
            }

            await Task.Delay(NfcCardFragment.CardFragmentAlphaAnimationDelay, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();
            if (this.imageViewLoadingNfc != null)
            {
                // Does nothing if the fragment is no longer attached to an activity.
                this.Activity?.RunOnUiThread(this.ReverseCardDisplayTransitions);
            }
        }

        private void FadeIntoMembershipCard()
        {
            AnimatorSet? cardTransition = null;

            // With no card image there is nothing to fade into.
            if (this.imageViewLoadingNfc is null)
            {
                return;
            }

            // An image that is visible at alpha 1 means the card is already shown, so no new
            // animation is started.
            if (this.imageViewLoadingNfc.Visibility == ViewStates.Visible && Math.Abs(this.imageViewLoadingNfc.Alpha - 1) < float.Epsilon)
            {
                return;
            }

            // A gone image is first made visible at alpha 0 so the fade-in starts from transparent
            // instead of popping in.
            if (this.imageViewLoadingNfc.Visibility == ViewStates.Gone)
            {
                this.imageViewLoadingNfc.Alpha = 0;
                this.imageViewLoadingNfc.Visibility = ViewStates.Visible;
            }

            this.nfcView!.StopPulse();

            var animatorSetForward = new AnimatorSet();

            // The NFC view and its text fade from their current alpha to 0 together. Starting from
            // the current alpha avoids a jump if a fade was interrupted.
            animatorSetForward.PlayTogether(this.ObjectAnimate(this.nfcView, this.nfcView.Alpha, 0, TransitionsAlphaAnimationDuration)!, this.ObjectAnimate(this.textViewLoadingNfcText, this.textViewLoadingNfcText!.Alpha, 0, TransitionsAlphaAnimationDuration)!);

            cardTransition = new AnimatorSet();
            // The card image fade-in starts only after both fade-outs finish, so the forward path
            // takes 300 ms and then 250 ms.
            cardTransition.PlaySequentially(animatorSetForward, this.ObjectAnimate(this.imageViewLoadingNfc, this.imageViewLoadingNfc.Alpha, 1, CardFragmentAlphaAnimationDuration)!);
            cardTransition.AnimationEnd += this.FadeIntoMembershipCardAnimationEnded;
            // If the whole sequence is cancelled, TransitionsSetAnimationEnded hides the card
            // image and restores the NFC view and text.
            cardTransition.AnimationCancel += this.TransitionsSetAnimationEnded;
            cardTransition.Start();
        }

        /// <summary>
        /// Builds a linear alpha animator from start to end over the given duration. The
        /// AnimationEnd handler it attaches unsubscribes and disposes each animator once it
        /// completes. Returns null only if ObjectAnimator.OfFloat does.
        /// </summary>
        private ValueAnimator? ObjectAnimate(View? view, float startAlpha, float endAlpha,
            TimeSpan duration)
        {
            var animator = ObjectAnimator.OfFloat(view, AlphaPropertyName, startAlpha, endAlpha);
            if (animator != null)
            {
                animator.SetDuration((long)duration.TotalMilliseconds);
            }

            animator?.SetInterpolator(new global::Android.Views.Animations.LinearInterpolator());
            if (animator != null)
            {
                animator.AnimationEnd += this.OnCardFragmentAnimationEnd;
            }

            return animator;
        }

        /// <summary>
        /// Runs when the forward fade set completes. It cancels any earlier pending reverse, then
        /// waits for the new one. Catching the cancellation keeps a newer fade from faulting this
        /// async void handler.
        /// </summary>
        private async void FadeIntoMembershipCardAnimationEnded(object? sender, EventArgs e)
        {
            if (sender is ValueAnimator valueAnimator)
            {
                valueAnimator.AnimationEnd -= this.FadeIntoMembershipCardAnimationEnded;
                valueAnimator.AnimationEnd -= this.TransitionsSetAnimationEnded;
            }

            this.cardDisplayTransitionsCancellationToken?.Cancel();
            this.cardDisplayTransitionsCancellationToken = new CancellationTokenSource();
            var cancellationToken = this.cardDisplayTransitionsCancellationToken.Token;

            try
            {
                await this.CardDisplayTransitions(cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Keeps the view model's selected card in step with the card on top of the stack.
        /// </summary>
        private void OnSelectedMembershipCardChange(object? sender, DigitalCard3 card) => this.ViewModel.SelectedCard = card;

        private void InfoButtonClick(object? sender, EventArgs e)
        {
            var helpFragment = new HelpContentsFragment(this.ViewModel);
            var mainActivity = this.Activity as MainActivity;
            // The help screen gets the same view model instance. Nothing happens unless the host
            // is MainActivity.
            mainActivity?.NavigateTo(() => helpFragment, nameof(NfcCardFragment), null, true, false);
        }

        private void ActionButtonClick(object? sender, EventArgs e) => this.ViewModel.ShowNfcSettingsCommand.Execute(null);

        /// <summary>
        /// Restores the NFC waiting state when the reverse sequence is cancelled: hides the card
        /// image, resets the NFC view and text to full alpha and restarts the pulse.
        /// </summary>
        private void CardDisplayTransitionsAnimationCancelled(object? sender, EventArgs e)
        {
            if (sender is ValueAnimator valueAnimator)
            {
                valueAnimator.AnimationCancel -= this.CardDisplayTransitionsAnimationCancelled;
                valueAnimator.AnimationEnd -= this.CardDisplayTransitionsAnimationEnded;
            }

            if (this.imageViewLoadingNfc != null)
            {
                this.imageViewLoadingNfc.Visibility = ViewStates.Gone;
            }

            if (this.nfcView != null)
            {
                this.nfcView.Alpha = 1;
                this.nfcView.StartPulse();
            }

            if (this.textViewLoadingNfcText != null)
            {
                this.textViewLoadingNfcText.Alpha = 1;
            }
        }

        /// <summary>
        /// Ignores any sender that is not an ObjectAnimator. Otherwise it removes itself and
        /// disposes the animator, so each single-view fade is released after it ends.
        /// </summary>
        private void OnCardFragmentAnimationEnd(object? sender, EventArgs e)
        {
            if (!(sender is ObjectAnimator objectAnimator))
            {
                return;
            }

            objectAnimator.AnimationEnd -= this.OnCardFragmentAnimationEnd;
            objectAnimator.Dispose();
        }

        /// <summary>
        /// Cancel handler for the forward sequence. Like the reverse cancel handler, it hides the
        /// card image and puts the NFC view and text back at full alpha with the pulse running.
        /// </summary>
        private void TransitionsSetAnimationEnded(object? sender, EventArgs e)
        {
            if (sender is ValueAnimator valueAnimator)
            {
                valueAnimator.AnimationEnd -= this.FadeIntoMembershipCardAnimationEnded;
                valueAnimator.AnimationEnd -= this.TransitionsSetAnimationEnded;
            }

            if (this.imageViewLoadingNfc != null)
            {
                this.imageViewLoadingNfc.Visibility = ViewStates.Gone;
            }

            if (this.textViewLoadingNfcText != null)
            {
                this.textViewLoadingNfcText.Alpha = 1;
            }

            if (this.nfcView != null)
            {
                this.nfcView.Alpha = 1;
                this.nfcView.StartPulse();
            }
        }

        /// <summary>
        /// Runs after the reverse fade completes. It rebuilds the NFC interface with the same rules
        /// as SetUpInterfaceForNfc, but does nothing for the single-card layout.
        /// </summary>
        private void CardDisplayTransitionsAnimationEnded(object? sender, EventArgs e)
        {
            if (sender is ValueAnimator valueAnimator)
            {
                valueAnimator.AnimationCancel -= this.CardDisplayTransitionsAnimationCancelled;
                valueAnimator.AnimationEnd -= this.CardDisplayTransitionsAnimationEnded;
            }

            bool nfcTurnedOnAndAvailable = this.ViewModel.IsNfcAvailable && this.ViewModel.IsNfcTurnedOn;
            if (this.isSingleCardLayout)
            {
                return;
            }

            if (nfcTurnedOnAndAvailable)
            {
                this.textViewLoadingNfcText!.Visibility = ViewStates.Visible;
                this.nfcView!.Visibility = ViewStates.Visible;
                this.nfcView?.StartPulse();
            }
            else
            {
                this.textViewNfcError!.Text = this.GetString(this.ViewModel.IsNfcAvailable ? Resource.String.nfc_not_enabled_message : Resource.String.nfc_not_available);
                this.buttonNfcAction!.Visibility = this.ViewModel.IsNfcAvailable && !this.ViewModel.IsNfcTurnedOn ? ViewStates.Visible : ViewStates.Gone;
            }

            this.viewStripe!.Visibility = nfcTurnedOnAndAvailable ? ViewStates.Visible : ViewStates.Gone;
            this.stripeViewNfc!.Visibility = nfcTurnedOnAndAvailable ? ViewStates.Gone : ViewStates.Visible;
        }

        private void ToolbarNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e) => this.OnBackPressed();

        private void BackButtonClick(object? sender, EventArgs e)
        {
            this.OnBackPressed();
        }

        private void OnBackPressed()
        {
            // Hands PopBackStack to the view model's back command as its parameter, so the command
            // decides whether and when the back stack is popped.
            this.ViewModel.GoBackCommand.Execute(new Action(this.PopBackStack));
        }

        private void PopBackStack()
        {
            // Pops synchronously, so the fragment change is applied before the method returns.
            this.Activity?.SupportFragmentManager.PopBackStackImmediate();
        }

        private string GetCardDescription(DigitalCard3? card)
        {
            // A null card gives an empty description. Otherwise the result is the go_back string,
            // a space, and the card number formatted by FormatLongNumber.
            return card != null ? GetString(Resource.String.go_back) + " " + StringExtensions.FormatLongNumber(card.CardNumber) : string.Empty;
        }

        /// <summary>
        /// Overload used from SetUpInterfaceForNfc. It passes CancellationToken.None, so this path
        /// is never cancelled.
        /// </summary>
        private Task CardDisplayTransitions() => this.CardDisplayTransitions(CancellationToken.None);

        /// <summary>
        /// Reverses the forward fade. It first fades the card image to 0 over 300 ms, then fades
        /// the NFC text and NFC view back to 1 together over another 300 ms. It returns without
        /// animating if the card image or the text view is missing.
        /// </summary>
        private void ReverseCardDisplayTransitions()
        {
            AnimatorSet? cardTransition = null;
            if (this.imageViewLoadingNfc == null || this.textViewLoadingNfcText == null)
            {
                return;
            }

            var animatorSetBackwards = new AnimatorSet();

            animatorSetBackwards.PlayTogether(this.ObjectAnimate(this.textViewLoadingNfcText, this.textViewLoadingNfcText.Alpha, 1, TransitionsAlphaAnimationDuration)!, this.ObjectAnimate(this.nfcView!, this.nfcView!.Alpha, 1, TransitionsAlphaAnimationDuration)!);

            cardTransition = new AnimatorSet();

            cardTransition.PlaySequentially(this.ObjectAnimate(this.imageViewLoadingNfc, this.imageViewLoadingNfc.Alpha, 0, TransitionsAlphaAnimationDuration)!, animatorSetBackwards);
            // A completed reverse rebuilds the NFC interface, and a cancelled one restores the
            // waiting state directly.
            cardTransition.AnimationEnd += this.CardDisplayTransitionsAnimationEnded;
            cardTransition.AnimationCancel += this.CardDisplayTransitionsAnimationCancelled;

            cardTransition.Start();
        }
    }
}
