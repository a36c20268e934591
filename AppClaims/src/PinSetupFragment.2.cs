/*
 * Drives the PIN setup screen by connecting layout views to a PinSetupViewModel through two-way
 * and one-way bindings and showing validation errors on the two PIN inputs. It works out the
 * access-verification flag once per view creation, from the activity intent on a fresh start or
 * from the saved bundle after recreation, and passes it to the view model. Views are looked up in
 * OnCreateView, configured in OnViewCreated and OnActivityCreated, and the toolbar click handler
 * is attached only while resumed. Any WrappedMessage from the shared messenger signs the user out
 * and pops the back stack, and ReleaseAndroidReferences disposes the views and unregisters from
 * the messenger.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Google.Android.Material.TextField;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// The PIN setup screen.
    /// </summary>
    public class PinSetupFragment : ViewModelFragment<PinSetupViewModel>, IBackPressHandler
    {
        /// <summary>
        /// Resolved from the container on first use, so constructing the fragment does not touch
        /// the container.
        /// </summary>
        private readonly Lazy<IParameterExtractor> parameterExtractor;
        private readonly Lazy<ISharedMessenger> messenger;
        private TextView? nrpVerificationPinInfo;
        private TextInputLayout? nrpPinInputLayout;
        private TextInputLayout? nrpConfirmPinInputLayout;
        private TextInputEditText? nrpPinEditText;
        private TextInputEditText? nrpConfirmPinEditText;
        private CheckBox? nrpTick;
        private Toolbar? toolbar;
        private ActionButtonView? nrpSwitchPatientProceedButton;
        /// <summary>
        /// Stays false unless the intent parameter or the saved bundle provides a value, and is
        /// written back in OnSaveInstanceState.
        /// </summary>
        private bool performedAccessVerification;

        /// <summary>
        /// Initializes a new instance of the <see cref="PinSetupFragment"/> class.
        /// </summary>
        public PinSetupFragment()
        {
            // Both lookups are deferred until .Value is first read in OnViewCreated or
            // ReleaseAndroidReferences.
            parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
            messenger = new Lazy<ISharedMessenger>(() => ContainerSetup.Container.Resolve<ISharedMessenger>());
        }

        /// <inheritdoc/>
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.my_bravavel_feature_onlinemed_verificationpin, container, false);
            // Each lookup yields null if the id is missing, but later lifecycle methods use
            // null-forgiving access, so the layout must contain every one of these ids.
            toolbar = view?.FindViewById<Toolbar>(Resource.Id.my_bravavel_feature_onlinemed_verificationpin_toolbar);
            nrpVerificationPinInfo = view?.FindViewById<TextView>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_tick_label);
            nrpPinInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_pin_inputLayout);
            nrpConfirmPinInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_confirm_pin_inputlayout);
            nrpPinEditText = view?.FindViewById<TextInputEditText>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_pin_input);
            nrpConfirmPinEditText = view?.FindViewById<TextInputEditText>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_confirm_pin_input);
            nrpTick = view?.FindViewById<CheckBox>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_tick_checkbox);
            nrpSwitchPatientProceedButton = view?.FindViewById<ActionButtonView>(Resource.Id.nrp_my_bravavel_feature_onlinemed_verificationpin_switch_patient_proceed_button);

            return view;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Fills the label by inserting the number 6 into the resource format string.
            nrpVerificationPinInfo!.Text = string.Format(GetString(Resource.String.my_bravavel_feature_onlinemed_verification_pin), 6);
            // Registration is undone in ReleaseAndroidReferences; until then every WrappedMessage
            // triggers HandleSessionMessage.
            messenger.Value.Register<WrappedMessage>(this, HandleSessionMessage);

            // A null bundle means a fresh creation, so the intent is the source; after recreation
            // the bundle is used and the intent is not consulted again.
            if (savedInstanceState == null)
            {
                // The pattern match leaves the flag unchanged when the parameter is missing or not
                // a bool.
                if (parameterExtractor.Value.GetAndRemoveParameter(RequireActivity().Intent) is bool value)
                {
                    performedAccessVerification = value;
                }
            }
            else
            {
                // Falls back to false when the bundle has no entry under this key.
                performedAccessVerification = savedInstanceState.GetBoolean(ResourceStrings.GetString(22508), false);
            }

            // Runs after both branches, so the view model gets the flag whichever source supplied
            // it.
            ViewModel!.SetPerformedAccessVerification(performedAccessVerification);
            ScreenName = StringTable.Text020;
            AnalyticsContext = ViewModel.AnalyticsContextData;
        }

        /// <inheritdoc />
        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The toolbar becomes the action bar only when the host is an AppCompatActivity;
            // otherwise it keeps its layout defaults.
            if (Activity is AppCompatActivity activity)
            {
                toolbar?.SetNavigationIcon(Resource.Drawable.ic_close_24dp);

                toolbar?.SetTitle(Resource.String.my_bravavel_feature_onlinemed_confirm_pin_for_call_title);

                activity.SetSupportActionBar(toolbar);
            }

            // The proceed button runs OnProceed, which executes the view model's ProceedCommand
            // with no callback.
            nrpSwitchPatientProceedButton!.Command = new ActionCommand(OnProceed, false);
        }

        /// <inheritdoc/>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean(ResourceStrings.GetString(20618), performedAccessVerification);
            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribed here and removed in OnPause, so repeated resume and pause cycles never
            // attach the handler twice.
            toolbar!.NavigationClick += OnNavigationClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            toolbar!.NavigationClick -= OnNavigationClick;
            base.OnPause();
        }

        /// <inheritdoc/>
        public void BackPressed()
        {
            NavigateBack();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Two-way, so typing updates ViewModel.Pin and changes to Pin are written back into
            // the field; the confirm field works the same way.
            this.AddBinding(BindingFactory2.CreateBinding(
                this,
                () => ViewModel!.Pin,
                () => nrpPinEditText!.Text,
                BindingMode.TwoWay,
                null,
                null));

            this.AddBinding(BindingFactory2.CreateBinding(
                this,
                () => ViewModel!.ConfirmPin,
                () => nrpConfirmPinEditText!.Text,
                BindingMode.TwoWay,
                null,
                null));

            // The checkbox is enabled only when the status equals Available; None is supplied as
            // both fallback values, which maps to disabled.
            this.AddBinding(BindingFactory2.CreateBinding(
                this,
                () => ViewModel!.BiometricStatus,
                () => nrpTick!.Enabled,
                BindingMode.OneWay,
                PinSetupViewModel.BiometricStatus2.None,
                PinSetupViewModel.BiometricStatus2.None)
                .ConvertSourceToTarget(status => status == PinSetupViewModel.BiometricStatus2.Available));

            this.AddBinding(BindingFactory2.CreateBinding(
                this,
                () => ViewModel!.UseBiometricId,
                () => nrpTick!.Checked,
                BindingMode.TwoWay,
                false,
                false));

            this.AddBinding(BindingFactory2.CreateBinding(
                this,
                () => ViewModel!.BiometricMethodText,
                () => nrpTick!.Text,
                BindingMode.OneWay,
                null,
                null));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string propertyName, string errorMessage, bool showError, ref bool isValid)
        {
            // Property names are matched against resource strings; names that match neither branch
            // leave both input layouts unchanged.
            if (propertyName == ResourceStrings.GetString(20675))
            {
                // Setting Error to null clears any message shown earlier, so a field that becomes
                // valid loses its error.
                nrpPinInputLayout!.Error = isValid ? null : errorMessage;
                SetErrorTextColor(isValid, showError, nrpPinInputLayout);
            }
            else if (propertyName == ResourceStrings.GetString(20720))
            {
                nrpConfirmPinInputLayout!.Error = isValid ? null : errorMessage;
                SetErrorTextColor(isValid, showError, nrpConfirmPinInputLayout);
            }
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Removes the toolbar from the activity's action bar before the toolbar is disposed
            // below.
            if (Activity is AppCompatActivity activity)
            {
                activity.SetSupportActionBar(default);
            }

            // Each view wrapper is disposed and then nulled, so code that runs later sees null
            // rather than a disposed object.
            nrpVerificationPinInfo?.Dispose();
            nrpVerificationPinInfo = null;
            nrpPinInputLayout?.Dispose();
            nrpPinInputLayout = null;
            nrpConfirmPinInputLayout?.Dispose();
            nrpConfirmPinInputLayout = null;
            nrpPinEditText?.Dispose();
            nrpPinEditText = null;
            nrpConfirmPinEditText?.Dispose();
            nrpConfirmPinEditText = null;
            nrpTick?.Dispose();
            nrpTick = null;
            toolbar?.Dispose();
            toolbar = null;
            nrpSwitchPatientProceedButton?.Dispose();
            nrpSwitchPatientProceedButton = null;

            // Reading .Value resolves the messenger if it was never resolved, then stops delivery
            // of session messages to this fragment.
            messenger.Value.Unregister<WrappedMessage>(this);
        }

        private void OnNavigationClick(object? sender, Toolbar.NavigationClickEventArgs e)
        {
            NavigateBack();
        }

        private void NavigateBack()
        {
            FragmentActivity? fragmentActivity = Activity;
            // A detached fragment has no activity and no fragment manager, so navigation is
            // skipped.
            if (fragmentActivity is null)
            {
                return;
            }

            // A null name with the inclusive flag pops every entry on the fragment back stack at
            // once, not just this screen.
            fragmentActivity.SupportFragmentManager.PopBackStackImmediate((string?)null, FragmentManager.PopBackStackInclusive);
        }

        /// <summary>
        /// Marshals SignOut onto the main thread whatever thread delivered the message, since it
        /// navigates through the fragment manager.
        /// </summary>
        private async void HandleSessionMessage(object recipient, WrappedMessage message)
        {
            await MainThread.InvokeOnMainThreadAsync(SignOut);
        }

        private void OnProceed()
        {
            ViewModel!.ProceedCommand.Execute((Action?)null);
        }

        private void SignOut()
        {
            // Hands NavigateBack to the sign-out command as its completion callback, so the back
            // stack is popped as part of signing out.
            ViewModel!.SignoutCommand.Execute(new Action(NavigateBack));
        }
    }
}
