/*
 * Collects the post code and the provider or pharmacy text used to search providers in a claim
 * form step. The view model comes from the constructor or, failing that, from ViewModelLocator in
 * OnActivityCreated, which also restores the two values that OnSaveInstanceState writes. Bindings
 * tie both edit texts to PharmacyProviderSearchMethod. Its FieldValidated event is subscribed only
 * between OnResume and OnPause and is routed to OnFieldValidated, which shows or clears the error
 * on the matching input layout.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.TextField;

namespace App.Claims
{
	public class ProviderSearchFragment3 : FormStepFragment<ProviderSearchViewModel3>
	{
		#region Member Variables

		/// <summary>
		/// Bundle keys for the two search values; saving and restoring have to use the same key for
		/// a value to come back.
		/// </summary>
		private const string MyBravavelPostostCodeKey = "provider.postcode";
		private const string MyBravavelProviderPharmacyKey = "provider.pharmacy";
		/// <summary>
		/// Stays null with the parameterless or JNI constructor until OnActivityCreated resolves
		/// it, and the ViewModel property returns it as is.
		/// </summary>
		private ProviderSearchViewModel3 pharmacySearchMethodViewModel;
		private TextInputEditText postCodeEditText;
		private TextInputEditText providerPharmacyEditText;
		private TextInputLayout postCodeTextInputLayout;
		private TextInputLayout providerPharmacyTextInputLayout;

		#endregion

		#region Constructor

		public ProviderSearchFragment3()
        {
        }

        public ProviderSearchFragment3(ProviderSearchViewModel3 pharmacySearchMethodViewModel)
        {
            this.pharmacySearchMethodViewModel = pharmacySearchMethodViewModel;
        }

        public ProviderSearchFragment3(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        #region View Model

        protected override ProviderSearchViewModel3 ViewModel => pharmacySearchMethodViewModel;

        #endregion
       
        #region Life Cycle

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saves the top-level PostCode and ProviderPharmacy of the view model, not the values
            // on PharmacyProviderSearchMethod that the edit texts are bound to.
            outState.PutString(MyBravavelPostostCodeKey, ViewModel.PostCode);
            outState.PutString(MyBravavelProviderPharmacyKey, ViewModel.ProviderPharmacy);
        }

        #endregion
        
        #region Override Methods

        /// <summary>
		/// Called when [create view].
		/// </summary>
		/// <param name="inflater">The inflater.</param>
		/// <param name="container">The container.</param>
		/// <param name="savedInstanceState">State of the saved instance.</param>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SearchByProviderPharmacyLayout, container, false);

            // All four lookups stay null if inflation gives no view; OnFieldValidated checks the
            // two layouts before using them.
            this.postCodeTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.suburb_layout);
            this.providerPharmacyTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.provider_pharmacy_layout);
            this.postCodeEditText = view?.FindViewById<TextInputEditText>(Resource.Id.suburb_edittext);
            this.providerPharmacyEditText = view?.FindViewById<TextInputEditText>(Resource.Id.provider_pharmacy_edittext);

            return view;
        }
        
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (this.ViewModel == null)
            {
                this.pharmacySearchMethodViewModel = ViewModelLocator.Instance.Resolve<ProviderSearchViewModel3>(LifetimeScopeHolder.LifetimeScope);
            }
            
            this.FooterText = this.GetString(2131952856);
            // A null bundle means a fresh start, so values already on the view model are kept;
            // otherwise GetString replaces them, giving null for a key that was never saved.
            if (savedInstanceState != null)
            {
                ViewModel.PostCode = savedInstanceState.GetString(MyBravavelPostostCodeKey);
                ViewModel.ProviderPharmacy = savedInstanceState.GetString(MyBravavelProviderPharmacyKey);
            }
        }
        
        public override void OnResume()
        {
            base.OnResume();
            // Asks the root view to be measured and laid out again on each resume.
            this.View.RequestLayout();

            // Pairing this with the removal in OnPause keeps one subscription per resume, so
            // repeated resumes never stack handlers.
            this.ViewModel.PharmacyProviderSearchMethod.FieldValidated += this.PharmacyMethodModel_FieldValidated;
        }

        public override void OnPause()
        {
            //// Do not forget to unsubscribe from events on OnPause().
            this.ViewModel.PharmacyProviderSearchMethod.FieldValidated -= this.PharmacyMethodModel_FieldValidated;

            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // Each wrapper is disposed and cleared once, and the null checks make a second call do
            // nothing.
            if (this.postCodeEditText != null)
            {
                this.postCodeEditText.Dispose();
                this.postCodeEditText = null;
            }

            if (this.providerPharmacyEditText != null)
            {
                this.providerPharmacyEditText.Dispose();
                this.providerPharmacyEditText = null;
            }

            if (this.providerPharmacyTextInputLayout != null)
            {
                this.providerPharmacyTextInputLayout.Dispose();
                this.providerPharmacyTextInputLayout = null;
            }

            if (this.postCodeTextInputLayout != null)
            {
                this.postCodeTextInputLayout.Dispose();
                this.postCodeTextInputLayout = null;
            }
        }

        #endregion

        #region Binding

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Links PharmacyProviderSearchMethod.PostCode with the text of the post code field;
            // the next binding does the same for the provider or pharmacy field.
            this.RegisterBinding<string, string>(BindingFactory.CreateBinding<string, string>(
                this,
                () => this.ViewModel.PharmacyProviderSearchMethod.PostCode,
                () => this.postCodeEditText.Text,
                ListStyle.Fourth,
                null,
                null));

            this.RegisterBinding<string, string>(BindingFactory.CreateBinding<string, string>(
                this,
                () => this.ViewModel.PharmacyProviderSearchMethod.ProviderPharmacy,
                () => this.providerPharmacyEditText.Text,
                ListStyle.Fourth,
                null,
                null));
        }

        #endregion

        #region Event Handlers

        protected override void OnFieldValidated(string propertyName, string errorMessage, bool isValid, ref bool processDefault)
        {
            //// performing null checks here
            if (this.postCodeTextInputLayout == null || this.providerPharmacyTextInputLayout == null)
            {
                // Returns before OnCreateView has found the layouts, or after
                // ReleaseAndroidReferences has cleared them.
                return;
            }

            // The case labels compare against nameof values, so a propertyName of "PostCode"
            // selects the first case; any other name is ignored.
            switch (propertyName)
            {
                case nameof(PharmacySearchField.PostCode):
                    // When processDefault is true the error is cleared, and when it is false
                    // errorMessage is shown. ScrollWhenLaidOut then gets the same flags together
                    // with the field to scroll to.
                    this.postCodeTextInputLayout.Error = processDefault ? null : errorMessage;
                    this.ScrollWhenLaidOut(processDefault, isValid, this.postCodeEditText);
                    break;

                case nameof(PharmacySearchField.ProviderPharmacy):
                    this.providerPharmacyTextInputLayout.Error = processDefault ? null : errorMessage;
                    this.ScrollWhenLaidOut(processDefault, isValid, this.providerPharmacyEditText);
                    break;
            }
        }

        private void PharmacyMethodModel_FieldValidated(object sender, PromptEventArgs e)
        {
            // Maps the event args onto OnFieldValidated: IsSelected becomes processDefault, Title
            // the property name, Message the error and IsCancelable the validity flag. The local
            // copy is needed for the ref argument, and changes made to it are not written back to
            // e.
            var processDefault = e.IsSelected;
            this.OnFieldValidated(e.Title, e.Message, e.IsCancelable, ref processDefault);
        }
        #endregion
       
    }
}
