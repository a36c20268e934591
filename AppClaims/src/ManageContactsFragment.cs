/*
 * Shows an editable address form for a ContactSelection<AddressDetails>, with a switch and copy
 * button tied to ResidentialAddressViewModel through bindings. On first creation the selection
 * comes from the parameter store; after recreation the model JSON and two flags come from the
 * bundle. ContactPosition picks the title and which address is checked for overseas state options.
 * OnResume asks the view model to validate copying from postal once per saved state. Bindings then
 * toggle editing and button visibility, and back navigation either pops the back stack or brings
 * ContactsActivity forward.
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

namespace App.Claims
{
    public class ManageContactsFragment : AddressFormFragment<ResidentialAddressViewModel>
    {
        private const string ManageContactSaveKey = "settings.manageContacts";
        /// <summary>
        /// Stores _isNavigatedFromManageContact, not an address.
        /// </summary>
        private const string phonekSaveKey = "settings.standardaddresses";
        /// <summary>
        /// Stores _isFetchedOnce, not _isPreValidated.
        /// </summary>
        private const string PreValidatedsaveKey = "settings.address.prevalidated";
        private readonly Lazy<IParameterStore> serviceNavigation;
        private View btnCopy;
        private TextView btnDescriptCopy;
        private Switch btnSameAsresidential;
        private ContactSelection<AddressDetails> _contactModel;
        private bool _isNavigatedFromManageContact;
        /// <summary>
        /// Saved and restored so that ValidateCopyFromPostal is not repeated when the fragment is
        /// recreated.
        /// </summary>
        private bool _isFetchedOnce;
        /// <summary>
        /// Stays true from construction until Listeners has registered every binding, so
        /// CheckChanged skips logging while the bindings first fire.
        /// </summary>
        private bool _isPreValidated;

        public ManageContactsFragment()
        {
            serviceNavigation = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            _isPreValidated = true;
        }

        public ManageContactsFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            serviceNavigation = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            _isPreValidated = true;
        }

        private ResidentialAddressViewModel _viewModelAccess =>
            ViewModel as ResidentialAddressViewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            btnCopy = view.FindViewById<View>(Resource.Id.btn_copy);
            btnDescriptCopy = view.FindViewById<TextView>(Resource.Id.tv_pobox_copy);
            btnSameAsresidential = view.FindViewById<Switch>(Resource.Id.btn_copy_residential);
            // Editing starts enabled; VisibilityOfViews may turn it off once the bindings report
            // their values.
            EnableEditing();
            GetParameterData(savedInstanceState);
            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            var manageModelString = JsonConvert.SerializeObject(_contactModel);
            outState.PutString(ManageContactSaveKey, manageModelString);
            outState.PutBoolean(PreValidatedsaveKey, _isFetchedOnce);
            outState.PutBoolean(phonekSaveKey, _isNavigatedFromManageContact);
            base.OnSaveInstanceState(outState);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Attached here and removed in OnPause, so the handler is attached exactly once while
            // the fragment is resumed.
            btnCopy.Click += BtnCopy_Click;
            if (_isFetchedOnce == false && ViewModel is ResidentialAddressViewModel viewmodel)
            {
                _isFetchedOnce = true;
                viewmodel.ValidateCopyFromPostal();
            }
        }

        public override void OnPause()
        {
            btnCopy.Click -= BtnCopy_Click;
            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            // The three views found in OnCreateView are disposed and cleared after the base
            // release.
            base.ReleaseAndroidReferences();

            btnSameAsresidential?.Dispose();
            btnSameAsresidential = null;

            btnDescriptCopy?.Dispose();
            btnDescriptCopy = null;

            btnCopy?.Dispose();
            btnCopy = null;

        }
        protected override void NavigateBack()
        {
            // When the flag from the selection is set, only this fragment is popped; otherwise the
            // result is set and ContactsActivity is brought forward first.
            if(_isNavigatedFromManageContact==true)
            {
                Activity.SupportFragmentManager.PopBackStack();
            }
            else
            {
                CallNavigation();
            }
          
        }

        private void CallNavigation()
        {
            Activity.SetResult(Result.Ok);

                Intent newIntent = new Intent(Activity, typeof(ContactsActivity));
                // ReorderToFront brings an existing ContactsActivity in the task to the top
                // instead of stacking a new one.
                newIntent.AddFlags(ActivityFlags.ReorderToFront);
                StartActivity(newIntent);
                Activity.SupportFragmentManager.PopBackStack();
        }

        private void GetParameterData(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                var parameters =serviceNavigation.Value.GetAndRemoveParameter(Activity is AppCompatActivity appCompatActivity ? appCompatActivity.Intent : null);

                if (parameters != null && parameters is ContactSelection<AddressDetails> resultModel)
                {
                    _contactModel = resultModel;
                    // Kept so NavigateBack can choose its route and so the flag survives
                    // recreation.
                    _isNavigatedFromManageContact = resultModel.IsNavigatedFromManageContact;
                }
            }
            else
            {
                // If reading or deserializing throws, the fields keep whatever was assigned before
                // the failure.
                try
                {
                    var serializedContactState = savedInstanceState.GetString(ManageContactSaveKey);
                    _isFetchedOnce = savedInstanceState.GetBoolean(PreValidatedsaveKey, false);
                    ContactSelection<AddressDetails> deserializedContactModel =
                        string.IsNullOrEmpty(serializedContactState) ? null : JsonConvert.DeserializeObject<ContactSelection<AddressDetails>>(serializedContactState);
                    _contactModel = deserializedContactModel;
                    _isNavigatedFromManageContact = savedInstanceState.GetBoolean(phonekSaveKey);
                }
                catch (Exception)
                {
                }

            }

            if (_contactModel != null)
            {
                // Available gives Text063 and checks the Postal address; any other position gives
                // Text062 and checks the Residential address.
                ScreenName = _contactModel.ContactPosition == Availability2.Available
                    ? StringTable2.Text063
                    : StringTable2.Text062;
                _viewModelAccess.Initialize(_contactModel);

                var addressModel = _contactModel.ContactPosition == Availability2.Available ? _contactModel?.Contact?.Postal : _contactModel?.Contact?.Residential;

                if (addressModel?.IsOverseasAddress == true)
                {
                    // For an overseas address, an empty entry is put first, once; the Any check
                    // stops a second blank when this runs again. For example, ["A","B"] becomes
                    // ["","A","B"].
                    if (StateOptions.Any(string.IsNullOrEmpty) == false)
                    {
                        var states = StateOptions;
                        states.Insert(0, string.Empty);
                        StateOptions = states;
                    }
                }
            }
            // Runs even when no model was found, so the bindings always exist.
            Listeners(savedInstanceState);
        }

        private void Listeners(Bundle savedInstanceState)
        {
            // Saved view state is restored before the bindings are registered.
            RestoreState(savedInstanceState);

            // Each change of CanCopyFromPostal shows or hides the copy controls.
            RegisterBinding(BindingExtensions.BindProperty(this, () => _viewModelAccess.CanCopyFromPostal, ListStyle.First, false, false)
                .WhenSourceChanges(VisibilityIfEmpty));

            // Ties IsResidentialSameAsPostal to the switch's Checked value.
            RegisterBinding(BindingFactory.SetBinding(this, () => _viewModelAccess.IsResidentialSameAsPostal, () => btnSameAsresidential.Checked, ListStyle.Fourth, false, false));

            RegisterBinding(BindingFactory.SetBinding(this, () => btnSameAsresidential.Checked, ListStyle.First, false, false)
                .WhenSourceChanges(CheckChanged));

            // Both properties feed the same check, so editing follows whichever one changes.
            RegisterBinding(BindingFactory.SetBinding(this, () => _viewModelAccess.IsResidentialSameAsPostal, ListStyle.First, false, false)
                .WhenSourceChanges(VisibilityOfViews));

            RegisterBinding(BindingFactory.SetBinding(this, () => _viewModelAccess.CanCopyFromPostal, ListStyle.First, false, false)
                .WhenSourceChanges(VisibilityOfViews));

            // From here on, each switch change logs an address event.
            _isPreValidated = false;
        }

        private void VisibilityOfViews()
        {
            // Editing is turned off only when the residential address matches postal and copying
            // is allowed; any other combination turns it back on.
            if (_viewModelAccess.IsResidentialSameAsPostal == true && _viewModelAccess.CanCopyFromPostal)
            {
                DisableEditing();
            }
            else
            {
                EnableEditing();
            }
        }

        private void BtnCopy_Click(object sender, EventArgs e)
        {
            // The copy button acts like a tap on the switch, so the switch's bindings and
            // CheckChanged run as usual.
            btnSameAsresidential.PerformClick();
        }

        private void VisibilityIfEmpty()
        {
            // One condition shows or hides the switch, its description and the copy button
            // together.
            var visibilityCondition = _viewModelAccess.CanCopyFromPostal ? ViewStates.Visible : ViewStates.Gone;
            btnSameAsresidential.Visibility = visibilityCondition;
            btnDescriptCopy.Visibility = visibilityCondition;
            btnCopy.Visibility = visibilityCondition;

        }

        private void CheckChanged()
        {
            if (_isPreValidated == false)
            {
                _viewModelAccess.LogAddressEvent();
            }
        }

    }
}
