/*
 * Runs one step of a claim form that collects three text entries and shows one read-only text
 * label, each tied to a `BankDetailsForm` view model through registered bindings. `OnCreateView`
 * inflates the layout and caches its views. `OnActivityCreated` subscribes to `BankDetailsChanged`
 * and then loads the view model from the claim flow. While the fragment is resumed, pressing Next
 * in the account name field moves focus to the BSB field. Validation results arrive through
 * `OnFieldValidated`, which shows or clears errors on the matching input layouts. The cached views
 * are nulled in `OnDestroyView` and disposed in `ReleaseAndroidReferences`.
 */
namespace App.Claims {
    using System;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using Google.Android.Material.TextField;

    public class AccountDetailsFragment : FormStepFragment<BankDetailsForm> {
        /// <summary>
        /// The view fields are set in `OnCreateView` and set back to null by `OnDestroyView` or
        /// `ReleaseAndroidReferences`, so code that runs after either of those must allow for null.
        /// </summary>
        private TextInputEditText accountNameEditText;
        private TextInputEditText bsbEditText;
        private TextInputEditText accountNumberEditText;
        private TextInputLayout accountNameLayout;
        private TextInputLayout bsbLayout;
        private TextInputLayout accountNumberLayout;
        private TextView bankNameText;
        private TextView detailsText;

        public AccountDetailsFragment() {
        }

        /// <summary>
        /// The Android runtime calls this constructor when it wraps an existing Java object in a
        /// managed peer.
        /// </summary>
        public AccountDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer) {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState) {
            ScreenName = StringTable2.Text036;
            // The layout is inflated with a null root, so it is not attached to `container` here.
            var view = inflater.Inflate(Resource.Layout.ClaimPaymentDetailsStepFragment, null);
            accountNameEditText = view.FindViewById<TextInputEditText>(Resource.Id.account_name_edittext);
            bsbEditText = view.FindViewById<TextInputEditText>(Resource.Id.bsb_edittext);
            accountNumberEditText = view.FindViewById<TextInputEditText>(Resource.Id.account_number_edittext);
            accountNameLayout = view.FindViewById<TextInputLayout>(Resource.Id.account_name_layout);
            bsbLayout = view.FindViewById<TextInputLayout>(Resource.Id.bsb_layout);
            bankNameText = view.FindViewById<TextView>(Resource.Id.bank_name);
            accountNumberLayout = view.FindViewById<TextInputLayout>(Resource.Id.account_number_layout);
            detailsText = view.FindViewById<TextView>(Resource.Id.bank_validation_error);
            return view;
        }

        public override void OnResume() {
            base.OnResume();
            // The handler is added on resume and removed on pause, so Next presses are handled
            // only while the fragment is resumed and the handler is never added twice.
            accountNameEditText.EditorAction += OnAccountNameEditorAction;
        }

        public override void OnPause() {
            base.OnPause();
            accountNameEditText.EditorAction -= OnAccountNameEditorAction;
        }

        /// <summary>
        /// The editor action handler is removed before the account name field is disposed. Each
        /// field is nulled after disposal, so a second call skips it.
        /// </summary>
        protected override void ReleaseAndroidReferences() {
            base.ReleaseAndroidReferences();
            if (accountNameEditText is not null) {
                accountNameEditText.EditorAction -= OnAccountNameEditorAction;
                accountNameEditText.Dispose();
                accountNameEditText = null;
            }

            if (bsbEditText is not null) {
                bsbEditText.Dispose();
                bsbEditText = null;
            }

            if (accountNumberEditText is not null) {
                accountNumberEditText.Dispose();
                accountNumberEditText = null;
            }

            if (accountNameLayout is not null) {
                accountNameLayout.Dispose();
                accountNameLayout = null;
            }

            if (bsbLayout is not null) {
                bsbLayout.Dispose();
                bsbLayout = null;
            }

            if (accountNumberLayout is not null) {
                accountNumberLayout.Dispose();
                accountNumberLayout = null;
            }

            if (bankNameText is not null) {
                bankNameText.Dispose();
                bankNameText = null;
            }

            if (detailsText is not null) {
                detailsText.Dispose();
                detailsText = null;
            }
        }

        public override void OnDestroy() {
            // The guard keeps the unsubscribe from throwing when no view model is set.
            if (ViewModel is not null) {
                ViewModel.BankDetailsChanged -= OnBankDetailsChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Each binding pairs a view model property with the `Text` of a view. The bank name label
        /// uses a different `ListStyle` from the three input fields.
        /// </summary>
        protected override void AttachBindings() {
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.AccountName,
                () => accountNameEditText.Text, ListStyle.Fourth));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.AccountBsb,
                () => bsbEditText.Text, ListStyle.Fourth));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.AccountNumber,
                () => accountNumberEditText.Text, ListStyle.Fourth));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.BankName,
                () => bankNameText.Text, ListStyle.Third));
        }

        public override void OnActivityCreated(Bundle savedInstanceState) {
            base.OnActivityCreated(savedInstanceState);
            // Removing the handler before adding it leaves exactly one subscription even if this
            // method runs more than once on the same instance.
            ViewModel.BankDetailsChanged -= OnBankDetailsChanged;
            ViewModel.BankDetailsChanged += OnBankDetailsChanged;
            // The subscription is made before loading, so a `BankDetailsChanged` raised by the
            // load already reaches the handler.
            ViewModel.LoadFromClaimFlow();
        }

        /// <summary>
        /// The views are only dereferenced here, not disposed. Disposal happens in
        /// `ReleaseAndroidReferences`.
        /// </summary>
        public override void OnDestroyView() {
            base.OnDestroyView();
            accountNameEditText = null;
            bsbEditText = null;
            accountNumberEditText = null;
            accountNameLayout = null;
            bsbLayout = null;
            accountNumberLayout = null;
            detailsText = null;
            bankNameText = null;
        }

        protected override void OnFieldValidated(string fieldName, string message, bool shouldScroll,
            ref bool isValid) {
            // A null account name field means the views have been released, so late validation
            // results are ignored.
            if (accountNameEditText is null) {
                return;
            }

            if (fieldName == StringTable3.Get(2312)) {
                // When the field is valid, the error is set to null, which clears any message
                // shown earlier.
                accountNameLayout.Error = isValid ? null : message;
                ScrollWhenLaidOut(isValid, shouldScroll, accountNameEditText);
            } else if (fieldName == StringTable3.Get(2308)) {
                bsbLayout.Error = isValid ? null : message;
                ScrollWhenLaidOut(isValid, shouldScroll, bsbEditText);
            } else if (fieldName == StringTable3.Get(2321)) {
                accountNumberLayout.Error = isValid ? null : message;
                ScrollWhenLaidOut(isValid, shouldScroll, accountNumberEditText);
            } else if (fieldName == StringTable3.Get(2275)) {
                // This field name also reports on the BSB layout, but it writes only when no error
                // is already showing. For example, if a BSB error is set first and this result
                // then arrives invalid, the first message stays. This branch can set a BSB error
                // but never clears one.
                if (bsbLayout.Error == null) {
                    bsbLayout.Error = isValid ? null : message;
                }

                ScrollWhenLaidOut(isValid, shouldScroll, bsbEditText);
            }
        }

        private void OnBankDetailsChanged(object sender, StepChangedEventArgs e) {
            // When `SelectedStep` equals its type's default value, the BSB field's icon animation
            // starts. Any other value hides the icon instead.
            if (e.SelectedStep == default) {
                DatePickerBinding.StartIconAnimation(bsbEditText, Activity);
                return;
            }

            DatePickerBinding.HideIconTransition(bsbEditText, Activity);
        }

        private void OnAccountNameEditorAction(object sender, TextView.EditorActionEventArgs e) {
            // Only the Next action is acted on, and it moves focus from the account name field to
            // the BSB field.
            if (e.ActionId == ImeAction.Next) {
                bsbEditText.RequestFocus();
            }
        }
    }
}
