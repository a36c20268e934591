using System;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Google.Android.Material.TextField;

namespace App.Claims
{
    /// <summary>
    /// Form step that shows the claimant's address, email, phone number, phone type and soft-copy
    /// invoice choice, keeping each in two-way sync with OshcClaimViewModel2 through registered
    /// bindings and showing the view model's per-field validation messages next to the matching
    /// widget.
    /// </summary>
    public class ContactDetailsFragment2 : FormStepFragment<OshcClaimViewModel2>
    {
        /// <summary>
        /// Backing fields for the lazy view getters below; each is null until first use and is
        /// reset to null when the view is destroyed or released.
        /// </summary>
        private TextInputEditText emailInput;
        private TextInputLayout emailLayout;
        private CheckBox invoiceCheckBox;
        private TextInputEditText phoneNumberInput;
        private TextInputLayout phoneNumberLayout;
        private DropDownSpinner2 phoneTypeSpinner;
        private TextView invoiceErrorText;
        private ImageButton editAddressButton;
        private TextView addressText;
        private TextView addressErrorText;

        public ContactDetailsFragment2()
        {
        }

        /// <summary>
        /// Constructor used by the .NET Android runtime to wrap an existing Java instance of the
        /// fragment.
        /// </summary>
        public ContactDetailsFragment2(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Each getter looks its widget up once and caches it; because they read View, they only
        /// work between OnCreateView and OnDestroyView.
        /// </summary>
        private ImageButton EditAddressButton => editAddressButton ??= View.FindViewById<ImageButton>(Resource.Id.address_edit_button);

        private TextView AddressText => addressText ??= View.FindViewById<TextView>(Resource.Id.address_value);

        private TextView AddressErrorText => addressErrorText ??= View.FindViewById<TextView>(Resource.Id.address_validation);

        private TextInputLayout PhoneNumberLayout => phoneNumberLayout ??= View.FindViewById<TextInputLayout>(Resource.Id.phone_layout);

        private TextInputLayout EmailLayout => emailLayout ??= View.FindViewById<TextInputLayout>(Resource.Id.email_layout);

        private DropDownSpinner2 PhoneTypeSpinner => phoneTypeSpinner ??= View.FindViewById<DropDownSpinner2>(Resource.Id.phone_type_spinner);

        private TextInputEditText EmailInput => emailInput ??= View.FindViewById<TextInputEditText>(Resource.Id.email_edittext);

        private TextInputEditText PhoneNumberInput => phoneNumberInput ??= View.FindViewById<TextInputEditText>(Resource.Id.phone_edittext);

        private CheckBox InvoiceCheckBox => invoiceCheckBox ??= View.FindViewById<CheckBox>(Resource.Id.softcopy_checkbox);

        private TextView InvoiceErrorText => invoiceErrorText ??= View.FindViewById<TextView>(Resource.Id.softcopy_validation);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text045;
            // Inflating with a null root means the layout is not attached here and its root layout
            // parameters are not resolved against the container.
            return inflater.Inflate(Resource.Layout.OshcClaimConfirmDetailsStepFragment, null);
        }

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Only on a restore does the view model's ClaimFlow get reassigned from ActiveFlow,
            // before any command is bound.
            if (savedInstanceState != null)
            {
                ViewModel.ClaimFlow = ActiveFlow;
            }

            BindingFactory.SetCommand(EditAddressButton, ViewModel.EditAddressCommand);
        }

        public override void OnPause()
        {
            // The adapter is detached on pause and a new one is built on every resume, so the
            // spinner never holds an adapter while paused.
            PhoneTypeSpinner.Adapter = null;
            base.OnPause();
        }

        public override void OnResume()
        {
            var adapter = BindingExtensions.BindStringItems(ViewModel.PhoneTypes, CreateSpinnerItemView);
            PhoneTypeSpinner.Adapter = adapter;
            base.OnResume();
            // Loading runs last, once the spinner has its phone-type items and the base resume has
            // run.
            ViewModel.LoadFromClaimFlow();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Clearing the cache makes the getters look up widgets in the new hierarchy if the
            // view is recreated, instead of returning widgets from the old one.
            editAddressButton = null;
            phoneTypeSpinner = null;
            addressText = null;
            addressErrorText = null;
            emailInput = null;
            emailLayout = null;
            invoiceCheckBox = null;
            phoneNumberInput = null;
            phoneNumberLayout = null;
            invoiceErrorText = null;
        }

        protected override void AttachBindings()
        {
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.Address, () => AddressText.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.EmailAddress, () => EmailInput.Text, ListStyle.Fourth, null, null));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.PhoneContactNumber, () => PhoneNumberInput.Text, ListStyle.Fourth, null, null));
            // Maps the enum onto the spinner: zero selects position 0 and any non-zero value
            // selects position 1, so a type with numeric value 2 would also show position 1.
            RegisterBinding(BindingFactory.CreateSourceBinding(this, () => ViewModel.PhoneNumberType, ListStyle.First, PhoneNumber.Mobile, PhoneNumber.Mobile).WhenSourceChanges(() =>
            {
                PhoneTypeSpinner.SelectedPosition = ViewModel.PhoneNumberType != 0 ? 1 : 0;
            }));
            // Reverse mapping: position 1 becomes (PhoneNumber)1 and every other position,
            // including -1 for no selection, becomes (PhoneNumber)0; the two mappings agree only
            // for values 0 and 1.
            RegisterBinding(BindingFactory.CreateSourceBinding(this, () => PhoneTypeSpinner.SelectedPosition, ListStyle.First, 0, 0).For<SelectionChangedEventArgs>("SelectedItemPosition").WhenSourceChanges(() =>
            {
                ViewModel.PhoneNumberType = (PhoneNumber)(PhoneTypeSpinner.SelectedPosition is 1 ? 1 : 0);
            }));
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.HasInvoice, () => InvoiceCheckBox.Checked, ListStyle.Fourth, false, false));
            // Caps the address display at three lines whatever the bound text length.
            AddressText.SetMaxLines(3);
        }

        /// <summary>
        /// Adapter item factory: a recycled view is reused as is, otherwise a new one is inflated
        /// against the fragment's root for layout parameters without being attached; the item
        /// layout's root must be a TextView or the cast below yields null.
        /// </summary>
        private View CreateSpinnerItemView(int position, string item, View view)
        {
            view ??= Activity.LayoutInflater.Inflate(Resource.Layout.BravavelDropDownSpinnerItem, (ViewGroup)View, false);

            (view as TextView).Text = item;

            return view;
        }

        /// <summary>
        /// Disposes the managed peers of every cached widget and nulls the fields; the null checks
        /// skip widgets that were never looked up or were already cleared in OnDestroyView.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            if (emailInput != null)
            {
                emailInput.Dispose();
                emailInput = null;
            }

            if (emailLayout != null)
            {
                emailLayout.Dispose();
                emailLayout = null;
            }

            if (invoiceCheckBox != null)
            {
                invoiceCheckBox.Dispose();
                invoiceCheckBox = null;
            }

            if (phoneNumberInput != null)
            {
                phoneNumberInput.Dispose();
                phoneNumberInput = null;
            }

            if (phoneNumberLayout != null)
            {
                phoneNumberLayout.Dispose();
                phoneNumberLayout = null;
            }

            if (phoneTypeSpinner != null)
            {
                phoneTypeSpinner.Dispose();
                phoneTypeSpinner = null;
            }

            if (invoiceErrorText != null)
            {
                invoiceErrorText.Dispose();
                invoiceErrorText = null;
            }

            if (editAddressButton != null)
            {
                editAddressButton.Dispose();
                editAddressButton = null;
            }

            if (addressText != null)
            {
                addressText.Dispose();
                addressText = null;
            }

            if (addressErrorText != null)
            {
                addressErrorText.Dispose();
                addressErrorText = null;
            }
        }

        /// <summary>
        /// Routes a validation result to the widget for that property: when validationError is
        /// false the message is shown (as layout error text or a visible label), when true the text
        /// is cleared and labels are hidden; the flag is never changed here.
        /// </summary>
        protected override void OnFieldValidated(string propertyName, string message, bool isFocused, ref bool validationError)
        {
            switch (propertyName)
            {
                case nameof(OshcClaimViewModel2.Address):
                    AddressErrorText.Text = validationError ? null : message;
                    AddressErrorText.Visibility = validationError ? ViewStates.Gone : ViewStates.Visible;
                    // The flag, focus state and target widget are passed on so scrolling is
                    // decided once the widget is laid out.
                    ScrollWhenLaidOut(validationError, isFocused, AddressText);
                    break;
                case nameof(OshcClaimViewModel2.EmailAddress):
                    EmailLayout.Error = validationError ? null : message;
                    ScrollWhenLaidOut(validationError, isFocused, EmailInput);
                    break;
                case nameof(OshcClaimViewModel2.PhoneContactNumber):
                    PhoneNumberLayout.Error = validationError ? null : message;
                    ScrollWhenLaidOut(validationError, isFocused, PhoneNumberInput);
                    break;
                case nameof(OshcClaimViewModel2.HasInvoice):
                    InvoiceErrorText.Text = validationError ? null : message;
                    InvoiceErrorText.Visibility = validationError ? ViewStates.Gone : ViewStates.Visible;
                    ScrollWhenLaidOut(validationError, isFocused, InvoiceCheckBox);
                    break;
                // Properties without a widget on this step are ignored.
                default:
                    return;
            }
        }
    }
}
