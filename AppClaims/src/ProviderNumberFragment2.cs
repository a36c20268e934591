/*
 * A form step where the user enters a provider registration number, bound to the ProviderNumber of
 * a ProviderLookupViewModel. The view model is passed in or resolved in OnActivityCreated, before
 * any saved number is put back. The number is saved to and restored from the instance-state
 * bundle. A validation failure for the practitioner number is shown on the input layout, which
 * scrolls the field into view.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Google.Android.Material.TextField;
using Bravavel.Mobile.MyBravavel.Resources;
using Bravavel.Mobile.MyBravavel.Droid.Lookups.Android.Extensions;

namespace App.Claims
{
    public class ProviderNumberFragment2 : FormStepFragment<ProviderLookupViewModel>
    {
        /// <summary>
        /// Bundle key used by both OnSaveInstanceState and OnActivityCreated.
        /// </summary>
        const string ProviderNumberField = "provider.number";

        ProviderLookupViewModel viewModel;

        // Input fields
        TextInputEditText providerRegistrationNumberInput;

        // Text input layouts
        TextInputLayout providerRegistrationNumberTextInputLayout;

        public ProviderNumberFragment2()
        {
        }

        public ProviderNumberFragment2(ProviderLookupViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public ProviderNumberFragment2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null until the view-model constructor or OnActivityCreated sets it.
        /// </summary>
        protected override ProviderLookupViewModel ViewModel => this.viewModel;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate(Resource.Layout.SearchByProviderNumberLayout, container, false);

            // Input layouts
            this.providerRegistrationNumberTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.provider_number_layout);

            // Inputs
            this.providerRegistrationNumberInput = view?.FindViewById<TextInputEditText>(Resource.Id.provider_number_edittext);

            return view;
        }

        public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (this.ViewModel == null)
            {
                // The ProviderNumber member of the resolved ProviderSearchViewModel2 becomes this
                // fragment's view model. It is resolved before the restore below so the restore
                // has a target.
                this.viewModel = ViewModelLocator.Instance.Resolve<ProviderSearchViewModel2>(LifetimeScopeHolder.LifetimeScope).ProviderNumber;
            }

            // Restores the number only when recreated from a bundle and a view model exists.
            if (savedInstanceState != null && this.ViewModel != null)
            {
                var providerRegistrationNumberViewStateValue = savedInstanceState.GetString(ProviderNumberField);
                this.ViewModel.ProviderNumber = providerRegistrationNumberViewStateValue;
            }
        }

        public override void OnSaveInstanceState(global::Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Read back in OnActivityCreated under the same key.
            outState.PutString(ProviderNumberField, this.ViewModel.ProviderNumber);
        }

        public override void OnResume()
        {
            base.OnResume();
            var view = this.View;
            view?.RequestLayout();
        }

        protected override void ReleaseAndroidReferences()
        {
            // Both fields are null-checked, disposed and nulled after the base release, so a
            // repeated call does nothing more.
            base.ReleaseAndroidReferences();

            if (this.providerRegistrationNumberInput != null)
            {
                this.providerRegistrationNumberInput.Dispose();
                this.providerRegistrationNumberInput = null;
            }

            if (this.providerRegistrationNumberTextInputLayout != null)
            {
                this.providerRegistrationNumberTextInputLayout.Dispose();
                this.providerRegistrationNumberTextInputLayout = null;
            }
        }

        protected override void OnFieldValidated(string fieldName, string validationMessage, bool hasValidated, ref bool isValid)
        {
            // After release the layout is null, and any further validation results are ignored.
            if (this.providerRegistrationNumberTextInputLayout == null)
            {
                return;
            }

            // Only the practitioner number key concerns this step; other keys are ignored.
            if (fieldName == ComponentResources.HealthcareProviderPractitionerNumber.GetResourceKey())
            {
                this.providerRegistrationNumberTextInputLayout.Error = isValid ? null : validationMessage;
                this.ScrollWhenLaidOut(isValid, hasValidated, this.providerRegistrationNumberInput);
            }
        }

        protected override void AttachBindings()
        {
            // Provider registration number
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.ProviderNumber, () => this.providerRegistrationNumberInput.Text, ListStyle.Fourth, null, null));
        }
    }
}
