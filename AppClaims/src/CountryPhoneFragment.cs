/*
 * Lets the user view, add, edit or delete a phone number, with a spinner for choosing the country
 * dial code. OnCreateView finds the widgets and then either loads the view model from a navigation
 * parameter or restores values saved in a Bundle. OnActivityCreated sets up the toolbar, the input
 * filter and the spinner adapter. AttachBindings links view model properties to the widgets, and
 * the spinner and CountryIsdCode are kept in step through two change handlers. The save and delete
 * buttons run view model commands and pass GoBack to them as the parameter.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Autofac;
using Google.Android.Material.TextField;
using System;
using System.Linq;
using Resource = Bravavel.Mobile.MyBravavel.Droid.Resource;

namespace App.Claims
{
    public class CountryPhoneFragment : ViewModelFragment<PhoneNumberViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// Bundle keys used by OnSaveInstanceState, OnInternalContinue and OnActivityCreated to
        /// store and restore the spinner position and the typed number.
        /// </summary>
        private const string SettingsPhoneCountry = "settings.phone.country";
        private const string SettingsPhonePhoneNumber = "settings.phone.phonenumber";

        /// <summary>
        /// Resolved from the Autofac container the first time it is used. It supplies both the
        /// navigation parameter and the back navigation.
        /// </summary>
        private readonly Lazy<IParameterExtractor> page = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());

        private TextView phoneNumberTitleTextView;
        private TextView phoneNumberErrorTextView;
        private TextView countryIsdCodeErrorTextView;
        private TextInputEditText phoneNumberTextField;
        private Spinner countrySpinner;
        private TextView phoneDescriptionTextView;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private Button saveButton;
        private Button deleteButton;

        /// <summary>
        /// Kept in a field so ReleaseAndroidReferences can dispose the Java peer. It is created in
        /// OnActivityCreated, not when the field is declared.
        /// </summary>
        private DigitsOnlyFilter validateIsdCodeInput;

        public CountryPhoneFragment()
        {
        }

        public CountryPhoneFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.contact_details, container, false);

            this.toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.countrySpinner = view.FindViewById<Spinner>(Resource.Id.contact_details_country_code);
            this.phoneNumberTextField = view.FindViewById<TextInputEditText>(Resource.Id.contact_details_phone_number);
            this.phoneNumberTitleTextView = view.FindViewById<TextView>(Resource.Id.contact_details_phone_number_title);
            this.phoneNumberErrorTextView = view.FindViewById<TextView>(Resource.Id.contact_details_phone_number_error);
            this.countryIsdCodeErrorTextView = view.FindViewById<TextView>(Resource.Id.contact_details_phone_description);

            this.phoneDescriptionTextView = view.FindViewById<TextView>(Resource.Id.contact_details_phone_description);
            this.saveButton = view.FindViewById<Button>(Resource.Id.contact_details_save_button);
            this.deleteButton = view.FindViewById<Button>(Resource.Id.contact_details_delete_button);

            // Runs before OnActivityCreated has given the spinner an adapter, so OnActivityCreated
            // applies the saved spinner position a second time.
            this.OnInternalContinue(savedInstanceState);

            return view;
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);

            ((AppCompatActivity)Activity).Title = ViewModel.PageTitle;

            if (Activity is AppCompatActivity activity)
            {
                activity.SetSupportActionBar(this.toolbar);
            }

            this.phoneNumberTextField.Hint = ViewModel.InputPlaceHolderText;
            this.toolbar.SetNavigationIcon(Resource.Drawable.nav_arrow_left_white);
            this.validateIsdCodeInput = new DigitsOnlyFilter();
            this.phoneNumberTextField.SetFilters(new IInputFilter[] { this.validateIsdCodeInput });
            this.toolbar.SetNavigationContentDescription(Resource.String.accessibility_back_button);
            this.toolbar.SetNavigationOnClickListener(this);
            this.toolbar.SetCollapsible(false);

            var currentActivity = Activity as AppCompatActivity;
            currentActivity?.SupportActionBar?.SetDisplayShowTitleEnabled(true);

            // Both spinner rows draw from CountryPhoneData.CountryPhoneList, so spinner positions
            // and list indexes always refer to the same entry.
            var adapter = BindingFactory.CreateAdapter<CountryDialCode>(CountryPhoneData.CountryPhoneList, CountrySpinnerTextLayoutCreated, CountrySpinnerCountryLayoutCreated);
            this.countrySpinner.Adapter = adapter;
            if (bundle != null)
            {
                // Applies the saved position again now that the adapter exists, because the
                // SetSelection call in OnInternalContinue ran on a spinner with no adapter.
                this.countrySpinner.SetSelection(bundle.GetInt(SettingsPhoneCountry, 0));
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers are attached here and removed in OnPause, so they fire only while the
            // fragment is resumed and are not added twice when it resumes again.
            this.saveButton.Click += this.SaveButtonOnClick;
            this.deleteButton.Click += this.DeleteButtonOnClick;
        }

        public override void OnPause()
        {
            this.saveButton.Click -= this.SaveButtonOnClick;
            this.deleteButton.Click -= this.DeleteButtonOnClick;

            base.OnPause();
        }

        /// <summary>
        /// Called only for the toolbar navigation icon, which is the one view given this listener.
        /// </summary>
        public void OnClick(View v)
        {
            this.GoBack();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the typed text and the spinner position so OnInternalContinue can put them
            // back after the fragment is recreated.
            outState.PutInt(SettingsPhoneCountry, this.countrySpinner.SelectedItemPosition);
            outState.PutString(SettingsPhonePhoneNumber, this.phoneNumberTextField.Text);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Disposes each managed peer and clears its field so it cannot be used after release. The
        /// base implementation runs last.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            this.validateIsdCodeInput?.Dispose();
            this.validateIsdCodeInput = null;

            this.phoneNumberTextField?.Dispose();
            this.phoneNumberTextField = null;

            this.countrySpinner?.Dispose();
            this.countrySpinner = null;

            this.toolbar?.Dispose();
            this.toolbar = null;

            this.saveButton?.Dispose();
            this.saveButton = null;

            this.phoneNumberErrorTextView?.Dispose();
            this.phoneNumberErrorTextView = null;

            this.deleteButton?.Dispose();
            this.deleteButton = null;

            this.phoneDescriptionTextView?.Dispose();
            this.phoneDescriptionTextView = null;

            this.countryIsdCodeErrorTextView?.Dispose();
            this.countryIsdCodeErrorTextView = null;

            this.phoneNumberTitleTextView?.Dispose();
            this.phoneNumberTitleTextView = null;
            
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Handles only PhoneNumber results. A valid result hides the error and tints the field
        /// grey. An invalid result shows the message, tints the field cerise and moves focus to it.
        /// isValid is read but never changed.
        /// </summary>
        protected override void OnFieldValidated(string property, string error, bool alertError, ref bool isValid)
        {
            if (property != nameof(ViewModel.PhoneNumber))
            {
                return;
            }

            this.phoneNumberErrorTextView.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
            this.phoneNumberTextField.SupportBackgroundTintList = ColorStateList.ValueOf(
                new Color(ContextCompat.GetColor(this.Context, isValid ? Resource.Color.mba_grey_500 : Resource.Color.mba_cerise_500)));

            if (isValid)
            {
                return;
            }

            this.phoneNumberErrorTextView.Text = error;

            this.phoneNumberTextField.RequestFocus();
        }

        protected override void AttachBindings()
        {
            // Links the typed text to the view model's PhoneNumber property.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.PhoneNumber, () => this.phoneNumberTextField.Text, BindingMode.Default, null, null));

            // Set Input Place holder.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.InputPlaceHolderText, () => this.phoneNumberTextField.Hint, BindingMode.TwoWay, null, null));

            // The spinner is enabled only when the view model is editable. The false arguments are
            // the fallback values for the binding.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsEditable, () => this.countrySpinner.Enabled, BindingMode.Default, false, false));
            // A two-way binding on the spinner position that refreshes on each ItemSelected event.
            // On a change it copies the chosen country into the view model through
            // OnCountrySpinnerResourceSelected.
            this.AddBinding(BindingFactory2.CreateSingleBinding(this, () => this.countrySpinner.SelectedItemPosition, BindingMode.TwoWay, 0, 0)
                .UpdateOn<AdapterView.ItemSelectedEventArgs>(nameof(this.countrySpinner.ItemSelected))
                .WhenChanged(this.OnCountrySpinnerResourceSelected));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.PhoneDescriptionText, () => this.phoneDescriptionTextView.Text, BindingMode.OneWay, null, null));
            // When the view model's CountryIsdCode changes, OnCountryIsdCodeChanged moves the
            // spinner to the matching country.
            this.AddBinding(BindingFactory2.CreateSingleBinding(this, () => this.ViewModel.CountryIsdCode, BindingMode.TwoWay, null, null)
                .WhenChanged(this.OnCountryIsdCodeChanged));

            // A read-only number gets InputTypes.Null, so the field accepts no keyboard input. An
            // editable one gets the phone input class.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsEditable, () => this.phoneNumberTextField.InputType, BindingMode.Default, false, false)
                .ConvertWith(isEditable => isEditable ? InputTypes.ClassPhone : InputTypes.Null));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.ActionButtonText, () => this.saveButton.Text, BindingMode.Default, null, null));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.CanDelete, () => this.deleteButton.Visibility, BindingMode.OneWay, false, false)
                .ConvertWith(canDelete => canDelete ? ViewStates.Visible : ViewStates.Gone));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsEditable, () => this.saveButton.Visibility, BindingMode.OneWay, false, false)
                .ConvertWith(isEditable => isEditable ? ViewStates.Visible : ViewStates.Gone));

            // The phone number title is shown only when IsUnknown is true.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.IsUnknown, () => this.phoneNumberTitleTextView.Visibility, BindingMode.OneWay, false, false)
                .ConvertWith(isUnknown => isUnknown ? ViewStates.Visible : ViewStates.Gone));
        }


        private void SaveButtonOnClick(object sender, EventArgs e)
        {
            // GoBack is passed as the command parameter, so the command decides whether and when
            // to navigate back.
            this.ViewModel.SaveCommand.Execute(new Action(this.GoBack));
        }

        private void DeleteButtonOnClick(object sender, EventArgs e)
        {
            this.ViewModel.DeleteCommand.Execute(new Action(this.GoBack));
        }

        /// <summary>
        /// On first creation, the navigation parameter is taken from the activity's intent, and the
        /// view model is initialised only if that parameter is a
        /// ContactSelection&lt;PhoneNumber2&gt;. Otherwise the values saved by OnSaveInstanceState
        /// are applied. A null Bundle in this branch gives position 0 and null text.
        /// </summary>
        private void OnInternalContinue(Bundle savedInstanceState)
        {
            if (savedInstanceState == null && this.Activity is AppCompatActivity activity)
            {
                var param = this.page.Value.GetAndRemoveParameter(activity.Intent);
                if (param is ContactSelection<PhoneNumber2> args)
                {
                    this.ViewModel.InitData(args);
                }
            }
            else
            {
                // A missing key falls back to position 0, the first country in
                // CountryPhoneData.CountryPhoneList.
                var spinnerPosition = savedInstanceState?.GetInt(SettingsPhoneCountry, 0) ?? 0;
                var phoneNumber = savedInstanceState?.GetString(SettingsPhonePhoneNumber);

                this.countrySpinner.SetSelection(spinnerPosition);
                this.phoneNumberTextField.Text = phoneNumber;
            }
        }

        /// <summary>
        /// Builds the closed-spinner view showing the formatted dial code. A view passed in by the
        /// spinner is reused, and a new one is inflated only when it is null.
        /// </summary>
        private Android.Views.View CountrySpinnerTextLayoutCreated(int position, CountryDialCode data, Android.Views.View view)
        {
            LayoutInflater inflater = null;
            try
            {
                // LayoutInflater.From can throw ObjectDisposedException here. In that case the
                // method returns null instead of failing.
                inflater = LayoutInflater.From(this.Context);
            }
            catch (ObjectDisposedException)
            {
            }

            if (inflater == null)
            {
                return null;
            }

            if (view == null)
            {
                view = inflater.Inflate(Resource.Layout.contact_details_phone_code_selected, (ViewGroup)this.View, false);
            }

            // Text and colour are set only when the row view is a TextView.
            if (view is TextView valueTextView)
            {
                valueTextView.Text = data.FormatDialCode();
                valueTextView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this.Activity as AppCompatActivity, Resource.Color.mba_grey_500)));
            }

            return view;
        }

        /// <summary>
        /// Builds a dropdown row with a flag and the country's text. Each row's view is reused when
        /// the spinner supplies one.
        /// </summary>
        private View CountrySpinnerCountryLayoutCreated(int position, CountryDialCode data, View view)
        {
            if (view == null)
            {
                view = LayoutInflater.From(this.Context)?.Inflate(Resource.Layout.contact_details_phone_code_row, (ViewGroup)this.View, false);
            }

            // The flag drawable is found by the lowercased region code, so region "GB" looks up a
            // drawable named "gb". GetIdentifier returns 0 when there is no match, and then the
            // image is left unchanged.
            var resId = this.Resources.GetIdentifier($"{data.RegionCode.ToLower()}", "drawable", this.Context.PackageName);
            if (resId > 0)
            {
                view?.FindViewById<ImageView>(Resource.Id.country_phone_image_view)?.SetImageDrawable(this.Resources.GetDrawable(resId, null));
            }

            if (view?.FindViewById<TextView>(Resource.Id.country_phone_code_text_view) is TextView valueTextView)
            {
                valueTextView.Text = data.ToString();
            }

            return view;
        }

        private void GoBack()
        {
            this.page.Value.GoBack();
        }

        /// <summary>
        /// Finds the first list entry whose PhoneCode equals the view model's code. If there is no
        /// match, for example when the code is null, the spinner falls back to position 0, the
        /// first entry in the list.
        /// </summary>
        private void OnCountryIsdCodeChanged()
        {
            var selectedCountryPhoneInfo = CountryPhoneData.CountryPhoneList.FirstOrDefault(x => x.PhoneCode == this.ViewModel.CountryIsdCode);
            var spinnerPosition = selectedCountryPhoneInfo != null ? CountryPhoneData.CountryPhoneList.IndexOf(selectedCountryPhoneInfo) : 0;
            this.countrySpinner.SetSelection(spinnerPosition);
        }

        /// <summary>
        /// Needs SelectedItemPosition to be a valid index into CountryPhoneList. The dial code and
        /// the region code are written together so they describe the same entry.
        /// </summary>
        private void OnCountrySpinnerResourceSelected()
        {
            var item = CountryPhoneData.CountryPhoneList[this.countrySpinner.SelectedItemPosition];
            this.ViewModel.CountryIsdCode = item.PhoneCode;
            this.ViewModel.CountryCode = item.RegionCode;
        }

        /// <summary>
        /// An input filter for the number field that accepts only the characters listed in
        /// AllowedPhoneFormatCharacters: digits and the space.
        /// </summary>
        private class DigitsOnlyFilter : Java.Lang.Object, IInputFilter
        {
            private const string AllowedPhoneFormatCharacters = "0123456789 ";

            public DigitsOnlyFilter()
            {
            }

            public DigitsOnlyFilter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Checks each character being inserted, from start to end. Returning null keeps the
            /// insertion as typed. Returning an empty string throws away the whole insertion as
            /// soon as one character is not allowed. For example, pasting "12-34" inserts nothing,
            /// while "12 34" is kept.
            /// </summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                for (var i = start; i < end; i++)
                {
                    if (AllowedPhoneFormatCharacters.Contains(source.CharAt(i)))
                    {
                        continue;
                    }

                    return new Java.Lang.String();
                }

                return null;
            }
        }
    }
}
