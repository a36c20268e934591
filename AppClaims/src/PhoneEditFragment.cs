/*
 * Lets the user pick a country dialling code from a spinner and type a phone number, then save or
 * delete it through PhoneNumberViewModel. On first creation, RestoreState loads the view model
 * from a navigation parameter. On recreation, it puts the saved spinner position and text back
 * into the views instead. OnActivityCreated sets up the toolbar, the input filter and the spinner
 * adapter. AttachBindings keeps the view model and the widgets in sync, and the spinner's
 * ItemSelected writes the chosen country back. Save and delete handlers exist only between
 * OnResume and OnPause, and both navigate back through the lazily resolved IParameterStore.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.App;
    using AndroidX.Core.Content;
    using Autofac;
    using Google.Android.Material.TextField;
    using static Android.Views.View;

    public class PhoneEditFragment : FormFragment<PhoneNumberViewModel>, IOnClickListener
    {
        private const string PhoneCountryState = "settings.phone.country";
        private const string PhoneNumberState = "settings.phone.phonenumber";
        /// <summary>
        /// Lazy so the container lookup waits until first use, in RestoreState or GoBack; both
        /// constructors build it the same way.
        /// </summary>
        private readonly System.Lazy<IParameterStore> navigationService;
        private TextView unknownDetail;
        private TextView inputError;
        private TextView inputDescription;
        private TextInputEditText inputText;
        private Spinner inputSpinner;
        private TextView inputSpinnerError;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private Button buttonSave;
        private Button buttonDelete;
        private DigitsOnlyFilter inputFilter;

        public PhoneEditFragment()
        {
            this.navigationService = new System.Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Constructor the Xamarin.Android runtime calls when it wraps an existing Java instance;
        /// it must set up the same lazy field as the default constructor.
        /// </summary>
        public PhoneEditFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.navigationService = new System.Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_detalis_base, container, false);
            this.toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            this.inputDescription = view.FindViewById<TextView>(Resource.Id.input_mydetails_description);
            this.inputError = view.FindViewById<TextView>(Resource.Id.input_error);
            this.unknownDetail = view.FindViewById<TextView>(Resource.Id.unknownDetail);
            this.inputText = view.FindViewById<TextInputEditText>(Resource.Id.input_mydetails);
            this.inputSpinner = view.FindViewById<Spinner>(Resource.Id.input_spinner);
            this.inputSpinnerError = view.FindViewById<TextView>(Resource.Id.input_error);
            this.buttonSave = view.FindViewById<Button>(Resource.Id.save_button);
            this.buttonDelete = view.FindViewById<Button>(Resource.Id.delete_button);
            // Runs before AttachBindings, so on recreation the restored text is already in the
            // view when bindings start. The spinner position is applied again once its adapter is set.
            this.RestoreState(savedInstanceState);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            ((AppCompatActivity)Activity).Title = this.ViewModel.PageTitle;

            if (Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.SetSupportActionBar(this.toolbar);
            }

            // Init toolbar
            this.toolbar.SetNavigationOnClickListener(this);
            this.toolbar.SetNavigationContentDescription(Resource.String.toolbar_back_button);
            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back_white);
            this.toolbar.SetCollapsible(false);

            // Kept in a field so ReleaseAndroidReferences can dispose the Java peer along with the
            // views.
            this.inputFilter = new DigitsOnlyFilter();

            // Init input textbox
            this.inputText.Hint = this.ViewModel.InputPlaceHolderText;
            this.inputText.SetFilters(new IInputFilter[] { this.inputFilter });

            if (Activity is AppCompatActivity activity)
            {
                activity.SupportActionBar.SetDisplayShowTitleEnabled(true);
            }

            var countryPhoneList = CountryPhoneData.CountryPhoneList;

            // The adapter takes two cell builders over the same list. The first fills a plain
            // TextView with the formatted dial code; the second fills a row with a flag image and
            // the entry's full text.
            this.inputSpinner.Adapter = BindingExtensions.BindItemsList(countryPhoneList, (int i, CountryDialCode phone, View convertView) =>
            {
                LayoutInflater inflater = null;
                // If fetching the inflater throws ObjectDisposedException, inflater stays null and
                // the cell builder returns null instead of a view.
                try
                {
                    inflater = LayoutInflater.From(this.Context);
                }
                catch (ObjectDisposedException)
                {
                }

                if (inflater == null)
                {
                    return null;
                }

                if (convertView == null)
                {
                    convertView = inflater.Inflate(Resource.Layout.cell_item_mydetails_spinner, this.View as ViewGroup, false);
                }

                if (convertView is TextView textView)
                {
                    textView.Text = phone.FormatDialCode();
                    textView.SetTextColor(new Color(ContextCompat.GetColor(this.Activity as AppCompatActivity, Resource.Color.BravavelOrange)));
                }

                return convertView;
            }, (int i, CountryDialCode phone, View convertView) =>
            {
                if (convertView == null)
                {
                    var inflater = LayoutInflater.From(this.Context);
                    if (inflater == null)
                    {
                        return null;
                    }

                    convertView = inflater.Inflate(Resource.Layout.cell_item_countryphones, this.View as ViewGroup, false);
                }

                // Looks up the flag drawable by name, built from the lowercased region code, so
                // "GB" looks for "gb_flag". GetIdentifier returns 0 when no such drawable exists,
                // and then no image is set.
                var flagId = this.Resources.GetIdentifier(phone.RegionCode.ToLower() + "_flag", "drawable", this.Context.PackageName);
                if (flagId > 0)
                {
                    convertView?.FindViewById<ImageView>(Resource.Id.flag_imageview)?.SetImageDrawable(this.Resources.GetDrawable(flagId, null));
                }

                if (convertView?.FindViewById<TextView>(Resource.Id.country_phone_textview) is TextView textview)
                {
                    textview.Text = phone.ToString();
                }

                return convertView;
            });

            if (savedInstanceState != null)
            {
                // Falls back to position 0, the first country, when the key is missing.
                this.inputSpinner.SetSelection(savedInstanceState.GetInt(PhoneCountryState, 0));
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed here and removed in OnPause, so each resume adds exactly one handler per
            // button.
            this.buttonSave.Click += this.SaveClicked;
            this.buttonDelete.Click += this.DeleteClicked;
        }

        public override void OnPause()
        {
            this.buttonSave.Click -= this.SaveClicked;
            this.buttonDelete.Click -= this.DeleteClicked;
            base.OnPause();
        }

        /// <summary>
        /// Only the toolbar's navigation button registers this listener, so any click here means
        /// "back".
        /// </summary>
        public void OnClick(View v)
        {
            this.GoBack();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the raw position and text under the same keys that RestoreState and
            // OnActivityCreated read back.
            outState.PutInt(PhoneCountryState, this.inputSpinner.SelectedItemPosition);
            outState.PutString(PhoneNumberState, this.inputText.Text);
            base.OnSaveInstanceState(outState);
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each view wrapper is disposed and its field nulled. The ?. lets this run when a
            // field was never set or was already released.
            base.ReleaseAndroidReferences();
            this.inputFilter?.Dispose();
            this.inputFilter = null;
            this.inputText?.Dispose();
            this.inputText = null;
            this.inputSpinner?.Dispose();
            this.inputSpinner = null;
            this.toolbar?.Dispose();
            this.toolbar = null;
            this.buttonSave?.Dispose();
            this.buttonSave = null;
            this.inputSpinnerError?.Dispose();
            this.inputSpinnerError = null;
            this.buttonDelete?.Dispose();
            this.buttonDelete = null;
            this.inputDescription?.Dispose();
            this.inputDescription = null;
            this.inputError?.Dispose();
            this.inputError = null;
            this.unknownDetail?.Dispose();
            this.unknownDetail = null;
        }

        /// <summary>
        /// Reacts only to PhoneNumber results; other properties and eventHandled are left
        /// untouched.
        /// </summary>
        protected override void OnFieldValidated(string propertyName, string message, bool isValid, ref bool eventHandled)
        {
            if (propertyName == nameof(PhoneNumberViewModel.PhoneNumber))
            {
                // Invalid input shows the message under the box, tints it dark blue and moves
                // focus there. Valid input hides the message and restores the orange tint.
                this.inputDescription.Visibility = !isValid ? ViewStates.Visible : ViewStates.Gone;
                this.inputText.SupportBackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this.Context, !isValid ? Resource.Color.BravavelDarkBlue : Resource.Color.BravavelOrange)));

                if (!isValid)
                {
                    this.inputDescription.Text = message;
                    this.inputText.RequestFocus();
                }
            }
        }

        protected override void AttachBindings()
        {
            // Bind for input number
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.PhoneNumber, () => this.inputText.Text, ListStyle.Fourth));

            // Bind for spinner
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.CountryIsdCode, ListStyle.First)
                .WhenSourceChanges(() =>
                {
                    this.RefreshSpinnerOptions();
                }));

            this.RegisterBinding(this.SetBinding(() => this.inputSpinner.SelectedItemPosition, ListStyle.First)
                .ObservesProperty<Android.Widget.AdapterView.ItemSelectedEventArgs>("ItemSelected")
                .WhenSourceChanges(() =>
                {
                    this.UpdateCountryIso2();
                }));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.InputPlaceHolderText, () => this.inputText.Hint, ListStyle.First));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.PhoneDescriptionText, () => this.inputSpinnerError.Text, ListStyle.Third));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.IsEditable, () => this.inputSpinner.Enabled, ListStyle.Fourth));

            // When not editable, InputType Null keeps the keyboard from typing into the box;
            // otherwise it accepts phone-class input.
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.IsEditable, () => this.inputText.InputType, ListStyle.Fourth)
                .ConvertSourceToTarget(o => o ? InputTypes.ClassPhone : InputTypes.Null));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.ActionButtonText, () => this.buttonSave.Text, ListStyle.Fourth));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.CanDelete, () => this.buttonDelete.Visibility, ListStyle.Third)
               .ConvertSourceToTarget(o => o ? ViewStates.Visible : ViewStates.Gone));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.IsEditable, () => this.buttonSave.Visibility, ListStyle.Third)
                .ConvertSourceToTarget(o => o ? ViewStates.Visible : ViewStates.Gone));

            this.RegisterBinding(this.SetBinding(() => this.ViewModel.IsUnknown, () => this.unknownDetail.Visibility, ListStyle.Third).ConvertSourceToTarget(o => o ? ViewStates.Visible : ViewStates.Gone));
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            // The GoBack callback is passed as the command parameter; the command decides whether
            // and when to call it.
            this.ViewModel.SaveCommand.Execute(new Action(() => this.GoBack()));
        }

        private void DeleteClicked(object sender, EventArgs e)
        {
            this.ViewModel.DeleteCommand.Execute(new Action(() => this.GoBack()));
        }

        private void RestoreState(Bundle savedInstanceState)
        {
            // The else branch also runs when there is no bundle and the activity is not an
            // AppCompatActivity. The ?. and ?? 0 then give position 0 and null text.
            if (savedInstanceState == null && this.Activity is AppCompatActivity activity)
            {
                var parameter = this.navigationService.Value.GetAndRemoveParameter(activity.Intent);

                // Only a ContactSelection<PhoneNumber2> initialises the view model; any other
                // parameter, or none, leaves it unchanged.
                if (parameter != null && parameter is ContactSelection<PhoneNumber2> viewModelParameter)
                {
                    this.ViewModel.InitData(viewModelParameter);
                }
            }
            else
            {
                var phoneCountryState = savedInstanceState?.GetInt(PhoneCountryState, 0) ?? 0;
                var phoneNumberState = savedInstanceState?.GetString(PhoneNumberState);

                this.inputSpinner.SetSelection(phoneCountryState);
                this.inputText.Text = phoneNumberState;
            }
        }

        private void GoBack()
        {
            this.navigationService.Value.GoBack();
        }

        private void RefreshSpinnerOptions()
        {
            // Takes the first entry whose PhoneCode matches, so when several entries share a dial
            // code, the earliest in the list is selected.
            var phone = CountryPhoneData.CountryPhoneList.FirstOrDefault(phone => phone.PhoneCode == this.ViewModel.CountryIsdCode);

            // No match selects index 0 rather than leaving the previous selection.
            var index = phone != null ? CountryPhoneData.CountryPhoneList.IndexOf(phone) : 0;

            this.inputSpinner.SetSelection(index);
        }

        private void UpdateCountryIso2()
        {
            // The position indexes CountryPhoneList directly, which works because the spinner
            // adapter was built from that same list in the same order.
            var selectedItem = CountryPhoneData.CountryPhoneList[this.inputSpinner.SelectedItemPosition];

            // Sets both the region code and the dial code, so the view model always reflects one
            // list entry.
            this.ViewModel.CountryCode = selectedItem.RegionCode;
            this.ViewModel.CountryIsdCode = selectedItem.PhoneCode;
        }

        // Rejects any input that contains characters other than digits and spaces.
        private class DigitsOnlyFilter : Java.Lang.Object, IInputFilter
        {
            const string numbersAndSpace = "0123456789 ";

            public DigitsOnlyFilter()
            {
            }

            public DigitsOnlyFilter(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Follows the Android InputFilter contract: returning null accepts the edit unchanged,
            /// and returning an empty string replaces the inserted range with nothing. One
            /// disallowed character drops the whole insertion, so pasting "12a4" adds nothing while
            /// "12 34" is kept. Deletions have start equal to end, so the loop never runs and they
            /// pass.
            /// </summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                for (int i = start; i < end; i++)
                {
                    if (!DigitsOnlyFilter.numbersAndSpace.Contains(source.CharAt(i)))
                    {
                        return new Java.Lang.String();
                    }
                }

                return null;
            }
        }
    }
}
