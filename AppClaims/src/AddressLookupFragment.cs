using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Autofac;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// Update Address details page.
    /// </summary>
    public partial class AddressLookupFragment : AddressEditFragment<AddressLookupViewModel>
    {
        /// <summary>
        /// Bundle key under which the navigation state is kept as JSON so it outlives a rebuild of
        /// the screen.
        /// </summary>
        private const string UpdateAddressDetailKey = "settings.addresskey";

        private readonly Lazy<IParameterStore> navigationHelper;
        private ContactSelection<Address3> navigationData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressLookupFragment"/> class.
        /// </summary>
        public AddressLookupFragment()
        {
            // Resolved on first use, not here, so building the fragment does not touch the
            // container.
            this.navigationHelper = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressLookupFragment"/> class.
        /// </summary>
        /// <param name="handle">Handle refrence.</param>
        /// <param name="transfer">jni refrence.</param>
        public AddressLookupFragment(
            IntPtr handle,
            JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // This constructor is used when the runtime rebuilds the wrapper from an existing Java
            // object, so it must set up the same lazy resolver.
            this.navigationHelper = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Called when the fragment view is created.
        /// </summary>
        /// <param name="inflater">Layout inflater.</param>
        /// <param name="container">View group.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        /// <returns>Reference to the updated View.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            this.ToolbarTitle = StringTable.Text065;
            // Runs before the navigation data is applied, so the view model is initialised after
            // the position state is set.
            this.ApplyContactPositionState();

            this.HandleNavigationData(savedInstanceState);
            return view;
        }

        /// <summary>
        /// Called when the instance state is saved.
        /// </summary>
        /// <param name="outState">The saved instance state.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // A null state serialises to the JSON text "null", which deserialises back to null on
            // restore.
            var jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(this.navigationData);
            outState.PutString(UpdateAddressDetailKey, jsonData);
            base.OnSaveInstanceState(outState);
        }

        private void HandleNavigationData(Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                // Taken from the intent only on a first creation; the parameter is removed, so a
                // later rebuild must rely on the saved bundle instead.
                if (this.navigationHelper.Value.GetAndRemoveParameter(this.Activity is AppCompatActivity activity ? activity.Intent : null) is ContactSelection<Address3> updateAddressFieldData)
                {
                    this.navigationData = updateAddressFieldData;
                }
            }
            else
            {
                var updateAddressFieldDataJson = savedInstanceState.GetString(UpdateAddressDetailKey);
                // A missing or empty entry leaves the state null, and the view model is then not
                // initialised.
                var updateAddressetailTemp = string.IsNullOrEmpty(updateAddressFieldDataJson)
                    ? null
                    : Newtonsoft.Json.JsonConvert.DeserializeObject<ContactSelection<Address3>>(updateAddressFieldDataJson);
                this.navigationData = updateAddressetailTemp;
            }

            if (this.navigationData != null)
            {
                this.ViewModel.InitData(this.navigationData);
            }
        }
    }
}
