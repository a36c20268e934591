/*
 * Collects a bank account name, BSB and account number into a DirectDebitViewModel, which is
 * passed to the constructor or resolved from ViewModelLocator when the view is created.
 * OnCreateView inflates the layout and caches the widgets, and AttachBindings links the three text
 * inputs and the bank name label to view-model properties. Validation results arrive through
 * view-model events that are subscribed in OnResume and removed in OnPause. Each result sets error
 * text on the matching input layout, and BSB validation steps switch an icon animation on the BSB
 * input. The field values and the one-off flag are written to the saved-state bundle and restored
 * in OnViewCreated, and ReleaseAndroidReferences disposes every cached widget.
 */
#nullable disable
using System;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class BankDetailsFragment : FormFragment<DirectDebitViewModel>
    {
        /// <summary>
        /// Bundle keys shared by OnSaveInstanceState and OnViewCreated. A value is restored only if
        /// both methods use the same key for it.
        /// </summary>
        const string keyAccountName = "payments.uplifted.bank.accountname", keyAccountNumber = "payments.uplifted.bank.accountnumber", keyBsbNumber = "payments.uplifted.bank.bsbnumber", keyBankName = "payments.uplifted.bank.bankname", keyIsFromOneOffScreen = "creditcard.input.isfromoneoffscreen";

        /// <summary>
        /// Set by the view-model constructor, otherwise resolved in OnCreateView. The ViewModel
        /// override returns this field, so it is null until one of those has run.
        /// </summary>
        DirectDebitViewModel vm;
        TextInputEditText accountNameInput;
        TextInputEditText bsbInput;
        TextInputEditText accountNumberInput;
        TextInputLayout accountNameInputLayout;
        TextInputLayout bsbInputLayout;
        TextInputLayout accountNumberInputLayout;
        TextView bankNameTextView;
        RelativeLayout bsbLayoutContainer;

        public BankDetailsFragment() { }

        public BankDetailsFragment(DirectDebitViewModel vm)
        {
            this.vm = vm;
        }

        /// <summary>
        /// Used by the runtime to wrap an existing Java instance. vm stays null and is resolved in
        /// OnCreateView.
        /// </summary>
        public BankDetailsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override DirectDebitViewModel ViewModel { get { return vm; } }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // Fragments that Android recreates are built with the parameterless constructor, so
            // the view model has to be resolved here instead.
            if (vm == null)
                vm = ViewModelLocator.Instance.Resolve<DirectDebitViewModel>();

            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.fragment_paycreditcard_bankaccount, container, false);
            // Every lookup uses ?., so a null view leaves all cached widget fields null.
            accountNameInput = view?.FindViewById<TextInputEditText>(Resource.Id.input_bank_account_name);
            bsbInput = view?.FindViewById<TextInputEditText>(Resource.Id.input_bank_bsb);
            accountNumberInput = view?.FindViewById<TextInputEditText>(Resource.Id.input_bank_account_number);
            accountNameInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.layout_input_bank_account_name);
            bsbInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.layout_input_bank_bsb);
            accountNumberInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.layout_input_bank_account_number);
            bankNameTextView = view?.FindViewById<TextView>(Resource.Id.bank_name_text_view);
            bsbLayoutContainer = view?.FindViewById<RelativeLayout>(Resource.Id.bsb_background_layout);
            return view;
        }

        public override void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Values are restored only when a bundle exists. On first creation the view model
            // keeps whatever values it already holds.
            if (savedInstanceState != null)
            {
                ViewModel.AccountName = savedInstanceState.GetString(keyAccountName);
                ViewModel.AccountNumber = savedInstanceState.GetString(keyAccountNumber);
                ViewModel.BsbNumber = savedInstanceState.GetString(keyBsbNumber);
                ViewModel.BankName = savedInstanceState.GetString(keyBankName);
                // GetBoolean returns false when the key is absent, for example when nothing was
                // saved because ViewModel was null.
                ViewModel.IsFromOneOffScreen = savedInstanceState.GetBoolean(keyIsFromOneOffScreen);
            }
        }

        public override void OnPause()
        {
            // Hides the soft keyboard when the fragment leaves the foreground. Removing the
            // handlers here and re-adding them in OnResume keeps one subscription per resume, and
            // no validation events reach the widgets while paused.
            HideKeyboard();
            ViewModel.BsbValidationChanged -= OnBsbValidationChanged;
            ViewModel.ValidationChanged -= OnFieldValidateEvent;
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.BsbValidationChanged += OnBsbValidationChanged;
            ViewModel.ValidationChanged += OnFieldValidateEvent;
            // Asks for a fresh layout pass of the BSB container after resuming. The call is
            // skipped when that view was not found.
            bsbLayoutContainer?.RequestLayout();
        }

        public override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            // Nothing is written when no view model exists yet. The bundle then lacks these keys,
            // and a later restore reads null strings and false.
            if (ViewModel != null)
            {
                outState.PutString(keyAccountName, ViewModel.AccountName);
                outState.PutString(keyAccountNumber, ViewModel.AccountNumber);
                outState.PutString(keyBsbNumber, ViewModel.BsbNumber);
                outState.PutString(keyBankName, ViewModel.BankName);
                outState.PutBoolean(keyIsFromOneOffScreen, ViewModel.IsFromOneOffScreen);
            }
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Each widget wrapper is disposed and its field cleared. The base call comes last so that
        /// this class's fields are released first.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            accountNameInput?.Dispose();
            accountNameInput = null;

            bsbInput?.Dispose();
            bsbInput = null;

            accountNumberInput?.Dispose();
            accountNumberInput = null;

            accountNameInputLayout?.Dispose();
            accountNameInputLayout = null;

            bsbInputLayout?.Dispose();
            bsbInputLayout = null;

            accountNumberInputLayout?.Dispose();
            accountNumberInputLayout = null;

            bankNameTextView?.Dispose();
            bankNameTextView = null;

            bsbLayoutContainer?.Dispose();
            bsbLayoutContainer = null;

            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            // Each text input is paired with its view-model property. The bank name has no input,
            // so it uses a one-sided binding whose source changes call SetBankName.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountName, () => accountNameInput.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.BsbNumber, () => bsbInput.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountNumber, () => accountNumberInput.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.BankName, ListStyle.First, null, null).WhenSourceChanges(SetBankName));
        }

        /// <summary>
        /// Routes a validation result to the layout of the named field: a valid result clears the
        /// error and an invalid one shows errorMessage. WatchLayoutChanges then receives both flags
        /// and the related input. Unknown field names are ignored.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string errorMessage, bool isContinueEnabled, ref bool isValid)
        {
            if (ViewModel == null)
                return;

            switch (fieldName)
            {
                case DirectDebitViewModel.KAccountNameFieldName:
                    accountNameInputLayout.Error = isValid ? null : errorMessage;
                    WatchLayoutChanges(isValid, isContinueEnabled, accountNameInput);
                    break;
                case DirectDebitViewModel.KBsbNumberFieldName:
                    bsbInputLayout.Error = isValid ? null : errorMessage;
                    WatchLayoutChanges(isValid, isContinueEnabled, bsbInput);
                    break;
                // Bank-name results have no layout of their own and are shown on the BSB layout.
                // They are set only while that layout has no error, so an existing BSB message is
                // never replaced.
                case DirectDebitViewModel.KBankNameFieldName:
                    if (bsbInputLayout.Error == null)
                        bsbInputLayout.Error = isValid ? null : errorMessage;
                    WatchLayoutChanges(isValid, isContinueEnabled, bsbInput);
                    break;
                case DirectDebitViewModel.KAccountNumberFieldName:
                    accountNumberInputLayout.Error = isValid ? null : errorMessage;
                    WatchLayoutChanges(isValid, isContinueEnabled, accountNumberInput);
                    break;
            }
        }

        /// <summary>
        /// Adapts the event args. Title carries the field name, Message the error text,
        /// IsCancelable the continue flag and IsSelected the validity, which is written back after
        /// OnFieldValidated may change it through ref.
        /// </summary>
        private void OnFieldValidateEvent(object sender, PromptEventArgs args)
        {
            var isValid = args.IsSelected;
            OnFieldValidated(args.Title, args.Message, args.IsCancelable, ref isValid);
            args.IsSelected = isValid;
        }

        /// <summary>
        /// Step 0 starts the icon animation on the BSB input. Any other step calls
        /// HideIconTransition and then, only when BankName is non-empty, ShowIconTransition.
        /// </summary>
        private void OnBsbValidationChanged(object sender, StepChangedEventArgs e)
        {
            if (e.SelectedStep == 0)
                HideBsbInformation();
            else
                ShowBsbInformation();
        }

        private void ShowBsbInformation()
        {
            DatePickerBinding.HideIconTransition(bsbInput, Activity);
            SetBsbTextAndErrorMessage();
        }

        private void HideBsbInformation()
        {
            DatePickerBinding.StartIconAnimation(bsbInput, Activity);
        }

        private void SetBsbTextAndErrorMessage()
        {
            if (!string.IsNullOrEmpty(ViewModel.BankName))
                DatePickerBinding.ShowIconTransition(bsbInput, Activity);
        }

        void HideKeyboard()
        {
            // Uses the focused view's window token, or the decor view's token when nothing has
            // focus. Without an activity, im is null and nothing is called.
            Android.Views.Window w = Activity?.Window;
            var token = w?.CurrentFocus?.WindowToken ?? w?.DecorView.WindowToken;
            Android.Views.InputMethods.InputMethodManager im = (Android.Views.InputMethods.InputMethodManager)Activity?.GetSystemService(Android.Content.Context.InputMethodService);
            im?.HideSoftInputFromWindow(token, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        /// <summary>
        /// Runs whenever BankName changes. A non-empty name while BSB validation is not in progress
        /// shows the label, disables the BSB error area and shows the icon. An empty name hides the
        /// label (Gone) and re-enables the error area.
        /// </summary>
        private void SetBankName()
        {
            var isBankNameEmpty = string.IsNullOrEmpty(ViewModel.BankName);
            bankNameTextView.Text = ViewModel.BankName;
            bankNameTextView.Visibility = isBankNameEmpty ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
            if (!isBankNameEmpty && !ViewModel.BsbValidationOnProgress)
            {
                bsbInputLayout.ErrorEnabled = false;
                SetBsbTextAndErrorMessage();
            }
            else
                bsbInputLayout.ErrorEnabled = true;
        }
    }
}
