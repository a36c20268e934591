/*
 * Runs a PIN lock screen whose digit buttons and hardware number keys all drive the same
 * LockScreenViewModel commands, while six indicator circles track how many digits are entered
 * through bindings to IsPin1Set…IsPin6Set. View lookups are cached lazily in paired fields, so
 * they only work once OnCreateView has produced a view; OnDestroyView drops the cache and
 * ReleaseAndroidReferences disposes the Java peers. The view model's PinValidated event is handled
 * only between OnResume and OnPause, and a failed result in Toggle.Second mode shakes the
 * indicator row. Window insets flow from a weakly held listener into ApplyWindowInsets, which pads
 * the root layout above the system bars.
 */
namespace App.Claims;

public class PinEntryFragment : BindableActivity<LockScreenViewModel>
{
    /// <summary>
    /// Parameterless constructor used when Android recreates the fragment itself; the view model
    /// then comes from ViewModelForReattach.
    /// </summary>
    public PinEntryFragment()
    {
    }

    /// <summary>
    /// Supplies the view model directly; it is handed to the base class.
    /// </summary>
    public PinEntryFragment(LockScreenViewModel viewModel) : base(viewModel)
    {
    }

    /// <summary>
    /// Xamarin runtime constructor for wrapping an existing Java instance from its JNI handle.
    /// </summary>
    public PinEntryFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    /// <summary>
    /// Each private field caches the result of the FindViewById call in the property below it.
    /// Reading a property before the view exists would dereference a null View, so every property
    /// is only usable from OnViewCreated onward.
    /// </summary>
    private Android.Widget.LinearLayout pinDisplayLayout;
    public Android.Widget.LinearLayout PinDisplayLayout => pinDisplayLayout ?? (pinDisplayLayout = View.FindViewById<Android.Widget.LinearLayout>(Resource.Id.pin_circles));
    private Android.Widget.ImageButton backspaceButton;
    public Android.Widget.ImageButton BackspaceButton => backspaceButton ?? (backspaceButton = View.FindViewById<Android.Widget.ImageButton>(Resource.Id.backspace_button));
    private PinButton2 eightButton;
    public PinButton2 EightButton => eightButton ?? (eightButton = View.FindViewById<PinButton2>(Resource.Id.eight_button));
    private PinButton2 fiveButton;
    public PinButton2 FiveButton => fiveButton ?? (fiveButton = View.FindViewById<PinButton2>(Resource.Id.five_button));
    private Android.Widget.Button forgotPinButton;
    public Android.Widget.Button ForgotPinButton => forgotPinButton ?? (forgotPinButton = View.FindViewById<Android.Widget.Button>(Resource.Id.forgot_pin));
    private PinButton2 fourButton;
    public PinButton2 FourButton => fourButton ?? (fourButton = View.FindViewById<PinButton2>(Resource.Id.four_button));
    private PinButton2 nineButton;
    public PinButton2 NineButton => nineButton ?? (nineButton = View.FindViewById<PinButton2>(Resource.Id.nine_button));
    private PinButton2 oneButton;
    public PinButton2 OneButton => oneButton ?? (oneButton = View.FindViewById<PinButton2>(Resource.Id.one_button));
    private Android.Widget.Button pin1Button;
    public Android.Widget.Button Pin1Button => pin1Button ?? (pin1Button = View.FindViewById<Android.Widget.Button>(Resource.Id.pin1_circle));
    private Android.Widget.Button pin2Button;
    public Android.Widget.Button Pin2Button => pin2Button ?? (pin2Button = View.FindViewById<Android.Widget.Button>(Resource.Id.pin2_circle));
    private Android.Widget.Button pin3Button;
    public Android.Widget.Button Pin3Button => pin3Button ?? (pin3Button = View.FindViewById<Android.Widget.Button>(Resource.Id.pin3_circle));
    private Android.Widget.Button pin4Button;
    public Android.Widget.Button Pin4Button => pin4Button ?? (pin4Button = View.FindViewById<Android.Widget.Button>(Resource.Id.pin4_circle));
    private Android.Widget.Button pin5Button;
    public Android.Widget.Button Pin5Button => pin5Button ?? (pin5Button = View.FindViewById<Android.Widget.Button>(Resource.Id.pin5_circle));
    private Android.Widget.Button pin6Button;
    public Android.Widget.Button Pin6Button => pin6Button ?? (pin6Button = View.FindViewById<Android.Widget.Button>(Resource.Id.pin6_circle));
    private PinButton2 sevenButton;
    public PinButton2 SevenButton => sevenButton ?? (sevenButton = View.FindViewById<PinButton2>(Resource.Id.seven_button));
    private PinButton2 sixButton;
    public PinButton2 SixButton => sixButton ?? (sixButton = View.FindViewById<PinButton2>(Resource.Id.six_button));
    private PinButton2 threeButton;
    public PinButton2 ThreeButton => threeButton ?? (threeButton = View.FindViewById<PinButton2>(Resource.Id.three_button));
    private PinButton2 twoButton;
    public PinButton2 TwoButton => twoButton ?? (twoButton = View.FindViewById<PinButton2>(Resource.Id.two_button));
    private PinButton2 zeroButton;
    public PinButton2 ZeroButton => zeroButton ?? (zeroButton = View.FindViewById<PinButton2>(Resource.Id.zero_button));

    /// <summary>
    /// Inflates without attaching to container (false), because the fragment manager adds the
    /// returned view itself.
    /// </summary>
    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.PinLockFragment, container, false);
    }

    /// <summary>
    /// Created once per fragment in SetupWindowInsets and reused on later view creations until
    /// ReleaseAndroidReferences disposes it.
    /// </summary>
    private AndroidX.Core.View.IOnApplyWindowInsetsListener insetsListener;
    /// <summary>
    /// Last insets applied, kept so ApplyWindowInsets can skip repeated identical dispatches.
    /// </summary>
    private AndroidX.Core.View.WindowInsetsCompat lastInsets;

    public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        this.SetupWindowInsets(view);
    }

    /// <summary>
    /// Commands are bound here rather than in the constructor because the button properties need
    /// the inflated View.
    /// </summary>
    public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);
        BindingFactory.BindCommand(OneButton, ViewModel.OneCommand);
        BindingFactory.BindCommand(TwoButton, ViewModel.TwoCommand);
        BindingFactory.BindCommand(ThreeButton, ViewModel.ThreeCommand);
        BindingFactory.BindCommand(FourButton, ViewModel.FourCommand);
        BindingFactory.BindCommand(FiveButton, ViewModel.FiveCommand);
        BindingFactory.BindCommand(SixButton, ViewModel.SixCommand);
        BindingFactory.BindCommand(SevenButton, ViewModel.SevenCommand);
        BindingFactory.BindCommand(EightButton, ViewModel.EightCommand);
        BindingFactory.BindCommand(NineButton, ViewModel.NineCommand);
        BindingFactory.BindCommand(ZeroButton, ViewModel.ZeroCommand);
        // Backspace is bound through BindEvent with an event name taken from StringTable3, not
        // through BindCommand like the other buttons.
        BindingFactory.BindEvent(BackspaceButton, StringTable3.Get(13825), ViewModel.BackspaceCommand);
        BindingFactory.BindCommand(ForgotPinButton, ViewModel.ForgotPinCommand);
    }

    /// <summary>
    /// Nulls every cache without disposing, so that after the view is recreated the properties look
    /// up the new widgets instead of returning stale ones from the destroyed hierarchy. lastInsets
    /// is cleared too, so the first insets on a new view are always applied.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        pin1Button = null;
        pin2Button = null;
        pin3Button = null;
        pin4Button = null;
        pin5Button = null;
        pin6Button = null;
        forgotPinButton = null;
        oneButton = null;
        twoButton = null;
        threeButton = null;
        fourButton = null;
        fiveButton = null;
        sixButton = null;
        sevenButton = null;
        eightButton = null;
        nineButton = null;
        zeroButton = null;
        backspaceButton = null;
        pinDisplayLayout = null;
        lastInsets = null;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnPause keeps exactly one handler attached while
    /// visible; subscribing elsewhere without the matching removal would play the error animation
    /// once per extra subscription.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        ViewModel.PinValidated += this.OnPinValidated;
    }

    public override void OnPause()
    {
        base.OnPause();
        ViewModel.PinValidated -= this.OnPinValidated;
    }

    /// <summary>
    /// Maps top-row and numeric-keypad digits to the same command, so pressing Numpad7 or Num7
    /// behaves like tapping SevenButton. Any other key code, including backspace, matches no case
    /// and does nothing; keyEvent is not read.
    /// </summary>
    public void HandleKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent keyEvent)
    {
        switch (keyCode)
        {
            case Android.Views.Keycode.Num0:
            case Android.Views.Keycode.Numpad0:
                ViewModel.ZeroCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num1:
            case Android.Views.Keycode.Numpad1:
                ViewModel.OneCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num2:
            case Android.Views.Keycode.Numpad2:
                ViewModel.TwoCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num3:
            case Android.Views.Keycode.Numpad3:
                ViewModel.ThreeCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num4:
            case Android.Views.Keycode.Numpad4:
                ViewModel.FourCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num5:
            case Android.Views.Keycode.Numpad5:
                ViewModel.FiveCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num6:
            case Android.Views.Keycode.Numpad6:
                ViewModel.SixCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num7:
            case Android.Views.Keycode.Numpad7:
                ViewModel.SevenCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num8:
            case Android.Views.Keycode.Numpad8:
                ViewModel.EightCommand.Execute(null);
                break;
            case Android.Views.Keycode.Num9:
            case Android.Views.Keycode.Numpad9:
                ViewModel.NineCommand.Execute(null);
                break;
        }
    }

    /// <summary>
    /// Resolves the view model from the shared Autofac container when the fragment was created
    /// without one.
    /// </summary>
    protected override LockScreenViewModel ViewModelForReattach()
    {
        return Autofac.ResolutionExtensions.Resolve<LockScreenViewModel>(ContainerBootstrap.Container);
    }

    /// <summary>
    /// Disposes the managed wrappers of the cached widgets, insets and listener and nulls them; a
    /// later SetupWindowInsets call sees the null listener and creates a fresh one.
    /// </summary>
    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();
        if (pinDisplayLayout is not null)
        {
            pinDisplayLayout.Dispose();
            pinDisplayLayout = null;
        }

        if (pin1Button is not null)
        {
            pin1Button.Dispose();
            pin1Button = null;
        }

        if (pin2Button is not null)
        {
            pin2Button.Dispose();
            pin2Button = null;
        }

        if (pin3Button is not null)
        {
            pin3Button.Dispose();
            pin3Button = null;
        }

        if (pin4Button is not null)
        {
            pin4Button.Dispose();
            pin4Button = null;
        }

        if (pin5Button is not null)
        {
            pin5Button.Dispose();
            pin5Button = null;
        }

        if (pin6Button is not null)
        {
            pin6Button.Dispose();
            pin6Button = null;
        }

        if (forgotPinButton is not null)
        {
            forgotPinButton.Dispose();
            forgotPinButton = null;
        }

        if (oneButton is not null)
        {
            oneButton.Dispose();
            oneButton = null;
        }

        if (twoButton is not null)
        {
            twoButton.Dispose();
            twoButton = null;
        }

        if (threeButton is not null)
        {
            threeButton.Dispose();
            threeButton = null;
        }

        if (fourButton is not null)
        {
            fourButton.Dispose();
            fourButton = null;
        }

        if (fiveButton is not null)
        {
            fiveButton.Dispose();
            fiveButton = null;
        }

        if (sixButton is not null)
        {
            sixButton.Dispose();
            sixButton = null;
        }

        if (sevenButton is not null)
        {
            sevenButton.Dispose();
            sevenButton = null;
        }

        if (eightButton is not null)
        {
            eightButton.Dispose();
            eightButton = null;
        }

        if (nineButton is not null)
        {
            nineButton.Dispose();
            nineButton = null;
        }

        if (zeroButton is not null)
        {
            zeroButton.Dispose();
            zeroButton = null;
        }

        if (backspaceButton is not null)
        {
            backspaceButton.Dispose();
            backspaceButton = null;
        }

        if (lastInsets is not null)
        {
            lastInsets.Dispose();
            lastInsets = null;
        }

        if (insetsListener is not null)
        {
            insetsListener.Dispose();
            insetsListener = null;
        }
    }

    /// <summary>
    /// Each indicator circle's Enabled state follows one IsPinNSet flag, so after three digits
    /// circles 1–3 are enabled and 4–6 are not.
    /// </summary>
    protected override void SetBindings()
    {
        this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.IsPin1Set, () => Pin1Button.Enabled, ListStyle.Third, false, false));
        this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.IsPin2Set, () => Pin2Button.Enabled, ListStyle.Third, false, false));
        this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.IsPin3Set, () => Pin3Button.Enabled, ListStyle.Third, false, false));
        this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.IsPin4Set, () => Pin4Button.Enabled, ListStyle.Third, false, false));
        this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.IsPin5Set, () => Pin5Button.Enabled, ListStyle.Third, false, false));
        this.AddBinding(BindingFactory.CreateBinding(this, () => ViewModel.IsPin6Set, () => Pin6Button.Enabled, ListStyle.Third, false, false));
    }

    /// <summary>
    /// Clears partly entered digits so a user returning to the screen starts from an empty PIN.
    /// </summary>
    protected override void OnFragmentDisappeared()
    {
        base.OnFragmentDisappeared();
        ViewModel.ResetPin();
    }

    /// <summary>
    /// Only results for Toggle.Second are handled; other modes are ignored here even if they fail.
    /// A successful validation produces no visual response from this method.
    /// </summary>
    private void OnPinValidated(object sender, ModeResultEventArgs e)
    {
        if (e.Mode != Toggle.Second)
        {
            return;
        }

        if (!e.IsSuccess)
        {
            this.PlayErrorAnimation();
        }
    }

    /// <summary>
    /// Loads the animation by a numeric resource id and runs it on the row of PIN circles, so the
    /// whole row moves together.
    /// </summary>
    private void PlayErrorAnimation()
    {
        var animation = Android.Views.Animations.AnimationUtils.LoadAnimation(
            this.Activity,
            2130772042);
        this.PinDisplayLayout.StartAnimation(animation);
    }

    /// <summary>
    /// The listener is attached to the view passed in from OnViewCreated, so each new view gets it.
    /// </summary>
    private void SetupWindowInsets(Android.Views.View view)
    {
        if (this.insetsListener is null)
        {
            this.insetsListener = new WindowInsetsListener(this);
        }

        AndroidX.Core.View.ViewCompat.SetOnApplyWindowInsetsListener(view, this.insetsListener);
        // LayoutStable with LayoutFullscreen lets the content draw under the status bar; the
        // bottom padding set in ApplyWindowInsets is what keeps the keypad clear of the navigation
        // bar.
        this.View.SystemUiVisibility = (Android.Views.StatusBarVisibility)(Android.Views.SystemUiFlags.LayoutStable |
                                                                           Android.Views.SystemUiFlags.
                                                                               LayoutFullscreen);
    }

    /// <summary>
    /// Called for each dispatch of insets. Only when they differ from lastInsets does it set
    /// root_layout's bottom padding to the system window bottom inset and request a layout; for
    /// example, an inset of 48 pixels becomes 48 pixels of bottom padding, and an identical second
    /// dispatch changes nothing.
    /// </summary>
    private AndroidX.Core.View.WindowInsetsCompat ApplyWindowInsets(AndroidX.Core.View.WindowInsetsCompat insets)
    {
        if (!AndroidX.Core.Util.ObjectsCompat.Equals(this.lastInsets, insets))
        {
            this.lastInsets = insets;
            var insetsLayout = this.View.FindViewById<Android.Widget.LinearLayout>(Resource.Id.root_layout);
            if (insetsLayout is not null)
            {
                // Start, top and end padding are forced to 0, replacing any padding the layout
                // declared.
                insetsLayout.SetPaddingRelative(0, 0, 0, insets.SystemWindowInsetBottom);
            }

            this.View.RequestLayout();
        }

        // The insets are returned unconsumed, so child views still receive them.
        return insets;
    }

    /// <summary>
    /// Holds the fragment only through a weak reference, so the listener stored on the view does
    /// not keep the fragment alive after it is gone.
    /// </summary>
    private class WindowInsetsListener : Java.Lang.Object, AndroidX.Core.View.IOnApplyWindowInsetsListener
    {
        private readonly System.WeakReference<PinEntryFragment> fragmentReference;

        public WindowInsetsListener(PinEntryFragment fragment)
        {
            this.fragmentReference = new System.WeakReference<PinEntryFragment>(fragment);
        }

        /// <summary>
        /// Runtime-created instances have no fragment reference, which is why OnApplyWindowInsets
        /// checks for null.
        /// </summary>
        public WindowInsetsListener(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public AndroidX.Core.View.WindowInsetsCompat OnApplyWindowInsets(
            Android.Views.View view,
            AndroidX.Core.View.WindowInsetsCompat insets)
        {
            // If there is no reference or the fragment has been collected, the insets pass through
            // untouched.
            if (this.fragmentReference is null ||
                !this.fragmentReference.TryGetTarget(out var fragment))
            {
                return insets;
            }

            return fragment.ApplyWindowInsets(insets);
        }
    }
}
