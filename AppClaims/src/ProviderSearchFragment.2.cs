/*
 * Collects a provider name and a postcode for a provider search and keeps both in a
 * ProviderNameField view model, which is resolved from the provider search scope or passed in.
 * OnCreateView inflates the layout and caches its views. AttachBindings ties the two edit texts to
 * the view model in both directions. OnActivityCreated wires one button to the parent's
 * SearchCommand and puts values saved by OnSaveInstanceState back into the view model. The other
 * button is subscribed only between OnResume and OnPause, and it switches the parent's search
 * mode. Validation results arrive through OnFieldValidated and appear as errors on the matching
 * input layouts. View references are cleared in OnDestroyView and disposed in
 * ReleaseAndroidReferences.
 */
namespace App.Claims
{
    using System;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using GoogleMaterial = Google.Android.Material.TextField;

    /// <summary>
    /// Represents the provider search fragment.
    /// </summary>
    public class ProviderSearchFragment : ViewModelFragment3<ProviderNameField>
    {
        /// <summary>
        /// These keys store the view model values in the instance state bundle and read them back
        /// in OnActivityCreated.
        /// </summary>
        private const string PostCodeArgumentsKey = "provider.postcode";
        private const string ProviderNameArgumentsKey = "provider.name";

        private GoogleMaterial.TextInputEditText providerName;
        private GoogleMaterial.TextInputEditText postCode;
        private GoogleMaterial.TextInputLayout postCodeLayout;
        private GoogleMaterial.TextInputLayout providerNameLayout;
        private Button searchWithoutPostCodeButton;
        private Button searchWithPostCodeButton;
        private ProviderNameField viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderSearchFragment"/> class.
        /// </summary>
        public ProviderSearchFragment()
        {
            // Only the ProviderName part of the scoped search view model is kept. Its Parent gives
            // access to the search command and the search mode.
            this.viewModel = AppContainer.Current.Resolve<ISearchViewModel>(ScopeProvider.ProviderSearch).ProviderName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderSearchFragment"/> class.
        /// </summary>
        /// <param name="providerNameField">The <see cref="ProviderNameField"/> model.</param>
        public ProviderSearchFragment(ProviderNameField providerNameField)
        {
            this.viewModel = providerNameField;
        }

        /// <inheritdoc/>
        public ProviderSearchFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        protected override ProviderNameField ViewModel => this.viewModel;

        /// <inheritdoc/>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The view model values are saved rather than the edit text contents.
            outState.PutString(PostCodeArgumentsKey, this.ViewModel.PostCode);
            outState.PutString(ProviderNameArgumentsKey, this.ViewModel.ProviderName);
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null root means the container is not used to resolve the root
            // view's layout parameters.
            var view = inflater.Inflate(2131558483, null);

            // These views are cached for the bindings, the click handler and validation, and they
            // stay valid until OnDestroyView.
            this.searchWithoutPostCodeButton = view.FindViewById<Button>(2131362590);
            this.providerNameLayout = view.FindViewById<GoogleMaterial.TextInputLayout>(2131363517);
            this.postCode = view.FindViewById<GoogleMaterial.TextInputEditText>(2131363840);
            this.searchWithPostCodeButton = view.FindViewById<Button>(2131364005);
            this.postCodeLayout = view.FindViewById<GoogleMaterial.TextInputLayout>(2131363841);
            this.providerName = view.FindViewById<GoogleMaterial.TextInputEditText>(2131363515);

            return view;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // This button runs the parent's search command directly, while the other button only
            // changes the search mode.
            BindingFactory2.SetSearchCommand(this.searchWithoutPostCodeButton, this.ViewModel.Parent.SearchCommand);

            // On recreation the saved strings go into the view model, not the edit texts.
            if (savedInstanceState != null)
            {
                var storedProviderName = savedInstanceState.GetString(ProviderNameArgumentsKey);
                var storedPostCode = savedInstanceState.GetString(PostCodeArgumentsKey);

                this.ViewModel.PostCode = storedPostCode;
                this.ViewModel.ProviderName = storedProviderName;
            }
        }

        /// <inheritdoc/>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            this.searchWithPostCodeButton = null;
            this.searchWithoutPostCodeButton = null;
            this.postCodeLayout = null;
            this.providerNameLayout = null;
            this.postCode = null;
            this.providerName = null;
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Subscribing on resume and unsubscribing on pause keeps exactly one handler attached
            // while the fragment is visible, even after repeated resumes.
            this.searchWithPostCodeButton.Click += this.OnSearchTypeButtonClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            this.searchWithPostCodeButton.Click -= this.OnSearchTypeButtonClick;
            base.OnPause();
        }

        /// <inheritdoc/>
        public override void OnDestroy()
        {
            base.OnDestroy();

            // After this point the ViewModel property returns null.
            this.viewModel = null;
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (this.providerName != null)
            {
                this.providerName.Dispose();
                this.providerName = null;
            }

            if (this.postCode != null)
            {
                this.postCode.Dispose();
                this.postCode = null;
            }

            if (this.providerNameLayout != null)
            {
                this.providerNameLayout.Dispose();
                this.providerNameLayout = null;
            }

            if (this.postCodeLayout != null)
            {
                this.postCodeLayout.Dispose();
                this.postCodeLayout = null;
            }

            if (this.searchWithoutPostCodeButton != null)
            {
                this.searchWithoutPostCodeButton.Dispose();
                this.searchWithoutPostCodeButton = null;
            }

            if (this.searchWithPostCodeButton != null)
            {
                this.searchWithPostCodeButton.Dispose();
                this.searchWithPostCodeButton = null;
            }
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Both bindings are two-way, so typing updates the view model and view model changes
            // update the fields.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.PostCode, () => this.postCode.Text, BindingMode.TwoWay, null, null));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.ProviderName, () => this.providerName.Text, BindingMode.TwoWay, null, null));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string fieldName, string message, bool performLiveTextChecks, ref bool isValid)
        {
            // Validation can be reported while the views are not created or have already been
            // released, and in that case it is ignored.
            if (this.postCodeLayout == null || this.providerNameLayout == null)
            {
                return;
            }

            // The field name is compared with the property names. For example, "PostCode" with
            // isValid false shows the message on the postcode layout, and isValid true clears it
            // with null.
            if (fieldName == nameof(this.ViewModel.PostCode))
            {
                this.postCodeLayout.Error = isValid ? null : message;
                this.TriggerScreenReaderForFocus(isValid, performLiveTextChecks, this.postCode);

                return;
            }

            if (fieldName == nameof(this.ViewModel.ProviderName))
            {
                this.providerNameLayout.Error = isValid ? null : message;
                this.TriggerScreenReaderForFocus(isValid, performLiveTextChecks, this.providerName);
            }
        }

        private void OnSearchTypeButtonClick(object sender, EventArgs e)
        {
            // Only the parent's search mode changes here. No search is started.
            this.ViewModel.Parent.SearchMode = SearchMode2.Providers;
        }
    }
}
