/*
 * Edits one address of a contact, residential or postal, and lets the residential address follow
 * the postal one through a switch. OnCreateView finds the switch and button-section views, makes
 * the fields editable and hands over to HandleNavigationData. That method takes the navigation
 * state from the parameter extractor on first creation, or from JSON saved in the bundle on
 * recreation. It then loads the contact into the view model, sets the title, restores state and
 * wires the bindings. isInitialising keeps the initial binding pushes from being logged, and
 * isViewModelInitialised, kept across recreation, lets residential validation run only once.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using AndroidX.AppCompat.App;
using Newtonsoft.Json;
using Switch = Android.Widget.Switch;

namespace App.Claims
{
    /// <summary>
    /// Represents an address detail fragment.
    /// </summary>
    public class ResidentialAddressFragment : AddressEditFragment<ResidentialAddressViewModel>
    {
        /// <summary>
        /// Bundle keys; each is written in OnSaveInstanceState and read back in
        /// HandleNavigationData when the fragment is recreated.
        /// </summary>
        private const string AddressDetailKey = "settings.standardaddresses";
        private const string ManageContactKey = "settings.manageContacts";
        private const string PreValidatedAddress = "settings.address.prevalidated";

        /// <summary>
        /// Resolved from the container on first use, which happens only on first creation, when
        /// there is no saved bundle.
        /// </summary>
        private readonly Lazy<IParameterExtractor> navigationHelper;

        private View buttonSectionView;

        private TextView buttonSectionSubTitle;

        private Switch toggleSwitch;

        /// <summary>
        /// Stays null when nothing was passed or restoring failed; the view model is then not
        /// loaded and the title is not set from it.
        /// </summary>
        private ContactNavigationState<StandardAddressSet> updateAddressDetailModel;

        /// <summary>
        /// Chooses between the two back-navigation paths in NavigateBack.
        /// </summary>
        private bool isNavigatedFromManageContact;

        /// <summary>
        /// Saved under PreValidatedAddress so that a recreated fragment does not run
        /// ValidateResidentialVerified again.
        /// </summary>
        private bool isViewModelInitialised;

        /// <summary>
        /// True from construction until the end of HandleNavigationData, so switch changes pushed
        /// while the bindings are being set up are not logged.
        /// </summary>
        private bool isInitialising;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResidentialAddressFragment"/> class.
        /// </summary>
        public ResidentialAddressFragment()
        {
            this.navigationHelper = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
            this.isInitialising = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResidentialAddressFragment"/> class.
        /// </summary>
        /// <param name="handle">Handle refrence.</param>
        /// <param name="transfer">jni refrence.</param>
        public ResidentialAddressFragment(
            IntPtr handle,
            JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.navigationHelper = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
            this.isInitialising = true;
        }

        /// <summary>
        /// The as-cast gives null if ViewModel is of another type; the members below dereference it
        /// without a check.
        /// </summary>
        private ResidentialAddressViewModel AddressDetailViewModel => this.ViewModel as ResidentialAddressViewModel;

        /// <summary>
        /// Called when the fragment view is created.
        /// </summary>
        /// <param name="inflater">Layout inflater.</param>
        /// <param name="container">View group.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        /// <returns>Returns the fragment's root view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            this.toggleSwitch = view.FindViewById<Switch>(Resource.Id.addressDetailFragment_switch);
            this.buttonSectionView = view.FindViewById<View>(Resource.Id.addressDetailFragment_updateDetailButton);
            this.buttonSectionSubTitle = view.FindViewById<TextView>(Resource.Id.addressDetailFragment_updateDetailSubTitle);

            // Fields start editable; CheckCopyFromPostal may later switch to the position-specific
            // state once the bindings report the copy choice.
            this.EnableEditing();

            this.HandleNavigationData(savedInstanceState);
            return view;
        }

        /// <summary>
        /// Called when the instance state is saved.
        /// </summary>
        /// <param name="outState">The saved instance state.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            var jsonData = JsonConvert.SerializeObject(this.updateAddressDetailModel);
            outState.PutString(AddressDetailKey, jsonData);
            outState.PutBoolean(ManageContactKey, this.isNavigatedFromManageContact);
            outState.PutBoolean(PreValidatedAddress, this.isViewModelInitialised);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Called when the fragment is visible to the user and actively running.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribed here and removed in OnPause, so each resume attaches the handler exactly
            // once.
            this.buttonSectionView.Click += this.ButtonSectionViewOnClick;

            // The flag is set before validating, so the check runs at most once per fragment,
            // including after recreation.
            if (this.isViewModelInitialised == false
                && this.ViewModel is ResidentialAddressViewModel addressDetailViewModel)
            {
                this.isViewModelInitialised = true;
                addressDetailViewModel.ValidateResidentialVerified();
            }
        }

        /// <summary>
        /// Called when the fragment is no longer resumed.
        /// </summary>
        public override void OnPause()
        {
            this.buttonSectionView.Click -= this.ButtonSectionViewOnClick;
            base.OnPause();
        }

        /// <summary>
        /// Releases the resources used in the android references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            this.toggleSwitch?.Dispose();
            this.toggleSwitch = null;
            this.buttonSectionSubTitle?.Dispose();
            this.buttonSectionSubTitle = null;
            this.buttonSectionView?.Dispose();
            this.buttonSectionView = null;
        }

        /// <summary>
        /// Overridden the back navigation to pop fragment manager back stack.
        /// </summary>
        protected override void NavigateBack()
        {
            // Coming from manage contacts only pops this fragment; otherwise the result is set and
            // the contacts screen is brought forward first.
            if (this.isNavigatedFromManageContact)
            {
                this.Activity.SupportFragmentManager.PopBackStack();
            }
            else
            {
                this.SetResultAndNavigateBack();
            }
        }

        private void SetResultAndNavigateBack()
        {
            this.Activity.SetResult(Result.Ok);
            var intent = new Intent(this.Activity, typeof(ContactsActivity));
            // ReorderToFront brings an existing ContactsActivity in the task to the front instead
            // of stacking a new copy.
            intent.AddFlags(ActivityFlags.ReorderToFront);
            this.StartActivity(intent);
            this.Activity.SupportFragmentManager.PopBackStack();
        }

        private void HandleNavigationData(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                // The activity's intent is passed, or null if the activity is not an
                // AppCompatActivity; the parameter is kept only if it has the expected
                // navigation-state type.
                if (this.navigationHelper.Value.GetAndRemoveParameter(this.Activity is AppCompatActivity activity ? activity.Intent : null) is ContactNavigationState<StandardAddressSet> addressDetailModel)
                {
                    this.updateAddressDetailModel = addressDetailModel;
                    this.isNavigatedFromManageContact = addressDetailModel.IsNavigatedFromManageContact;
                }
            }
            else
            {
                // Any exception is swallowed, and fields assigned before it keep their values: if
                // deserialising throws, isViewModelInitialised is already restored but the model
                // stays null and isNavigatedFromManageContact stays false.
                try
                {
                    var addressDetailModelJson = savedInstanceState.GetString(AddressDetailKey);
                    this.isViewModelInitialised = savedInstanceState.GetBoolean(PreValidatedAddress, false);
                    var addressDetailModelTemp = string.IsNullOrEmpty(addressDetailModelJson) ? null : JsonConvert.DeserializeObject<ContactNavigationState<StandardAddressSet>>(addressDetailModelJson);
                    this.updateAddressDetailModel = addressDetailModelTemp;
                    this.isNavigatedFromManageContact = savedInstanceState.GetBoolean(ManageContactKey);
                }
                catch (Exception)
                {
                    // Do Nothing.
                }
            }

            if (this.updateAddressDetailModel != null)
            {
                // Postal gives Text064; every other position gives Text063.
                this.ToolbarTitle = this.updateAddressDetailModel.ContactPosition == ContactPositionSelection.Postal ? StringTable.Text064 : StringTable.Text063;

                this.AddressDetailViewModel.LoadContact(this.updateAddressDetailModel);

                // Any position other than Postal edits the residential address.
                var selectedAddress = this.updateAddressDetailModel.ContactPosition != ContactPositionSelection.Postal
                    ? this.updateAddressDetailModel?.Contact?.Residential
                    : this.updateAddressDetailModel?.Contact?.Postal;

                // For an overseas address an empty first choice is added to the state options,
                // e.g. ["A", "B"] becomes ["", "A", "B"]; the IsNullOrEmpty check keeps a second
                // run from adding another empty entry.
                if (selectedAddress?.IsOverseasAddress == true && this.StateOptions.Any(string.IsNullOrEmpty) == false)
                {
                    var countryList = this.StateOptions;
                    countryList.Insert(0, string.Empty);
                    this.StateOptions = countryList;
                }
            }

            // Runs after the contact is loaded and the options are adjusted, and before the
            // bindings are connected.
            this.RestoreState(savedInstanceState);

            this.SetupBindings();
            // Cleared only after the bindings exist, so only later switch changes reach
            // LogAddressEvent.
            this.isInitialising = false;
        }

        private void SetupBindings()
        {
            // Shows or hides the copy-from-postal controls whenever CanCopyFromPostal changes.
            this.ConnectBinding(BindingFactory.CreateSourceBinding<bool>(this, () => this.AddressDetailViewModel.CanCopyFromPostal, BindingMode.Default, false, false).WhenSourceChanges(this.SetupHideFromPostalVisibility));
            // Two-way: the view model sets the switch, and user toggles write back to
            // IsResidentialSameAsPostal.
            this.ConnectBinding(BindingFactory2.CreateBinding<bool, bool>(this, () => this.AddressDetailViewModel.IsResidentialSameAsPostal, () => this.toggleSwitch.Checked, BindingMode.TwoWay, false, false));
            this.ConnectBinding(BindingFactory2.CreateSourceBinding<bool>(this, () => this.toggleSwitch.Checked, BindingMode.Default, false, false).WhenSourceChanges(this.OnToggleSwitchChanged));
            // Both conditions feed CheckCopyFromPostal, so a change in either one re-evaluates the
            // editing state.
            this.ConnectBinding(BindingFactory2.CreateSourceBinding<bool>(this, () => this.AddressDetailViewModel.IsResidentialSameAsPostal, BindingMode.Default, false, false).WhenSourceChanges(this.CheckCopyFromPostal));
            this.ConnectBinding(BindingFactory2.CreateSourceBinding<bool>(this, () => this.AddressDetailViewModel.CanCopyFromPostal, BindingMode.Default, false, false).WhenSourceChanges(this.CheckCopyFromPostal));
        }

        private void CheckCopyFromPostal()
        {
            // Copying is allowed and chosen, so the position-specific state applies; in every
            // other case the fields stay editable.
            if (this.AddressDetailViewModel.IsResidentialSameAsPostal == true
                && this.AddressDetailViewModel.CanCopyFromPostal)
            {
                this.ApplyContactPositionState();
                return;
            }

            this.EnableEditing();
        }

        private void ButtonSectionViewOnClick(object sender, EventArgs e)
        {
            // A tap anywhere on the button section toggles the switch, which flows to the view
            // model through the two-way binding.
            this.toggleSwitch.PerformClick();
        }

        private void SetupHideFromPostalVisibility()
        {
            // Gone also removes the views from the layout, so they take no space when copying is
            // not possible.
            var visibility = this.AddressDetailViewModel.CanCopyFromPostal ? ViewStates.Visible : ViewStates.Gone;
            this.toggleSwitch.Visibility = visibility;
            this.buttonSectionSubTitle.Visibility = visibility;
            this.buttonSectionView.Visibility = visibility;
        }

        private void OnToggleSwitchChanged()
        {
            // Only user-driven toggles after initialisation are logged.
            if (this.isInitialising == false)
            {
                this.AddressDetailViewModel.LogAddressEvent();
            }
        }
    }
}
