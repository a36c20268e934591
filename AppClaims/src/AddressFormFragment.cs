/*
 * Runs an address edit screen: it inflates a form of three address lines, suburb, a state
 * drop-down and postcode, and keeps each field in sync with a lazily resolved view model through
 * registered bindings. OnCreateView must run before OnActivityCreated, because the second builds
 * the state adapter and toolbar on the views the first looks up. Save and delete clicks run view
 * model commands, handing NavigateBack over as their argument, and the toolbar back icon and back
 * press pop the fragment. Subclasses switch the form between editable and read-only with
 * EnableEditing and DisableEditing. ReleaseAndroidReferences disposes the cached views and the
 * adapter and clears their fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using static Android.Views.View;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// The concrete view model type is fixed by the subclass, while the base form sees it only as
    /// AddressEditViewModel through the ViewModel override.
    /// </summary>
    public abstract class AddressFormFragment<TViewModel> : FormFragment<AddressEditViewModel>, IOnClickListener, IBackPressHandler
        where TViewModel : AddressEditViewModel
    {
        private const string AddressLine1ContentDescription = "settings.address.addressline1";
        private const string AddressLine2ContentDescription = "settings.address.addressline2";
        private const string AddressLine3ContentDescription = "settings.address.addressline3";
        private const string SuburbContentDescription = "settings.address.suburb";
        private const string StateDescription = "settings.address.state";
        private const string PostCodeDescription = "settings.address.postcode";

        /// <summary>
        /// Cache for the state list; it stays null until StateOptions is first read, which then
        /// fills it from the view model.
        /// </summary>
        private IList<string> mStates;
        /// <summary>
        /// Holds the resolved view model so that the locator is asked only once per fragment
        /// instance.
        /// </summary>
        private TViewModel viewModel;

        private Toolbar toolbar;
        private TextView alertTextView;
        private TextInputLayout addressLine1_paragraphLayout;
        private TextInputLayout addressLine2_paragraphLayout;
        private TextInputLayout addressLine3_paragraphLayout;
        private TextInputEditText addressLine2_paragraph;
        private TextInputEditText addressLine1_paragraph;
        private TextInputEditText addressLine3_paragraph;
        private TextInputLayout suburb_paragraphLayout;
        private TextInputEditText suburb_paragraph;
        private TextInputLayout stateLayout;
        private TextInputLayout postcodeEditTextLayout;
        private TextInputEditText postCodeEditText;
        private TextView staticAddressTextView;
        private Button saveButton;
        private Button deleteButton;
        private DropDownSpinner2 spinner;
        /// <summary>
        /// Built in OnActivityCreated and replaced whenever StateOptions is set to a different
        /// list; it is null before then, and the setter checks for that.
        /// </summary>
        private SpinnerAdapter spinnerAdapter;

        protected AddressFormFragment()
        {
        }

        /// <summary>
        /// Constructor with a JNI handle and ownership flag, as the Xamarin runtime needs to wrap
        /// an existing Java instance; both are passed to the base.
        /// </summary>
        protected AddressFormFragment(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The first read resolves TViewModel from ViewModelLocator and stores it, and later reads
        /// return that same instance.
        /// </summary>
        protected override AddressEditViewModel ViewModel => this.viewModel ?? (this.viewModel = ViewModelLocator.Instance.Resolve<TViewModel>());

        /// <summary>
        /// The getter falls back to ViewModel.States on the first read. The setter ignores a list
        /// with the same items in the same order: the current list [A, B] set to [A, B] returns at
        /// once, while [B, A] replaces the list and rebuilds the adapter.
        /// </summary>
        protected IList<string> StateOptions
        {
            get => this.mStates ?? (this.mStates = this.ViewModel.States);
            set
            {
                // Reading StateOptions here may first copy ViewModel.States into the cache, so the
                // comparison is always made against a real list.
                if (this.StateOptions.SequenceEqual(value))
                {
                    return;
                }

                this.mStates = value;
                // Before OnActivityCreated there is no adapter yet, so only the list is stored,
                // and OnActivityCreated binds it later.
                if (this.spinnerAdapter == null)
                {
                    return;
                }

                var oldAdapter = this.spinnerAdapter;

                // A fresh adapter is built over the new list and handed to the spinner before the
                // old one is disposed.
                this.spinnerAdapter = BindingExtensions.BindStringItems(value, this.CreateItemView);
                this.spinner.Adapter = this.spinnerAdapter;
                oldAdapter.Dispose();

                this.spinnerAdapter?.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The layout is inflated without attaching it to the container, because the fragment host
        /// attaches the returned view. Every subview the class uses is looked up once and kept in a
        /// field.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var inflatedView = inflater.Inflate(Resource.Layout.UpdateAddressFragment, container, false);

            this.toolbar = inflatedView.FindViewById<Toolbar>(Resource.Id.app_toolbar);
            this.alertTextView = inflatedView.FindViewById<TextView>(Resource.Id.top_message);
            this.addressLine1_paragraphLayout = inflatedView.FindViewById<TextInputLayout>(Resource.Id.address_line_1_layout);
            this.addressLine1_paragraph = inflatedView.FindViewById<TextInputEditText>(Resource.Id.address_line_1_edittext);
            this.addressLine2_paragraphLayout = inflatedView.FindViewById<TextInputLayout>(Resource.Id.address_line_2_layout);
            this.addressLine2_paragraph = inflatedView.FindViewById<TextInputEditText>(Resource.Id.address_line_2_edittext);
            this.addressLine3_paragraphLayout = inflatedView.FindViewById<TextInputLayout>(Resource.Id.address_line_3_layout);
            this.addressLine3_paragraph = inflatedView.FindViewById<TextInputEditText>(Resource.Id.address_line_3_edittext);
            this.suburb_paragraphLayout = inflatedView.FindViewById<TextInputLayout>(Resource.Id.suburb_layout);
            this.suburb_paragraph = inflatedView.FindViewById<TextInputEditText>(Resource.Id.suburb_edittext);
            this.stateLayout = inflatedView.FindViewById<TextInputLayout>(Resource.Id.state_spinner_layout);
            this.spinner = inflatedView.FindViewById<DropDownSpinner2>(Resource.Id.state_spinner);
            this.postcodeEditTextLayout = inflatedView.FindViewById<TextInputLayout>(Resource.Id.post_code_layout);
            this.postCodeEditText = inflatedView.FindViewById<TextInputEditText>(Resource.Id.post_code_edittext);
            this.staticAddressTextView = inflatedView.FindViewById<TextView>(Resource.Id.delete_alternate_address_help);
            this.saveButton = inflatedView.FindViewById<Button>(Resource.Id.right_button);
            this.deleteButton = inflatedView.FindViewById<Button>(Resource.Id.left_button);

            // The help text starts hidden, and the null check lets a layout without that view
            // still inflate.
            if (this.staticAddressTextView != null)
            {
                this.staticAddressTextView.Visibility = ViewStates.Gone;
            }

            return inflatedView;
        }

        /// <summary>
        /// Needs the views found in OnCreateView. It binds the state list to the spinner, sets up
        /// the toolbar as the action bar with a back icon routed to OnClick, and styles the alert
        /// text from the view model.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            this.spinnerAdapter = BindingExtensions.BindStringItems(this.StateOptions, this.CreateItemView);
            this.spinner.Adapter = this.spinnerAdapter;
            // The spinner starts on the first entry of the state list.
            this.spinnerAdapter.SelectedPosition = 0;

            this.Activity.Title = this.ViewModel.PageTitle;

            // If the host is not an AppCompatActivity, the cast yields null and the action bar
            // calls are skipped, while the toolbar itself is still configured.
            var activity = this.Activity as AppCompatActivity;
            activity?.SetSupportActionBar(this.toolbar);

            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
            this.toolbar.SetNavigationContentDescription(2131951708);
            this.toolbar.SetNavigationOnClickListener(this);
            this.toolbar.SetCollapsible(false);

            activity?.SupportActionBar.SetDisplayShowTitleEnabled(true);

            // An empty or null alert text hides the banner, and any other text shows it.
            this.alertTextView.Visibility =
                string.IsNullOrEmpty(this.ViewModel.PageAlertText) ? ViewStates.Gone : ViewStates.Visible;
            this.alertTextView.Text = this.ViewModel.PageAlertText;

            // The text colour depends on IsUnknownAlert, choosing between two colour resources.
            var alertColor = this.ViewModel.IsUnknownAlert
                ? new Color(ContextCompat.GetColor(this.Context, 2131099740))
                : new Color(ContextCompat.GetColor(this.Context, 2131099676));
            this.alertTextView.SetTextColor(alertColor);
        }

        /// <summary>
        /// Handlers are added here and removed in OnPause, so each resume leaves exactly one
        /// subscription per button. Without the pairing, repeated resumes would stack handlers and
        /// one click would run a command several times.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            this.saveButton.Click += this.OnSaveClicked;
            this.deleteButton.Click += this.OnDeleteClicked;
        }

        public override void OnPause()
        {
            this.saveButton.Click -= this.OnSaveClicked;
            this.deleteButton.Click -= this.OnDeleteClicked;
            base.OnPause();
        }

        /// <summary>
        /// Receives the toolbar navigation click registered in OnActivityCreated.
        /// </summary>
        public void OnClick(View v)
        {
            this.NavigateBack();
        }

        /// <summary>
        /// Stores the current text of each field and the spinner's position, not the state string,
        /// so a restore has to map the index back through StateOptions.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(StringTable3.Get(8790), this.addressLine1_paragraph.Text);
            outState.PutString(StringTable3.Get(9582), this.addressLine2_paragraph.Text);
            outState.PutString(StringTable3.Get(9544), this.addressLine3_paragraph.Text);
            outState.PutString(StringTable3.Get(8707), this.suburb_paragraph.Text);
            outState.PutInt(StringTable3.Get(9466), this.spinner.SelectedPosition);
            outState.PutString(StringTable3.Get(9411), this.postCodeEditText.Text);
            base.OnSaveInstanceState(outState);
        }

        public void BackPressed()
        {
            this.NavigateBack();
        }

        /// <summary>
        /// Writes the saved values into the view model, not into the views, and the registered
        /// bindings carry them to the fields. A null bundle leaves the view model untouched.
        /// </summary>
        protected void RestoreState(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return;
            }

            this.ViewModel.AddressLine1 = savedInstanceState.GetString(StringTable3.Get(9345));
            this.ViewModel.AddressLine2 = savedInstanceState.GetString(StringTable3.Get(10140));
            this.ViewModel.AddressLine3 = savedInstanceState.GetString(StringTable3.Get(10179));
            this.ViewModel.Suburb = savedInstanceState.GetString(StringTable3.Get(9219));

            // A missing key gives 0, the first option. A position beyond the list, such as 7 with
            // five options, makes ElementAtOrDefault return null for State.
            int statePosition = savedInstanceState.GetInt(StringTable3.Get(10123), 0);
            this.ViewModel.State = this.StateOptions.ElementAtOrDefault(statePosition);

            this.ViewModel.PostCode = savedInstanceState.GetString(StringTable3.Get(10157));
        }

        /// <summary>
        /// Routes a validation result to the layout of the matching field. A valid result clears
        /// its error and an invalid one shows the message. A field name that matches none of the
        /// five branches does nothing, and the state drop-down has no branch here.
        /// </summary>
        protected override void OnFieldValidated(string field, string message, bool scrollToField,
            ref bool isValid)
        {
            if (field == StringTable3.Get(9956))
            {
                this.addressLine1_paragraphLayout.Error = isValid ? null : message;
                this.WatchLayoutChanges(isValid, scrollToField, this.addressLine1_paragraph);
            }
            else if (field == StringTable3.Get(10681))
            {
                this.addressLine2_paragraphLayout.Error = isValid ? null : message;
                this.WatchLayoutChanges(isValid, scrollToField, this.addressLine2_paragraph);
            }
            else if (field == StringTable3.Get(10631))
            {
                this.addressLine3_paragraphLayout.Error = isValid ? null : message;
                this.WatchLayoutChanges(isValid, scrollToField, this.addressLine3_paragraph);
            }
            else if (field == StringTable3.Get(10642))
            {
                this.suburb_paragraphLayout.Error = isValid ? null : message;
                this.WatchLayoutChanges(isValid, scrollToField, this.suburb_paragraph);
            }
            else if (field == StringTable3.Get(10546))
            {
                this.postcodeEditTextLayout.Error = isValid ? null : message;
                this.WatchLayoutChanges(isValid, scrollToField, this.postCodeEditText);
            }
        }

        /// <summary>
        /// Two-way text bindings tie each address field to its view model property. The state is
        /// bound in both directions through the spinner's position, and the save and delete buttons
        /// take their visibility and label from the view model.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this,
                () => this.ViewModel.AddressLine1,
                () => this.addressLine1_paragraph.Text,
                ListStyle.Fourth, null, null));
            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this,
                () => this.ViewModel.AddressLine2,
                () => this.addressLine2_paragraph.Text,
                ListStyle.Fourth, null, null));
            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this,
                () => this.ViewModel.AddressLine3,
                () => this.addressLine3_paragraph.Text,
                ListStyle.Fourth, null, null));
            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this,
                () => this.ViewModel.Suburb,
                () => this.suburb_paragraph.Text,
                ListStyle.Fourth, null, null));
            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this,
                () => this.ViewModel.PostCode,
                () => this.postCodeEditText.Text,
                ListStyle.Fourth, null, null));

            // When ViewModel.State changes, the spinner selection is moved to match it.
            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string>(this,
                () => this.ViewModel.State,
                ListStyle.First, null, null).WhenSourceChanges(this.UpdateSpinnerFromState));
            // The spinner's position is re-read when the named selection event fires, and the new
            // position is pushed into ViewModel.State.
            this.RegisterBinding<int, int>(BindingFactory.SetBinding<int>(this,
                () => this.spinner.SelectedPosition,
                ListStyle.First, 0, 0)
                .ObserveSourceEvent<SelectionChangedEventArgs>(StringTable3.Get(12245))
                .WhenSourceChanges(this.UpdateStateFromSpinner));

            var deleteVisibility = BindingFactory.SetBinding<bool, ViewStates>(this,
                () => this.ViewModel.CanDelete,
                () => this.deleteButton.Visibility,
                ListStyle.Third, false, false);
            // CanDelete true shows the delete button, and false removes it from layout.
            this.RegisterBinding<bool, ViewStates>(deleteVisibility.ConvertSourceToTarget(canDelete => canDelete ? ViewStates.Visible : ViewStates.Gone));

            var saveVisibility = BindingFactory.SetBinding<bool, ViewStates>(this,
                () => this.ViewModel.IsEditable,
                () => this.saveButton.Visibility,
                ListStyle.Third, false, false);
            // The save button is shown only while the view model reports IsEditable.
            this.RegisterBinding<bool, ViewStates>(saveVisibility.ConvertSourceToTarget(isEditable => isEditable ? ViewStates.Visible : ViewStates.Gone));

            this.RegisterBinding<string, string>(BindingFactory.SetBinding<string, string>(this,
                () => this.ViewModel.RightButtonText,
                () => this.saveButton.Text,
                ListStyle.Third, null, null));
        }

        /// <summary>
        /// Disposes the Java peers of the cached views and nulls each field, so later calls such as
        /// the null-conditional disposals here find no stale wrappers.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.addressLine1_paragraphLayout?.Dispose();
            this.addressLine1_paragraphLayout = null;

            this.addressLine1_paragraph?.Dispose();
            this.addressLine1_paragraph = null;

            this.addressLine2_paragraphLayout?.Dispose();
            this.addressLine2_paragraphLayout = null;

            this.addressLine2_paragraph?.Dispose();
            this.addressLine2_paragraph = null;

            this.addressLine3_paragraphLayout?.Dispose();
            this.addressLine3_paragraphLayout = null;

            this.addressLine3_paragraph?.Dispose();
            this.addressLine3_paragraph = null;

            this.suburb_paragraphLayout?.Dispose();
            this.suburb_paragraphLayout = null;

            this.suburb_paragraph?.Dispose();
            this.suburb_paragraph = null;

            this.stateLayout?.Dispose();
            this.stateLayout = null;

            // The adapter is detached from the spinner before either of them is disposed, so the
            // spinner never holds a disposed adapter.
            if (this.spinnerAdapter != null)
            {
                this.spinner.Adapter = null;
            }

            this.spinner?.Dispose();
            this.spinner = null;

            this.spinnerAdapter?.Dispose();
            this.spinnerAdapter = null;

            this.postcodeEditTextLayout?.Dispose();
            this.postcodeEditTextLayout = null;

            this.postCodeEditText?.Dispose();
            this.postCodeEditText = null;

            this.deleteButton?.Dispose();
            this.deleteButton = null;

            this.saveButton?.Dispose();
            this.saveButton = null;
        }

        /// <summary>
        /// Makes the five text fields editable, gives the state layout its editable background, and
        /// lets the spinner take focus and clicks and show its icon. The alert is shown and the
        /// help text hidden.
        /// </summary>
        protected void EnableEditing()
        {
            this.alertTextView.Visibility = ViewStates.Visible;
            this.staticAddressTextView.Visibility = ViewStates.Gone;

            this.SetEditable(this.addressLine1_paragraph, this.addressLine1_paragraphLayout, true);
            this.SetEditable(this.addressLine2_paragraph, this.addressLine2_paragraphLayout, true);
            this.SetEditable(this.addressLine3_paragraph, this.addressLine3_paragraphLayout, true);
            this.SetEditable(this.postCodeEditText, this.postcodeEditTextLayout, true);
            this.SetEditable(this.suburb_paragraph, this.suburb_paragraphLayout, true);

            this.stateLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this.Context, 2131100795)));

            // The chained assignment gives Focusable and Clickable the same value.
            bool focusable;
            this.spinner.Focusable = focusable = true;
            this.spinner.Clickable = focusable;
            this.spinner.ShowIcon = true;
        }

        /// <summary>
        /// Locks every field, and hides the alert unless ContactPosition is Limited. Only when
        /// ContactPosition is Unavailable does it also show the help text and hide address lines
        /// with no text.
        /// </summary>
        protected void DisableEditing()
        {
            if (this.ViewModel.ContactPosition != Availability2.Limited)
            {
                this.alertTextView.Visibility = ViewStates.Gone;
            }

            this.SetEditable(this.addressLine1_paragraph, this.addressLine1_paragraphLayout, false);
            this.SetEditable(this.addressLine2_paragraph, this.addressLine2_paragraphLayout, false);
            this.SetEditable(this.addressLine3_paragraph, this.addressLine3_paragraphLayout, false);
            this.SetEditable(this.postCodeEditText, this.postcodeEditTextLayout, false);
            this.SetEditable(this.suburb_paragraph, this.suburb_paragraphLayout, false);

            this.stateLayout.SetBackgroundColor(new Color(ContextCompat.GetColor(this.Context, 2131099742)));

            bool focusable;
            this.spinner.Focusable = focusable = false;
            this.spinner.Clickable = focusable;
            this.spinner.ShowIcon = false;

            if (this.ViewModel.ContactPosition != Availability2.Unavailable)
            {
                return;
            }

            this.staticAddressTextView.Visibility = ViewStates.Visible;

            // Each address line layout's visibility follows its text: an AddressLine3 of "" gives
            // Gone, and any non-empty text gives Visible.
            this.RegisterBinding<string, ViewStates>(BindingFactory.SetBinding<string, ViewStates>(this,
                () => this.ViewModel.AddressLine1,
                () => this.addressLine1_paragraphLayout.Visibility,
                ListStyle.First, null, null).ConvertSourceToTarget(text => this.ToVisibility(string.IsNullOrEmpty(text))));
            this.RegisterBinding<string, ViewStates>(BindingFactory.SetBinding<string, ViewStates>(this,
                () => this.ViewModel.AddressLine2,
                () => this.addressLine2_paragraphLayout.Visibility,
                ListStyle.First, null, null).ConvertSourceToTarget(text => this.ToVisibility(string.IsNullOrEmpty(text))));
            this.RegisterBinding<string, ViewStates>(BindingFactory.SetBinding<string, ViewStates>(this,
                () => this.ViewModel.AddressLine3,
                () => this.addressLine3_paragraphLayout.Visibility,
                ListStyle.First, null, null).ConvertSourceToTarget(text => this.ToVisibility(string.IsNullOrEmpty(text))));
        }

        /// <summary>
        /// Pops the back stack on the UI thread, so callers off that thread, such as a command
        /// finishing, can still use it. Subclasses may override it.
        /// </summary>
        protected virtual void NavigateBack()
        {
            this.Activity.RunOnUiThread(() => this.Activity.SupportFragmentManager.PopBackStackImmediate());
        }

        /// <summary>
        /// FocusableInTouchMode, Focusable and Clickable all receive the editable flag through the
        /// chained assignment. InputTypes.Null blocks keyboard entry, while ClassText allows plain
        /// text. The layout background is white when editable and otherwise uses the disabled
        /// colour resource.
        /// </summary>
        private void SetEditable(TextInputEditText inputField, TextInputLayout inputFieldLayout, bool editable)
        {
            bool focusable;
            inputField.Focusable = focusable = inputField.FocusableInTouchMode = editable;
            inputField.Clickable = focusable;
            inputField.InputType = editable ? InputTypes.ClassText : InputTypes.Null;
            Color disabledColor = new Color(ContextCompat.GetColor(this.Context, 2131099742));
            inputFieldLayout.SetBackgroundColor(editable ? Color.White : disabledColor);
        }

        /// <summary>
        /// Builds or reuses a drop-down row for the adapter. A recycled convertView is only
        /// retitled, and a new one is inflated with the fragment's view for layout parameters but
        /// is not attached.
        /// </summary>
        private View CreateItemView(int position, string text, View convertView)
        {
            if (convertView == null)
            {
                convertView = this.Activity.LayoutInflater.Inflate(Resource.Layout.BravavelDropDownSpinnerItem, (ViewGroup)this.View, false);
            }

            if (convertView is TextView textView)
            {
                textView.Text = text;
                if (textView.LayoutParameters != null)
                {
                    ViewGroup.LayoutParams layoutParameters = textView.LayoutParameters;
                    bool isEmpty = string.IsNullOrEmpty(text);
                    // An empty entry shrinks to 1 pixel high so it barely shows, and any other
                    // text uses -2, which is ViewGroup.LayoutParams.WrapContent.
                    layoutParameters.Height = isEmpty ? 1 : -2;
                    textView.LayoutParameters = layoutParameters;
                }
            }

            return convertView;
        }

        /// <summary>
        /// Maps a hide flag to a view state: true gives Gone, false gives Visible.
        /// </summary>
        private ViewStates ToVisibility(bool hide)
        {
            if (!hide)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }

        /// <summary>
        /// Passes NavigateBack to the save command as its parameter.
        /// </summary>
        private void OnSaveClicked(object sender, EventArgs e)
        {
            this.ViewModel.SaveCommand.Execute(new Action(this.NavigateBack));
        }

        /// <summary>
        /// Passes NavigateBack to the delete command as its parameter, as save does.
        /// </summary>
        private void OnDeleteClicked(object sender, EventArgs e)
        {
            this.ViewModel.DeleteCommand.Execute(new Action(this.NavigateBack));
        }

        /// <summary>
        /// IndexOf returns -1 for a null State or one not in the list, and that falls back to the
        /// first entry. For example, a State absent from the options selects position 0.
        /// </summary>
        private void UpdateSpinnerFromState()
        {
            int index = this.StateOptions.IndexOf(this.ViewModel.State);
            this.spinner.SelectedPosition = (index == -1) ? 0 : index;
        }

        /// <summary>
        /// A position past the end of the list sets State to null through ElementAtOrDefault.
        /// </summary>
        private void UpdateStateFromSpinner()
        {
            this.ViewModel.State = this.StateOptions.ElementAtOrDefault(this.spinner.SelectedPosition);
        }
    }
}
