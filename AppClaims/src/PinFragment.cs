/*
 * Runs a PIN-entry screen as an Android fragment bound to a PinLoginViewModel: its ten digit keys,
 * backspace and forgot-PIN button call view-model commands, and six indicator buttons take their
 * Enabled state from IsPin1Set through IsPin6Set. Hardware number keys passed to HandleKeyPress
 * reach the same digit commands. While resumed, the fragment listens for authentication results
 * and shakes the dots panel when a PIN attempt fails. Widgets are looked up lazily and cached in
 * fields; OnDestroyView drops the caches and ReleaseAndroidReferences disposes them. A weakly held
 * insets listener pads a bottom container by the bottom system window inset.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.View;
using AndroidX.Core.Util;
using Autofac;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Claims
{
    public class PinFragment : BindableActivity<PinLoginViewModel>
    {

        /// <summary>
        /// Cached widgets, each filled on first read of its matching property and set back to null
        /// when the view is destroyed.
        /// </summary>
        Button btnPin1;

        Button btnPin2;

        Button btnPin3;

        Button btnPin4;

        Button btnPin5;

        Button btnPin6;

        ImageButton btnBackpace;

        Button btnForgotPin;

        LinearLayout joinCreateTopContainer;

        /// <summary>
        /// Digit keys 0 to 9, cached the same way and wired to the matching view-model commands in
        /// OnActivityCreated.
        /// </summary>
        PinButton2 btnOne;

        PinButton2 btnTwo;

        PinButton2 btnThree;

        PinButton2 btnFour;

        PinButton2 btnFive;

        PinButton2 btnSix;

        PinButton2 btnSeven;

        PinButton2 btnEight;

        PinButton2 btnNine;

        PinButton2 btnZero;

        /// <summary>
        /// Last insets applied, so HandleApplyWindowInsets can skip repeat passes whose insets
        /// equal these.
        /// </summary>
        private WindowInsetsCompat _lastInsets;
        /// <summary>
        /// Created once by SetWindowInsetsListeners and reused across view recreations until
        /// ReleaseAndroidReferences disposes it.
        /// </summary>
        private IOnApplyWindowInsetsListener _onApplyWindowInsetsListener;

        public PinFragment()
        {
        }

        /// <summary>
        /// Hands the view model to the base class rather than resolving one.
        /// </summary>
        public PinFragment(PinLoginViewModel viewModel) : base(viewModel)
        {
        }

        /// <summary>
        /// JNI constructor that the Xamarin.Android runtime uses when it wraps an existing Java
        /// instance.
        /// </summary>
        public PinFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// Every widget property below works the same way: on first read it calls FindViewById on
        /// the current View and stores the result in its field, and later reads return the field.
        /// View must be non-null, so these are usable only after OnCreateView. Because
        /// OnDestroyView nulls the fields, the first read after a new view is created looks the
        /// widget up again in that view.
        /// </summary>
        public LinearLayout PinDotsPanel => joinCreateTopContainer ?? (joinCreateTopContainer = View.FindViewById<LinearLayout>(2131363449));

        public Button Pin1Button => btnPin1 ?? (btnPin1 = View.FindViewById<Button>(2131363443));

        public Button Pin2Button => btnPin2 ?? (btnPin2 = View.FindViewById<Button>(2131363444));

        public Button Pin3Button => btnPin3 ?? (btnPin3 = View.FindViewById<Button>(2131363445));

        public Button Pin4Button => btnPin4 ?? (btnPin4 = View.FindViewById<Button>(2131363446));

        public Button Pin5Button => btnPin5 ?? (btnPin5 = View.FindViewById<Button>(2131363447));

        public Button Pin6Button => btnPin6 ?? (btnPin6 = View.FindViewById<Button>(2131363448));

        public Button ForgotPinButton => btnForgotPin ?? (btnForgotPin = View.FindViewById<Button>(2131362622));

        public PinButton2 OneDigitView => btnOne ?? (btnOne = View.FindViewById<PinButton2>(2131363205));

        public PinButton2 TwoDigitView => btnTwo ?? (btnTwo = View.FindViewById<PinButton2>(2131363975));

        public PinButton2 ThreeDigitView => btnThree ?? (btnThree = View.FindViewById<PinButton2>(2131363907));

        public PinButton2 FourDigitView => btnFour ?? (btnFour = View.FindViewById<PinButton2>(2131362625));

        public PinButton2 FiveDigitView => btnFive ?? (btnFive = View.FindViewById<PinButton2>(2131362609));

        public PinButton2 SixDigitView => btnSix ?? (btnSix = View.FindViewById<PinButton2>(2131363785));

        public PinButton2 SevenDigitView => btnSeven ?? (btnSeven = View.FindViewById<PinButton2>(2131363764));

        public PinButton2 EightDigitView => btnEight ?? (btnEight = View.FindViewById<PinButton2>(2131362484));

        public PinButton2 NineDigitView => btnNine ?? (btnNine = View.FindViewById<PinButton2>(2131363172));

        public PinButton2 ZeroDigitView => btnZero ?? (btnZero = View.FindViewById<PinButton2>(2131364056));

        public ImageButton BackspaceButton => btnBackpace ?? (btnBackpace = View.FindViewById<ImageButton>(2131362062));

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view to the
            // container itself.
            return inflater.Inflate(2131558787, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Registers the insets listener on the new root view each time a view is created,
            // because the previous view goes away with OnDestroyView.
            SetWindowInsetsListeners(view);
            ScreenName = StringTable.Text001;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The commands are bound here, after the view exists, so the lazy widget lookups find
            // their targets and ViewModel is available.
            base.OnActivityCreated(savedInstanceState);

            BindingFactory2.SetSearchCommand(OneDigitView, ViewModel.OneCommand);
            BindingFactory2.SetSearchCommand(TwoDigitView, ViewModel.TwoCommand);
            BindingFactory2.SetSearchCommand(ThreeDigitView, ViewModel.ThreeCommand);
            BindingFactory2.SetSearchCommand(FourDigitView, ViewModel.FourCommand);
            BindingFactory2.SetSearchCommand(FiveDigitView, ViewModel.FiveCommand);
            BindingFactory2.SetSearchCommand(SixDigitView, ViewModel.SixCommand);
            BindingFactory2.SetSearchCommand(SevenDigitView, ViewModel.SevenCommand);
            BindingFactory2.SetSearchCommand(EightDigitView, ViewModel.EightCommand);
            BindingFactory2.SetSearchCommand(NineDigitView, ViewModel.NineCommand);
            BindingFactory2.SetSearchCommand(ZeroDigitView, ViewModel.ZeroCommand);
            // Backspace is the only control bound with SetCommand, which also takes a string
            // looked up from ResourceStrings.
            BindingFactory2.SetCommand(BackspaceButton, ResourceStrings.GetString(21372), ViewModel.BackspaceCommand);
            BindingFactory2.SetSearchCommand(ForgotPinButton, ViewModel.ForgotPinCommand);
        }

        public override void OnDestroyView()
        {
            // Clearing the caches means a recreated view is never served widgets from the old,
            // detached view.
            base.OnDestroyView();
            btnPin1 = null;
            btnPin2 = null;
            btnPin3 = null;
            btnPin4 = null;
            btnPin5 = null;
            btnPin6 = null;
            btnForgotPin = null;
            btnOne = null;
            btnTwo = null;
            btnThree = null;
            btnFour = null;
            btnFive = null;
            btnSix = null;
            btnSeven = null;
            btnEight = null;
            btnNine = null;
            btnZero = null;
            btnBackpace = null;
            joinCreateTopContainer = null;
            // With _lastInsets null, the first inset pass on the next view always differs from it,
            // so the padding is applied again.
            _lastInsets = null;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps the handler attached only while
            // the fragment is resumed. Because the two calls are paired, repeated resume and pause
            // cycles never attach it twice.
            ViewModel.AuthenticationStatusChanged += ViewModelOnAuthenticationStatusChanged;
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.AuthenticationStatusChanged -= ViewModelOnAuthenticationStatusChanged;
        }

        /// <summary>
        /// Reacts only to results whose Mode is AuthMode.Pin; results for any other mode are
        /// ignored. A successful PIN result does nothing here, and a failed one shakes the dots
        /// panel.
        /// </summary>
        private void ViewModelOnAuthenticationStatusChanged(object sender, LoginResultEventArgs loginResultEventArgs)
        {
            if (loginResultEventArgs.Mode != AuthMode.Pin) return;

            if (!loginResultEventArgs.IsSuccess)
            {
                ApplyShakeAnimation();
            }
        }

        private void ApplyShakeAnimation()
        {
            // Loads the animation from a resource using the Activity as context, so this must run
            // while the fragment is attached.
            var pinShake = AnimationUtils.LoadAnimation(Activity, 2130772048);
            PinDotsPanel.StartAnimation(pinShake);
        }

        /// <summary>
        /// Maps both the top-row and numpad keycodes for each digit to the same view-model command.
        /// For example, Keycode.Numpad7 and Keycode.Num7 both run SevenCommand. Any other keycode,
        /// including delete, falls through the switch and does nothing.
        /// </summary>
        public void HandleKeyPress(Keycode keycode, KeyEvent keyEvent)
        {
            switch (keycode)
            {
                case Keycode.Num0:
                case Keycode.Numpad0:
                    ViewModel.ZeroCommand.Execute(null);
                    break;
                case Keycode.Num1:
                case Keycode.Numpad1:
                    ViewModel.OneCommand.Execute(null);
                    break;
                case Keycode.Num2:
                case Keycode.Numpad2:
                    ViewModel.TwoCommand.Execute(null);
                    break;
                case Keycode.Num3:
                case Keycode.Numpad3:
                    ViewModel.ThreeCommand.Execute(null);
                    break;
                case Keycode.Num4:
                case Keycode.Numpad4:
                    ViewModel.FourCommand.Execute(null);
                    break;
                case Keycode.Num5:
                case Keycode.Numpad5:
                    ViewModel.FiveCommand.Execute(null);
                    break;
                case Keycode.Num6:
                case Keycode.Numpad6:
                    ViewModel.SixCommand.Execute(null);
                    break;
                case Keycode.Num7:
                case Keycode.Numpad7:
                    ViewModel.SevenCommand.Execute(null);
                    break;
                case Keycode.Num8:
                case Keycode.Numpad8:
                    ViewModel.EightCommand.Execute(null);
                    break;
                case Keycode.Num9:
                case Keycode.Numpad9:
                    ViewModel.NineCommand.Execute(null);
                    break;
            }
        }

        /// <summary>
        /// Supplies the view model when the fragment is reattached, resolving a PinLoginViewModel
        /// from the Autofac container instead of using the one passed to the constructor.
        /// </summary>
        protected override PinLoginViewModel ViewModelForReattach()
        {
            return ContainerBootstrap.Container.Resolve<PinLoginViewModel>();
        }

        /// <summary>
        /// Disposes the managed peer of each cached Java object, then nulls the field. The null
        /// checks let this run when some widgets were never read. It also disposes the insets
        /// listener, so SetWindowInsetsListeners builds a fresh one if a view is created later.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            if (joinCreateTopContainer != null)
            {
                joinCreateTopContainer.Dispose();
                joinCreateTopContainer = null;
            }

            if (btnPin1 != null)
            {
                btnPin1.Dispose();
                btnPin1 = null;
            }

            if (btnPin2 != null)
            {
                btnPin2.Dispose();
                btnPin2 = null;
            }

            if (btnPin3 != null)
            {
                btnPin3.Dispose();
                btnPin3 = null;
            }

            if (btnPin4 != null)
            {
                btnPin4.Dispose();
                btnPin4 = null;
            }

            if (btnPin5 != null)
            {
                btnPin5.Dispose();
                btnPin5 = null;
            }

            if (btnPin6 != null)
            {
                btnPin6.Dispose();
                btnPin6 = null;
            }

            if (btnForgotPin != null)
            {
                btnForgotPin.Dispose();
                btnForgotPin = null;
            }

            if (btnOne != null)
            {
                btnOne.Dispose();
                btnOne = null;
            }

            if (btnTwo != null)
            {
                btnTwo.Dispose();
                btnTwo = null;
            }

            if (btnThree != null)
            {
                btnThree.Dispose();
                btnThree = null;
            }

            if (btnFour != null)
            {
                btnFour.Dispose();
                btnFour = null;
            }

            if (btnFive != null)
            {
                btnFive.Dispose();
                btnFive = null;
            }

            if (btnSix != null)
            {
                btnSix.Dispose();
                btnSix = null;
            }

            if (btnSeven != null)
            {
                btnSeven.Dispose();
                btnSeven = null;
            }

            if (btnEight != null)
            {
                btnEight.Dispose();
                btnEight = null;
            }

            if (btnNine != null)
            {
                btnNine.Dispose();
                btnNine = null;
            }

            if (btnZero != null)
            {
                btnZero.Dispose();
                btnZero = null;
            }

            if (btnBackpace != null)
            {
                btnBackpace.Dispose();
                btnBackpace = null;
            }

            if(_lastInsets != null)
            {
                _lastInsets.Dispose();
                _lastInsets = null;
            }

            if(_onApplyWindowInsetsListener != null)
            {
                _onApplyWindowInsetsListener.Dispose();
                _onApplyWindowInsetsListener = null;
            }
        }

        protected override void SetBindings()
        {
            // Each binding links one IsPinNSet flag to the Enabled state of one indicator button,
            // so the number of enabled indicators follows the number of digits the view model
            // reports as set.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsPin1Set, () => Pin1Button.Enabled, BindingMode.TwoWay, false, false));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsPin2Set, () => Pin2Button.Enabled, BindingMode.TwoWay, false, false));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsPin3Set, () => Pin3Button.Enabled, BindingMode.TwoWay, false, false));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsPin4Set, () => Pin4Button.Enabled, BindingMode.TwoWay, false, false));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsPin5Set, () => Pin5Button.Enabled, BindingMode.TwoWay, false, false));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsPin6Set, () => Pin6Button.Enabled, BindingMode.TwoWay, false, false));
        }

        protected override void OnFragmentDisappeared()
        {
            base.OnFragmentDisappeared();

            // Clears the entered PIN whenever the fragment disappears, so a partly typed PIN is
            // gone when the screen is shown again.
            ViewModel.ClearPin();
        }

        private void SetWindowInsetsListeners(View view)
        {
            // The listener is created only when absent, so one instance serves every view this
            // fragment creates until it is disposed.
            if(_onApplyWindowInsetsListener == null)
            {
                _onApplyWindowInsetsListener = new InsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(view, _onApplyWindowInsetsListener);
            // LayoutStable with LayoutFullscreen lets the layout extend under the status bar. The
            // bottom padding set from the insets then keeps content clear of the system window
            // area at the bottom.
            View.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable
                | SystemUiFlags.LayoutFullscreen);
        }

        private WindowInsetsCompat HandleApplyWindowInsets(WindowInsetsCompat insets)
        {
            // ObjectsCompat.Equals treats two nulls as equal and otherwise compares with Equals,
            // so identical insets delivered again cause no padding change or layout pass.
            if (!ObjectsCompat.Equals(_lastInsets, insets))
            {
                _lastInsets = insets;
                // Looked up on each change rather than cached; if the layout has no such
                // container, only the new insets are recorded and a layout is requested.
                var joinCreateBottomContainer = View.FindViewById<LinearLayout>(2131363626);
                if (joinCreateBottomContainer != null)
                    joinCreateBottomContainer.SetPaddingRelative(0, 0, 0, insets.SystemWindowInsetBottom);

                View.RequestLayout();
            }

            // Returns the insets unchanged in every case, whether or not anything was applied.
            return insets;
        }

        /// <summary>
        /// Holds the fragment only through a weak reference, so the listener registered on the view
        /// does not keep the fragment reachable. Each callback forwards to the fragment's
        /// HandleApplyWindowInsets.
        /// </summary>
        private class InsetsListener : Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<PinFragment> _pinFragmentWeakReference;

            public InsetsListener(PinFragment pinFragment)
            {
                _pinFragmentWeakReference = new WeakReference<PinFragment>(pinFragment);
            }

            /// <summary>
            /// On this JNI path the weak reference stays null, and OnApplyWindowInsets then returns
            /// the insets untouched.
            /// </summary>
            public InsetsListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                // If the reference is null or its fragment has been collected, the insets pass
                // through unchanged and no padding is applied.
                if (_pinFragmentWeakReference == null || !_pinFragmentWeakReference.TryGetTarget(out var target))
                    return insets;

                return target.HandleApplyWindowInsets(insets);
            }
        }
    }
}
