/*
 * Collects a provider number in one text input. The view model comes from the constructor or, when
 * absent by OnActivityCreated, from ProviderNumber on the container's
 * ReferringProviderSearchViewModel. The fragment inflates its own layout, binds the field two-way
 * to the view model, keeps the number across recreation through the instance-state bundle, and
 * shows validation errors on the input layout. View wrappers are disposed and nulled on release.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using System;

namespace App.Claims
{
    public class ProviderNumberFragment3 : ViewModelFragment3<ProviderNumberViewModel>
    {
        private const string ProviderNumberBundleReference = "provider.number";
        /// <summary>
        /// Null after the default or Java-handle constructor until OnActivityCreated resolves it.
        /// </summary>
        private ProviderNumberViewModel? viewModel;
        private TextInputEditText? providerNumberTextInputEditText;
        private TextInputLayout? providerNumberTextInputLayout;

        public ProviderNumberFragment3()
        {
        }

        public ProviderNumberFragment3(ProviderNumberViewModel viewModel) => this.viewModel = viewModel;

        public ProviderNumberFragment3(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override ProviderNumberViewModel ViewModel => viewModel!;

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // Since we are overriding OnCreateView(), we instantiate the layout ourselves and do not call the base.
            var view = inflater.Inflate(2131558800, container, false);

            // Lookups are null-conditional, so a null inflation leaves both fields null.
            providerNumberTextInputLayout = view?.FindViewById<TextInputLayout>(2131363521);
            providerNumberTextInputEditText = view?.FindViewById<TextInputEditText>(2131363520);

            return view;
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (ViewModel == null)
            {
                // Falls back to the shared container's instance when no view model was passed in.
                viewModel = AppContainer.Current.Resolve<ReferringProviderSearchViewModel>(ScopeProvider.Default)
                    .ProviderNumber;
            }

            // A restored value replaces the current number, even when it is null because nothing
            // was saved.
            if (savedInstanceState != null && ViewModel != null)
            {
                var providerNumber = savedInstanceState.GetString(ResourceStrings.GetString(24850));
                ViewModel.ProviderNumber = providerNumber;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // A null number is not written, so restoring later finds no entry and gets null.
            if (ViewModel?.ProviderNumber != null)
            {
                outState.PutString(ResourceStrings.GetString(24875), ViewModel.ProviderNumber);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            View?.RequestLayout();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Base references are released first, then each wrapper is disposed and nulled so
            // repeated calls do nothing.
            if (providerNumberTextInputEditText != null)
            {
                providerNumberTextInputEditText.Dispose();
                providerNumberTextInputEditText = null;
            }

            if (providerNumberTextInputLayout != null)
            {
                providerNumberTextInputLayout.Dispose();
                providerNumberTextInputLayout = null;
            }
        }

        protected override void OnFieldValidated(string bindingReference, string validationError, bool fieldWasValid, ref bool overallFormWasValid)
        {
            // Validation arriving without a layout, before creation or after release, is ignored.
            if (providerNumberTextInputLayout == null)
            {
                return;
            }

            if (bindingReference == ResourceStrings.GetString(24928))
            {
                // The error appears only while the whole form is invalid and is cleared otherwise.
                providerNumberTextInputLayout.Error = !overallFormWasValid ? validationError : null;
                ShowViewWithReason(overallFormWasValid, fieldWasValid, providerNumberTextInputEditText);
            }
        }

        protected override void AttachBindings()
        {
            // The base AttachBindings is not called; this single two-way binding is the only one
            // attached.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderNumber, () => providerNumberTextInputEditText!.Text, BindingMode.TwoWay, null, null));
        }
    }
}
