/*
 * Runs one form step where the user edits a claim's contact details: a read-only address with an
 * edit button, email and phone fields, a phone-type spinner and an invoice checkbox. Each widget
 * is found in the inflated view on first use and cached in a field. AttachBindings links the
 * widgets to the view model, and two change handlers keep the spinner and PhoneNumberType in step.
 * OnResume attaches a fresh spinner adapter and then reloads from the claim flow, and OnPause
 * detaches it. OnDestroyView and ReleaseAndroidReferences clear the caches, and OnFieldValidated
 * sends each validation result to that field's error display.
 */
namespace App.Claims
{
    public partial class AddressEditFragment2 : FormStepFragment<AddressViewModel>
    {
        /// <summary>
        /// Cache for EmailEditText. Like the other widget fields it starts null, is filled on the
        /// first property read, and is cleared when the view is destroyed or references are
        /// released.
        /// </summary>
        private Google.Android.Material.TextField.TextInputEditText _emailEditText;

        private Google.Android.Material.TextField.TextInputLayout _emailInputLayout;

        private Android.Widget.CheckBox _invoiceCheckBox;

        private Google.Android.Material.TextField.TextInputEditText _phoneEditText;

        private Google.Android.Material.TextField.TextInputLayout _phoneInputLayout;

        /// <summary>
        /// Cache for the spinner whose SelectedPosition is bound to PhoneNumberType; its adapter is
        /// replaced on every resume.
        /// </summary>
        private DropDownSpinner2 _phoneTypeSpinner;

        private Android.Widget.TextView _invoiceErrorTextView;

        private Android.Widget.ImageButton _editAddressButton;

        private Android.Widget.TextView _addressTextView;

        private Android.Widget.TextView _addressErrorTextView;

        /// <summary>
        /// Public parameterless constructor, which Android needs so it can recreate the fragment
        /// itself, for example after a configuration change.
        /// </summary>
        public AddressEditFragment2()
        {
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime uses when it wraps an existing Java instance
        /// through a JNI handle.
        /// </summary>
        public AddressEditFragment2(global::System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private global::Android.Widget.ImageButton EditAddressButton
        {
            get
            {
                // Lazy lookup that reads the View property, so it only works once OnCreateView has
                // returned a view. If FindViewById finds nothing, the field stays null and the
                // next read searches again.
                var g = _editAddressButton;

                if (!(g != null))
                {
                    g = _editAddressButton = View.FindViewById<global::Android.Widget.ImageButton>(2131361961);
                }

                return g;
            }
        }

        private global::Android.Widget.TextView AddressTextView
        {
            get
            {
                var g = _addressTextView;

                if (!(g != null))
                {
                    g = _addressTextView = View.FindViewById<global::Android.Widget.TextView>(2131361978);
                }

                return g;
            }
        }

        private global::Android.Widget.TextView AddressErrorTextView
        {
            get
            {
                var g = _addressErrorTextView;

                if (!(g != null))
                {
                    g = _addressErrorTextView = View.FindViewById<global::Android.Widget.TextView>(2131361977);
                }

                return g;
            }
        }

        private global::Google.Android.Material.TextField.TextInputLayout PhoneInputLayout
        {
            get
            {
                var g = _phoneInputLayout;

                if (!(g != null))
                {
                    g = _phoneInputLayout = View.FindViewById<global::Google.Android.Material.TextField.TextInputLayout>(2131363431);
                }

                return g;
            }
        }

        private global::Google.Android.Material.TextField.TextInputLayout EmailInputLayout
        {
            get
            {
                var g = _emailInputLayout;

                if (!(g != null))
                {
                    g = _emailInputLayout = View.FindViewById<global::Google.Android.Material.TextField.TextInputLayout>(2131362502);
                }

                return g;
            }
        }

        private global::App.Claims.DropDownSpinner2 PhoneTypeSpinner
        {
            get
            {
                var g = _phoneTypeSpinner;

                if (!(g != null))
                {
                    g = _phoneTypeSpinner = View.FindViewById<global::App.Claims.DropDownSpinner2>(2131363439);
                }

                return g;
            }
        }

        private global::Google.Android.Material.TextField.TextInputEditText EmailEditText
        {
            get
            {
                var g = _emailEditText;

                if (!(g != null))
                {
                    g = _emailEditText = View.FindViewById<global::Google.Android.Material.TextField.TextInputEditText>(2131362496);
                }

                return g;
            }
        }

        private global::Google.Android.Material.TextField.TextInputEditText PhoneEditText
        {
            get
            {
                var g = _phoneEditText;

                if (!(g != null))
                {
                    g = _phoneEditText = View.FindViewById<global::Google.Android.Material.TextField.TextInputEditText>(2131363425);
                }

                return g;
            }
        }

        private global::Android.Widget.CheckBox InvoiceCheckBox
        {
            get
            {
                var g = _invoiceCheckBox;

                if (!(g != null))
                {
                    g = _invoiceCheckBox = View.FindViewById<global::Android.Widget.CheckBox>(2131363796);
                }

                return g;
            }
        }

        private global::Android.Widget.TextView InvoiceErrorTextView
        {
            get
            {
                var g = _invoiceErrorTextView;

                if (!(g != null))
                {
                    g = _invoiceErrorTextView = View.FindViewById<global::Android.Widget.TextView>(2131363797);
                }

                return g;
            }
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            // Title is set before inflation, so it is in place as soon as the view exists.
            Title = StringTable.Text045;
            // Inflates the layout without a root parent, so the container's layout parameters are
            // not applied here.
            return inflater.Inflate(2131558764, null);
        }

        public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The claim flow is restored into the view model only when the fragment is rebuilt
            // from saved state. On a first creation the view model keeps whatever flow it already
            // holds.
            if (savedInstanceState != null)
            {
                ViewModel.ClaimFlow = NavigationClaimFlow;
            }

            // The edit button runs EditAddressCommand. This runs after the view exists, because
            // EditAddressButton looks the widget up through View.
            BindingFactory2.BindCommand(this.EditAddressButton, ResourceStrings.GetString(27687), ViewModel.EditAddressCommand);
        }

        public override void OnPause()
        {
            // The spinner's adapter is removed while the fragment is paused and rebuilt in
            // OnResume, so each resume starts from the current PhoneTypes list.
            this.PhoneTypeSpinner.Adapter = null;

            base.OnPause();
        }

        public override void OnResume()
        {
            // Each phone-type string is shown with a row view made by CreatePhoneTypeView.
            var g = BindingFactory.CreateStringListAdapter(ViewModel.PhoneTypes, this.CreatePhoneTypeView);

            this.PhoneTypeSpinner.Adapter = g;
            base.OnResume();
            // The view model is reloaded from the claim flow after the adapter is in place and the
            // base resume has run, so the bound fields receive the loaded values.
            ViewModel.LoadFromClaimFlow();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // This only drops the cached references, without disposing them. The next view then
            // gets fresh lookups instead of widgets from the destroyed layout.
            this._editAddressButton = null;
            this._phoneTypeSpinner = null;
            this._addressTextView = null;
            this._addressErrorTextView = null;
            this._emailEditText = null;
            this._emailInputLayout = null;
            this._invoiceCheckBox = null;
            this._phoneEditText = null;
            this._phoneInputLayout = null;
            this._invoiceErrorTextView = null;
        }

        protected override void AttachBindings()
        {
            // The address is display-only (one-way), while email, phone and invoice below are
            // two-way and write user edits back to the view model.
            RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.Address, () => AddressTextView.Text, BindingMode.OneWay, null, null));
            RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.EmailAddress, () => EmailEditText.Text, BindingMode.TwoWay, null, null));
            RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.PhoneContactNumber, () => PhoneEditText.Text, BindingMode.TwoWay, null, null));
            // Watches PhoneNumberType, with Mobile as the default and fallback. Each change moves
            // the spinner through OnPhoneNumberTypeChanged.
            RegisterBinding(BindingFactory2.CreateSourceBinding(this, () => ViewModel.PhoneNumberType, BindingMode.Default, Bravavel.Mobile.MyBravavel.Core.ViewModels.PhoneNumber.Mobile, Bravavel.Mobile.MyBravavel.Core.ViewModels.PhoneNumber.Mobile).WhenChanged(this.OnPhoneNumberTypeChanged));
            // Watches the spinner position, with 0 as the default and fallback. The value is
            // refreshed when the event named by this resource string fires, and each change writes
            // back through OnSelectedPositionChanged.
            RegisterBinding(BindingFactory2.CreateSourceBinding(this, () => PhoneTypeSpinner.SelectedPosition, BindingMode.Default, 0, 0).UpdateOnEvent<SelectionChangedEventArgs>(ResourceStrings.GetString(27696)).WhenChanged(this.OnSelectedPositionChanged));
            RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.HasInvoice, () => InvoiceCheckBox.Checked, BindingMode.TwoWay, false, false));
            // The address text is limited to three lines, so a long address cannot stretch the
            // form.
            AddressTextView.SetMaxLines(3);
        }

        private global::Android.Views.View CreatePhoneTypeView(int position, string text, global::Android.Views.View convertView)
        {
            if (convertView == null)
            {
                // A new row is inflated only when there is no recycled view. The fragment's view
                // is passed as the parent for layout parameters, but the row is not attached to
                // it.
                convertView = Activity.LayoutInflater.Inflate(2131558463, View as global::Android.Views.ViewGroup, false);
            }

            (convertView as global::Android.Widget.TextView).Text = text;

            return convertView;
        }

        protected override void ReleaseAndroidReferences()
        {
            // Unlike OnDestroyView, this disposes each cached Java wrapper before clearing it. The
            // null checks skip widgets that were never looked up.
            base.ReleaseAndroidReferences();

            if (_emailEditText != null)
            {
                _emailEditText.Dispose();
                _emailEditText = null;
            }

            if (_emailInputLayout != null)
            {
                _emailInputLayout.Dispose();
                _emailInputLayout = null;
            }

            if (_invoiceCheckBox != null)
            {
                _invoiceCheckBox.Dispose();
                _invoiceCheckBox = null;
            }

            if (_phoneEditText != null)
            {
                _phoneEditText.Dispose();
                _phoneEditText = null;
            }

            if (_phoneInputLayout != null)
            {
                _phoneInputLayout.Dispose();
                _phoneInputLayout = null;
            }

            if (_phoneTypeSpinner != null)
            {
                _phoneTypeSpinner.Dispose();
                _phoneTypeSpinner = null;
            }

            if (_invoiceErrorTextView != null)
            {
                _invoiceErrorTextView.Dispose();
                _invoiceErrorTextView = null;
            }

            if (_editAddressButton != null)
            {
                _editAddressButton.Dispose();
                _editAddressButton = null;
            }

            if (_addressTextView != null)
            {
                _addressTextView.Dispose();
                _addressTextView = null;
            }

            if (_addressErrorTextView != null)
            {
                _addressErrorTextView.Dispose();
                _addressErrorTextView = null;
            }
        }

        /// <summary>
        /// Matches the field name against resource strings and updates only that field's error
        /// display; unknown names are ignored. A null message clears the error. The address and
        /// invoice use separate TextViews that collapse to Gone when valid, while email and phone
        /// use the TextInputLayout error slot. isValid is read here but not changed.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string errorMessage, bool showError, ref bool isValid)
        {
            if (fieldName == ResourceStrings.GetString(27794))
            {
                AddressErrorTextView.Text = isValid ? null : errorMessage;
                AddressErrorTextView.Visibility = isValid ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                HighlightField(isValid, showError, AddressTextView);
            }
            else if (fieldName == ResourceStrings.GetString(27802))
            {
                EmailInputLayout.Error = isValid ? null : errorMessage;
                HighlightField(isValid, showError, EmailEditText);
            }
            else if (fieldName == ResourceStrings.GetString(27815))
            {
                PhoneInputLayout.Error = isValid ? null : errorMessage;
                HighlightField(isValid, showError, PhoneEditText);
            }
            else if (fieldName == ResourceStrings.GetString(27834))
            {
                InvoiceErrorTextView.Text = isValid ? null : errorMessage;
                InvoiceErrorTextView.Visibility = isValid ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                HighlightField(isValid, showError, InvoiceErrorTextView);
            }
        }

        private void OnPhoneNumberTypeChanged()
        {
            // Converts the type to a spinner position: 0 stays at position 0 and any other value
            // goes to position 1. For example, a type stored as 2 puts the spinner at 1.
            PhoneTypeSpinner.SelectedPosition = ViewModel.PhoneNumberType != 0 ? 1 : 0;
        }

        private void OnSelectedPositionChanged()
        {
            // Converts the spinner back to a type: position 1 gives type 1 and any other position
            // gives 0. Together with the handler above, a type of 2 comes back as 1 once the
            // spinner reports its change.
            ViewModel.PhoneNumberType = (Bravavel.Mobile.MyBravavel.Core.ViewModels.PhoneNumber)(PhoneTypeSpinner.SelectedPosition == 1 ? 1 : 0);
        }
    }
}
