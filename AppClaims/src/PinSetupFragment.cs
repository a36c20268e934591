/*
 * Drives a PIN entry form with a confirmation field and a biometric checkbox, binding the inputs
 * to SetPinViewModel and sending the primary button to its ProceedCommand. Whether biometric
 * verification was used comes from the parameter store on first creation and from the saved bundle
 * after recreation, and it is passed to the view model for analytics. The fragment registers for
 * ObjectNotice messages in OnViewCreated and unregisters in ReleaseAndroidReferences; a notice
 * runs sign-out on the main thread. The toolbar close icon, back press and sign-out all leave
 * through PopFragment.
 */
using System;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.TextField;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// Fragment that displays the PIN setup UI.
    /// </summary>
    public class PinSetupFragment
        : FormFragment<SetPinViewModel>, IBackPressHandler
    {
        /// <summary>
        /// Bundle key under which useBiometricId survives activity recreation; it is written in
        /// OnSaveInstanceState and read in OnViewCreated.
        /// </summary>
        private const string PerformedAccessVerification = "performed.access.verification";
        /// <summary>
        /// Both services are resolved from the container only on the first use of Value, not when
        /// the fragment is constructed.
        /// </summary>
        private readonly Lazy<IParameterStore> parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        private readonly Lazy<IMessenger> messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        private TextView bodyTextView;
        private TextInputLayout pinTextInputLayout;
        private TextInputLayout confirmPinTextInputLayout;
        private TextInputEditText pinEditText;
        private TextInputEditText confirmPinEditText;
        private CheckBox biometricCheck;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private BottomButtonBar bottomButtonBar;
        /// <summary>
        /// Set in OnViewCreated and saved to the bundle, so the value stays the same across
        /// configuration changes.
        /// </summary>
        private bool useBiometricId;

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_authentication_reset, container, false);
            bodyTextView = view?.FindViewById<TextView>(Resource.Id.reset_body_text);
            pinTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.new_password_input_layout);
            confirmPinTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.confirm_password_input_layout);
            pinEditText = view?.FindViewById<TextInputEditText>(Resource.Id.new_password);
            confirmPinEditText = view?.FindViewById<TextInputEditText>(Resource.Id.confirm_password);
            biometricCheck = view?.FindViewById<CheckBox>(Resource.Id.biometric_check);
            toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            bottomButtonBar = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
            return view;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            bodyTextView.Text = string.Format(GetString(Resource.String.authentication_reset_body_text), 6);

            // Registration uses this fragment as the recipient, which is what the Unregister call
            // in ReleaseAndroidReferences removes.
            messenger.Value.Register<ObjectNotice>(this, OnObjectNotice);

            if (savedInstanceState == null)
            {
                // The parameter is removed as it is read, so only the first creation can consume
                // it; a missing value or one that is not a bool leaves useBiometricId false.
                object state = parameterStore.Value.GetAndRemoveParameter(RequireActivity().Intent);
                if (state is bool useBiometric)
                {
                    useBiometricId = useBiometric;
                }
            }
            else
            {
                // After recreation the parameter is already gone, so the value saved in
                // OnSaveInstanceState is used instead, defaulting to false.
                useBiometricId = savedInstanceState.GetBoolean(PerformedAccessVerification, false);
            }

            ViewModel.SetUseBiometricAnalytics(useBiometricId);
            ScreenName = StringTable2.Text020;
            ScreenParameters = ViewModel.AnalyticsContextData;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (Activity is AppCompatActivity appCompat)
            {
                if (toolbar != null)
                {
                    toolbar.SetNavigationIcon(Resource.Drawable.ic_close);
                }

                if (toolbar != null)
                {
                    toolbar.SetTitle(Resource.String.a11y_close_change_pin);
                }

                // Only an AppCompatActivity can host the toolbar as its action bar;
                // ReleaseAndroidReferences clears it again.
                appCompat.SetSupportActionBar(toolbar);
            }

            bottomButtonBar.PrimaryClick = new ActionCommand(Proceed, false);
        }

        /// <inheritdoc />
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean(PerformedAccessVerification, useBiometricId);
            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // The handler is added here and removed in OnPause, so it is not attached twice after
            // repeated resumes.
            toolbar.NavigationClick += ToolbarNavigationClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            toolbar.NavigationClick -= ToolbarNavigationClick;
            base.OnPause();
        }

        /// <inheritdoc/>
        public void BackPressed()
        {
            // The hardware back press closes the screen the same way as the toolbar close icon.
            PopFragment();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.Pin, () => pinEditText.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.ConfirmPin, () => confirmPinEditText.Text, ListStyle.Fourth, null, null));
            // The checkbox is enabled only when BiometricStatus is Enrolled; the converter maps
            // every other state, including NoSensor, to false.
            RegisterBinding(BindingFactory.CreateBinding(
                    this,
                    () => ViewModel.BiometricStatus,
                    () => biometricCheck.Enabled,
                    ListStyle.Third,
                    SetPinViewModel.BiometricSensorState.NoSensor,
                    SetPinViewModel.BiometricSensorState.NoSensor)
                .WithConversion(status => status == SetPinViewModel.BiometricSensorState.Enrolled));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.UseBiometricId, () => biometricCheck.Checked, ListStyle.Fourth, false, false));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.BiometricMethodText, () => biometricCheck.Text, ListStyle.Third, null, null));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string fieldName, string error, bool mustValidate, ref bool hasError)
        {
            // Errors are routed by field name; any other field name leaves both input layouts
            // untouched.
            if (fieldName == nameof(SetPinViewModel.Pin))
            {
                pinTextInputLayout.Error = hasError ? null : error;
                WatchLayoutChanges(hasError, mustValidate, pinTextInputLayout);
            }
            else if (fieldName == nameof(SetPinViewModel.ConfirmPin))
            {
                confirmPinTextInputLayout.Error = hasError ? null : error;
                WatchLayoutChanges(hasError, mustValidate, confirmPinTextInputLayout);
            }
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // The action bar is detached before the toolbar below is disposed, so the activity no
            // longer holds the toolbar wrapper.
            if (Activity is AppCompatActivity appCompat)
            {
                appCompat.SetSupportActionBar(null);
            }

            bodyTextView?.Dispose();
            bodyTextView = null;
            pinTextInputLayout?.Dispose();
            pinTextInputLayout = null;
            confirmPinTextInputLayout?.Dispose();
            confirmPinTextInputLayout = null;
            pinEditText?.Dispose();
            pinEditText = null;
            confirmPinEditText?.Dispose();
            confirmPinEditText = null;
            biometricCheck?.Dispose();
            biometricCheck = null;
            toolbar?.Dispose();
            toolbar = null;
            bottomButtonBar?.Dispose();
            bottomButtonBar = null;
            // Pairs with the Register call in OnViewCreated, so no further notices reach this
            // fragment after its views are released.
            messenger.Value.Unregister<ObjectNotice>(this);
        }

        private void ToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            PopFragment();
        }

        private void PopFragment()
        {
            // A detached fragment has no activity, so the pop is skipped.
            FragmentActivity fragmentMgr = Activity;
            if (fragmentMgr == null)
            {
                return;
            }

            // PopBackStackImmediate performs the pop synchronously instead of queuing it.
            fragmentMgr.SupportFragmentManager.PopBackStackImmediate(null, 1); // POP_BACK_STACK_INCLUSIVE
        }

        /// <summary>
        /// The handler moves to the main thread before SignOut touches the view model and the
        /// fragment manager.
        /// </summary>
        private async void OnObjectNotice(object recipient, ObjectNotice message)
        {
            await MainThread.InvokeOnMainThreadAsync(SignOut);
        }

        private void Proceed()
        {
            ViewModel.ProceedCommand.Execute(null);
        }

        private void SignOut()
        {
            // PopFragment is handed to SignoutCommand as its parameter rather than being called
            // here.
            ViewModel.SignoutCommand.Execute(new Action(PopFragment));
        }
    }
}
