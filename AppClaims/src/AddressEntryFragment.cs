/*
 * Shows an address form in read-only mode, filled from a ContactSelection<Address3>. On first
 * creation the selection comes from the parameter store, and after recreation it is restored from
 * JSON in the saved-instance bundle. OnCreateView sets the title, turns editing off, then loads
 * the selection. OnSaveInstanceState writes the selection back under the same key, so a recreated
 * fragment shows the same data.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using Autofac;
using Newtonsoft.Json;

namespace App.Claims
{
    public class AddressEntryFragment : AddressFormFragment<AlternateAddressEditor>
    {
        private const string PhonekSaveKey = "settings.addresskey";

        /// <summary>
        /// Resolved from the Autofac container on first use, so building the fragment does not
        /// touch the container; both constructors must set it.
        /// </summary>
        private readonly Lazy<IParameterStore> serviceNavigation;

        private ContactSelection<Address3> _phonePrefixModel;

        public AddressEntryFragment()
        {
            serviceNavigation = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Used when the Android runtime creates the managed peer for an existing Java object; it
        /// needs the same lazy setup as the default constructor.
        /// </summary>
        public AddressEntryFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            serviceNavigation = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            ScreenName = StringTable2.Text064;
            DisableEditing();
            SetParameters(savedInstanceState);
            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // A null selection is written as the JSON literal null, which deserializes back to
            // null on restore.
            var phoneModelString = JsonConvert.SerializeObject(_phonePrefixModel);

            outState.PutString(PhonekSaveKey, phoneModelString);

            base.OnSaveInstanceState(outState);
        }

        private void SetParameters(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                // The parameter store is read only on first creation; it gets the host's intent,
                // or null when the host is not an AppCompatActivity.
                var parameters = serviceNavigation.Value.GetAndRemoveParameter(Activity is AppCompatActivity appCompatActivity ? appCompatActivity.Intent : null);

                // A parameter of any other type is ignored and leaves the model null.
                if (parameters != null && parameters is ContactSelection<Address3> addressSelection)
                {
                    _phonePrefixModel = addressSelection;
                }
            }
            else
            {
                var serializedstate = savedInstanceState.GetString(PhonekSaveKey);
                _phonePrefixModel = string.IsNullOrEmpty(serializedstate) ? null : JsonConvert.DeserializeObject<ContactSelection<Address3>>(serializedstate);
            }
            // Both load paths reach this point, and InitData runs only when a selection was found.
            if (_phonePrefixModel != null)
            {
                ViewModel.InitData(_phonePrefixModel);
            }
        }
    }
}
