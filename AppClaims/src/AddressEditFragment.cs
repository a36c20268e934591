/*
 * Abstract Android fragment for editing a postal address, backed by a view model of the generic
 * type that is resolved from the app container on first use. OnCreateView inflates the layout and
 * caches its widgets, OnActivityCreated builds the state dropdown adapter and configures the
 * toolbar and alert text, and AttachBindings links the text fields and dropdown to view model
 * properties in both directions. Save and delete click handlers exist only while the fragment is
 * resumed, and each runs a view model command with NavigateBack as its continuation. Field text
 * and the selected state position go into the saved-instance bundle, and RestoreState pushes them
 * back into the view model. EnableEditing and ApplyContactPositionState switch the form between
 * editable and read-only, and ReleaseAndroidReferences disposes and nulls the cached widgets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// The base class is typed on AddressViewModelBase, while ViewModelType picks the concrete view
    /// model that is actually resolved, so every binding and command here works against the base
    /// type's members.
    /// </summary>
    public abstract class AddressEditFragment<ViewModelType> : ViewModelFragment<AddressViewModelBase>, View.IOnClickListener, IBackPressHandler
         where ViewModelType : AddressViewModelBase
    {
        /// <summary>
        /// Bundle keys used by OnSaveInstanceState and RestoreState; the state key holds an int
        /// position in StateOptions rather than the state text.
        /// </summary>
        const string addressLine1TextInputId = "settings.address.addressline1";
        const string addressLine2TextInputId = "settings.address.addressline2";
        const string addressLine3TextInputId = "settings.address.addressline3";
        const string suburbTextInputId = "settings.address.suburb";
        const string stateTextInputId = "settings.address.state";
        const string postCodeTextInputId = "settings.address.postcode";
        /// <summary>
        /// Null until StateOptions is assigned, and while null the options come from the view
        /// model.
        /// </summary>
        IList<string> states = null;
        ViewModelType viewModel;
        Toolbar toolbar;
        TextInputLayout textInputContainerAddressLine1, textInputContainerAddressLine2, textInputContainerAddressLine3;
        TextInputEditText addressLine1TextInput;
        TextInputEditText addressLine2TextInput;
        TextInputEditText addressLine3TextInput;
        TextInputLayout textInputContainerSuburb, textInputContainerState, textInputContainerPostCode;
        TextInputEditText suburbTextInput;
        TextInputEditText postCodeTextInput;
        DropDownSpinner2 stateTextInput;
        StringListAdapter stateAdapter;
        TextView alertDetails;
        TextView contactInfoDetails;
        Button deleteButton, saveButton;

        protected AddressEditFragment()
        {
        }

        /// <summary>
        /// Constructor used by the runtime when it wraps an existing Java object through its JNI
        /// handle.
        /// </summary>
        protected AddressEditFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Resolved lazily once per fragment instance and cached, so every later access reuses the
        /// same view model.
        /// </summary>
        protected override AddressViewModelBase ViewModel => viewModel ?? (viewModel = AppContainer.Current.GetInstance<ViewModelType>());

        protected IList<string> StateOptions
        {
            get
            {
                return states ?? ViewModel.States;
            }
            set
            {
                // An identical sequence leaves the list and adapter untouched; a null value makes
                // SequenceEqual throw ArgumentNullException before anything is changed.
                if (StateOptions.SequenceEqual(value))
                {
                    return;
                }

                states = value;

                // Before OnActivityCreated creates the adapter, or after ReleaseAndroidReferences
                // clears it, only the stored list changes; OnActivityCreated reads StateOptions,
                // so a list assigned earlier is still used.
                if (stateAdapter == null)
                {
                    return;
                }

                stateAdapter?.Dispose();
                // The old adapter is disposed and replaced rather than updated in place, and the
                // dropdown is pointed at the new one below.
                stateAdapter = BindingFactory.GetAdapter(value, GenerateView);

                if (stateAdapter == null)
                {
                    return;
                }

                stateTextInput.Adapter = stateAdapter;
                stateAdapter.NotifyDataSetChanged();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view to the
            // container itself.
            var result = inflater.Inflate(Resource.Layout.fragment_edit_address, container, false);

            toolbar = result.FindViewById<Toolbar>(Resource.Id.ToolBar);
            alertDetails = result.FindViewById<TextView>(Resource.Id.alertDetails);
            textInputContainerAddressLine1 = result.FindViewById<TextInputLayout>(Resource.Id.textInputContainerAddressLine1);
            addressLine1TextInput = result.FindViewById<TextInputEditText>(Resource.Id.addressLine1TextInput);
            textInputContainerAddressLine2 = result.FindViewById<TextInputLayout>(Resource.Id.textInputContainerAddressLine2);
            addressLine2TextInput = result.FindViewById<TextInputEditText>(Resource.Id.addressLine2TextInput);
            textInputContainerAddressLine3 = result.FindViewById<TextInputLayout>(Resource.Id.textInputContainerAddressLine3);
            addressLine3TextInput = result.FindViewById<TextInputEditText>(Resource.Id.addressLine3TextInput);
            textInputContainerSuburb = result.FindViewById<TextInputLayout>(Resource.Id.textInputContainerSuburb);
            suburbTextInput = result.FindViewById<TextInputEditText>(Resource.Id.suburbTextInput);
            textInputContainerState = result.FindViewById<TextInputLayout>(Resource.Id.textInputContainerState);
            stateTextInput = result.FindViewById<DropDownSpinner2>(Resource.Id.stateTextInput);
            textInputContainerPostCode = result.FindViewById<TextInputLayout>(Resource.Id.textInputContainerPostCode);
            postCodeTextInput = result.FindViewById<TextInputEditText>(Resource.Id.postCodeTextInput);
            contactInfoDetails = result.FindViewById<TextView>(Resource.Id.contactInfoDetails);
            deleteButton = result.FindViewById<Button>(Resource.Id.deleteButton);
            saveButton = result.FindViewById<Button>(Resource.Id.saveButton);

            // The contact info panel starts hidden; ApplyContactPositionState shows it for one
            // contact position.
            if (contactInfoDetails != null)
            {
                contactInfoDetails.Visibility = ViewStates.Gone;
            }

            return result;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            Activity.Title = ViewModel.PageTitle;
            // The adapter is built from StateOptions and starts at index 0; the ViewModel.State
            // source binding in AttachBindings then moves the selection to the view model's state.
            stateAdapter = BindingFactory.GetAdapter(StateOptions, GenerateView);
            stateTextInput.Adapter = stateAdapter;
            stateAdapter.SelectedIndex = 0;

            if (Activity is AndroidX.AppCompat.App.AppCompatActivity activityCompat)
            {
                activityCompat.SetSupportActionBar(toolbar);
            }

            toolbar.SetNavigationIcon(Resource.Drawable.ic_action_back);
            toolbar.SetCollapsible(false);
            toolbar.SetNavigationContentDescription(Resource.String.Accessibility_Back);
            // The fragment handles the navigation icon click itself through OnClick, which
            // navigates back.
            toolbar.SetNavigationOnClickListener(this);

            if (Activity as AndroidX.AppCompat.App.AppCompatActivity is AndroidX.AppCompat.App.AppCompatActivity toolbarActivity)
            {
                toolbarActivity.SupportActionBar.SetDisplayShowTitleEnabled(true);
            }

            // The alert line is hidden when the view model has no alert text and shown otherwise.
            alertDetails.Visibility = string.IsNullOrEmpty(ViewModel.PageAlertText) ? ViewStates.Gone : ViewStates.Visible;
            alertDetails.Text = ViewModel.PageAlertText;
            // IsUnknownAlert selects the primary text colour; every other alert is drawn in red.
            Android.Graphics.Color alertTextColor = ViewModel.IsUnknownAlert ?
                new Android.Graphics.Color(ContextCompat.GetColor(Context, (Resource.Color.text_primary))) :
                new Android.Graphics.Color(ContextCompat.GetColor(Context, (Resource.Color.text_alert_red)));
            alertDetails.SetTextColor(alertTextColor);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are added here and removed in OnPause so each resume adds exactly one
            // subscription; without the pairing, repeated resumes would stack handlers and one tap
            // would run a command several times.
            saveButton.Click += OnSaveClicked;
            deleteButton.Click += OnDeleteClicked;
        }

        public override void OnPause()
        {
            saveButton.Click -= OnSaveClicked;
            deleteButton.Click -= OnDeleteClicked;
            base.OnPause();
        }

        public void OnClick(View view)
            => NavigateBack();

        /// <summary>
        /// Current widget values are written rather than view model values, with the state stored
        /// as the dropdown position.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(addressLine1TextInputId, addressLine1TextInput.Text);
            outState.PutString(addressLine2TextInputId, addressLine2TextInput.Text);
            outState.PutString(addressLine3TextInputId, addressLine3TextInput.Text);
            outState.PutString(suburbTextInputId, suburbTextInput.Text);
            outState.PutInt(stateTextInputId, stateTextInput.SelectedPosition);
            outState.PutString(postCodeTextInputId, postCodeTextInput.Text);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Back presses follow the same path as the toolbar navigation icon.
        /// </summary>
        public void BackPressed() => NavigateBack();

        /// <summary>
        /// Protected so a subclass can pass in the bundle it receives; a null bundle leaves the
        /// view model untouched.
        /// </summary>
        protected void RestoreState(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                var addressLine1 = savedInstanceState.GetString(addressLine1TextInputId);
                var addressLine2 = savedInstanceState.GetString(addressLine2TextInputId);
                var addressLine3 = savedInstanceState.GetString(addressLine3TextInputId);
                var suburb = savedInstanceState.GetString(suburbTextInputId);
                // A missing key gives position 0. ElementAtOrDefault turns an out-of-range
                // position into null, for example position 8 with eight options yields a null
                // State.
                var selectionAreaPosition = savedInstanceState.GetInt(stateTextInputId, 0);
                var postCode = savedInstanceState.GetString(postCodeTextInputId);

                ViewModel.AddressLine1 = addressLine1;
                ViewModel.AddressLine2 = addressLine2;
                ViewModel.AddressLine3 = addressLine3;
                ViewModel.Suburb = suburb;
                ViewModel.State = StateOptions.ElementAtOrDefault(selectionAreaPosition);
                ViewModel.PostCode = postCode;
            }
        }

        /// <summary>
        /// Maps the validated property to its input layout. The error text is cleared when
        /// isValidCheck is true and set to the message otherwise, and both flags are passed to
        /// UpdatePasteEventArgFor with the matching field. Names outside the five listed, State
        /// included, reach the default branch and change nothing.
        /// </summary>
        protected override void OnFieldValidated(string propertyName, string validationMessage, bool isValid, ref bool isValidCheck)
        {
            switch (propertyName)
            {
                case nameof(ViewModel.AddressLine1):
                    textInputContainerAddressLine1.Error = isValidCheck ? null : validationMessage;
                    UpdatePasteEventArgFor(isValidCheck, isValid, addressLine1TextInput);
                    break;

                case nameof(ViewModel.AddressLine2):
                    textInputContainerAddressLine2.Error = isValidCheck ? null : validationMessage;
                    UpdatePasteEventArgFor(isValidCheck, isValid, addressLine2TextInput);
                    break;

                case nameof(ViewModel.AddressLine3):
                    textInputContainerAddressLine3.Error = isValidCheck ? null : validationMessage;
                    UpdatePasteEventArgFor(isValidCheck, isValid, addressLine3TextInput);
                    break;

                case nameof(ViewModel.Suburb):
                    textInputContainerSuburb.Error = isValidCheck ? null : validationMessage;
                    UpdatePasteEventArgFor(isValidCheck, isValid, suburbTextInput);
                    break;

                case nameof(ViewModel.PostCode):
                    textInputContainerPostCode.Error = isValidCheck ? null : validationMessage;
                    UpdatePasteEventArgFor(isValidCheck, isValid, postCodeTextInput);
                    break;
                default:
                    break;
            }
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Two-way bindings keep each text field and its view model property in step in both
            // directions.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.PostCode, () => postCodeTextInput.Text, BindingMode.TwoWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.Suburb, () => suburbTextInput.Text, BindingMode.TwoWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddressLine3, () => addressLine3TextInput.Text, BindingMode.TwoWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddressLine1, () => addressLine1TextInput.Text, BindingMode.TwoWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddressLine2, () => addressLine2TextInput.Text, BindingMode.TwoWay, null, null));
            // When ViewModel.State changes, the dropdown selects its index in StateOptions, and an
            // unknown or null state gives -1 and falls back to position 0. With options A, B, C, a
            // state of B selects position 1 and a state of Z selects position 0.
            this.RegisterBinding(BindingFactory2.CreateSourceBinding(this, () => ViewModel.State, BindingMode.Default, null, null).WhenSourceChanges(() =>
            {
                int index = StateOptions.IndexOf(ViewModel.State);
                stateTextInput.SelectedPosition = index == -1 ? 0 : index;
            }));
            // The reverse direction: a selection change event, named by a resource string, writes
            // the option at the selected position back to ViewModel.State, so picking position 2
            // of A, B, C sets State to C.
            this.RegisterBinding(BindingFactory2.CreateSourceBinding(this, () => stateTextInput.SelectedPosition, BindingMode.Default, 0, 0)
                .ObserveSourceEvent<SelectionChangedEventArgs>(ResourceStrings.GetString(19180))
                .WhenSourceChanges(() =>
                {
                    ViewModel.State = StateOptions.ElementAtOrDefault(stateTextInput.SelectedPosition);
                }));
            // The delete button is shown only when CanDelete is true and removed from the layout
            // otherwise.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.CanDelete, () => deleteButton.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(canDelete => canDelete ? ViewStates.Visible : ViewStates.Gone));
            // The save button is visible only while the address is editable, and its caption comes
            // from RightButtonText.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.IsEditable, () => saveButton.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(isEditable => isEditable ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.RightButtonText, () => saveButton.Text, BindingMode.OneWay, null, null));
        }

        /// <summary>
        /// Each cached widget is disposed and nulled so the fragment keeps no Java peers after its
        /// view goes.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            toolbar?.Dispose();
            toolbar = null;
            textInputContainerAddressLine1?.Dispose();
            textInputContainerAddressLine1 = null;
            addressLine1TextInput?.Dispose();
            addressLine1TextInput = null;
            textInputContainerAddressLine2?.Dispose();
            textInputContainerAddressLine2 = null;
            addressLine2TextInput?.Dispose();
            addressLine2TextInput = null;
            textInputContainerAddressLine3?.Dispose();
            textInputContainerAddressLine3 = null;
            addressLine3TextInput?.Dispose();
            addressLine3TextInput = null;
            textInputContainerSuburb?.Dispose();
            textInputContainerSuburb = null;
            suburbTextInput?.Dispose();
            suburbTextInput = null;
            textInputContainerState?.Dispose();
            textInputContainerState = null;
            // The adapter is detached from the dropdown before either object is disposed, so the
            // dropdown never holds an adapter that has already been disposed.
            if (stateAdapter != null)
            {
                stateTextInput.Adapter = null;
            }

            stateTextInput?.Dispose();
            stateTextInput = null;
            stateAdapter?.Dispose();
            stateAdapter = null;
            textInputContainerPostCode?.Dispose();
            textInputContainerPostCode = null;
            postCodeTextInput?.Dispose();
            postCodeTextInput = null;
            deleteButton?.Dispose();
            deleteButton = null;
            saveButton?.Dispose();
            saveButton = null;
        }

        /// <summary>
        /// Makes all five text fields and the state dropdown editable with white backgrounds, shows
        /// the alert line and hides the contact info panel.
        /// </summary>
        protected void EnableEditing()
        {
            alertDetails.Visibility = ViewStates.Visible;
            contactInfoDetails.Visibility = ViewStates.Gone;
            UpdateEditStateForFocusableAndClickableFor(addressLine1TextInput, textInputContainerAddressLine1, true);
            UpdateEditStateForFocusableAndClickableFor(addressLine2TextInput, textInputContainerAddressLine2, true);
            UpdateEditStateForFocusableAndClickableFor(addressLine3TextInput, textInputContainerAddressLine3, true);
            UpdateEditStateForFocusableAndClickableFor(postCodeTextInput, textInputContainerPostCode, true);
            UpdateEditStateForFocusableAndClickableFor(suburbTextInput, textInputContainerSuburb, true);
            textInputContainerState.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, (Resource.Color.white))));
            stateTextInput.Focusable = stateTextInput.Clickable = true;
            stateTextInput.ShowArrow = true;
        }

        /// <summary>
        /// Puts the form in read-only mode. The alert stays visible only when ContactPosition
        /// equals the value cast from PaymentMode.Option2, and every field gets the grey disabled
        /// background.
        /// </summary>
        protected void ApplyContactPositionState()
        {
            if (ViewModel.ContactPosition != (Availability2)PaymentMode.Option2)
            {
                alertDetails.Visibility = ViewStates.Gone;
            }
            UpdateEditStateForFocusableAndClickableFor(addressLine1TextInput, textInputContainerAddressLine1, false);
            UpdateEditStateForFocusableAndClickableFor(addressLine2TextInput, textInputContainerAddressLine2, false);
            UpdateEditStateForFocusableAndClickableFor(addressLine3TextInput, textInputContainerAddressLine3, false);
            UpdateEditStateForFocusableAndClickableFor(postCodeTextInput, textInputContainerPostCode, false);
            UpdateEditStateForFocusableAndClickableFor(suburbTextInput, textInputContainerSuburb, false);
            textInputContainerState.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.delete_button_border_grey_disabled)));
            stateTextInput.Focusable = stateTextInput.Clickable = false;
            stateTextInput.ShowArrow = false;
            // For the Option3 position the contact info panel is shown and each address line
            // container is bound to hide itself when its line is null or empty, so blank lines
            // take no space in the read-only view.
            if (ViewModel.ContactPosition == (Availability2)PaymentMode.Option3)
            {
                contactInfoDetails.Visibility = ViewStates.Visible;
                this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddressLine1, () => textInputContainerAddressLine1.Visibility, BindingMode.Default, null, null)
                    .ConvertSourceToTarget(IsHiddenWhenValueIsNullOrEmptyFor));
                this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddressLine2, () => textInputContainerAddressLine2.Visibility, BindingMode.Default, null, null)
                    .ConvertSourceToTarget(IsHiddenWhenValueIsNullOrEmptyFor));
                this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddressLine3, () => textInputContainerAddressLine3.Visibility, BindingMode.Default, null, null)
                    .ConvertSourceToTarget(IsHiddenWhenValueIsNullOrEmptyFor));
            }
        }

        /// <summary>
        /// PopBackStackImmediate has to run on the UI thread, and RunOnUiThread runs it at once
        /// when already there and posts it otherwise. The method is virtual, so subclasses can
        /// navigate differently.
        /// </summary>
        protected virtual void NavigateBack() => Activity.RunOnUiThread(() => Activity.SupportFragmentManager.PopBackStackImmediate());

        /// <summary>
        /// A false flag clears focus, touch focus and clickability and sets InputType to Null so no
        /// keyboard opens. A true flag restores plain text input, and the container background
        /// switches between white and the disabled grey.
        /// </summary>
        void UpdateEditStateForFocusableAndClickableFor(TextInputEditText textView, TextInputLayout textInputLayout, bool focusableAndClickable)
        {
            textView.FocusableInTouchMode = textView.Focusable = textView.Clickable = focusableAndClickable;
            textView.InputType = focusableAndClickable ? InputTypes.ClassText : InputTypes.Null;
            Android.Graphics.Color editTextBorder = new Android.Graphics.Color(ContextCompat.GetColor(Context, (Resource.Color.delete_button_border_grey_disabled)));
            textInputLayout.SetBackgroundColor(focusableAndClickable ? Android.Graphics.Color.White : editTextBorder);
        }

        /// <summary>
        /// Row factory for the state adapter, reusing a recycled view when one is passed. An empty
        /// or null item gets a height of 1 pixel, so it keeps its position in the list while taking
        /// almost no space, and any other item wraps its content.
        /// </summary>
        View GenerateView(int position, string item, View view)
        {
            if (view == null)
            {
                view = Activity.LayoutInflater.Inflate(Resource.Layout.list_item_auto_complete_one_item_working, (ViewGroup)View, false);
            }

            if (view is TextView textView)
            {
                textView.Text = item;
                if (textView.LayoutParameters != null)
                {
                    ViewGroup.LayoutParams layoutParams = textView.LayoutParameters;
                    bool isNullOrEmpty = string.IsNullOrEmpty(item);
                    layoutParams.Height = isNullOrEmpty ? 1 : ViewGroup.LayoutParams.WrapContent;

                    textView.LayoutParameters = layoutParams;
                }
            }

            return view;
        }

        /// <summary>
        /// A value that is not empty gives Visible, and an empty value gives Gone, which removes
        /// the view from the layout.
        /// </summary>
        ViewStates ViewStateForEditableValueIn(bool isValueNullOrEmpty)
        {
            if (!isValueNullOrEmpty)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }

        /// <summary>
        /// The command receives NavigateBack as an Action, so the command decides whether and when
        /// the fragment goes back after saving.
        /// </summary>
        void OnSaveClicked(object sender, EventArgs e) => ViewModel.SaveCommand.Execute(new Action(NavigateBack));

        /// <summary>
        /// Deletion follows the same pattern, handing NavigateBack to the delete command.
        /// </summary>
        void OnDeleteClicked(object sender, EventArgs e) => ViewModel.DeleteCommand.Execute(new Action(NavigateBack));

        /// <summary>
        /// Converter for the Option3 visibility bindings: a null or empty line maps to Gone, any
        /// other text to Visible.
        /// </summary>
        ViewStates IsHiddenWhenValueIsNullOrEmptyFor(string input) => ViewStateForEditableValueIn(string.IsNullOrEmpty(input));
    }
}
