/*
 * Provider-number step of the claim provider search form. It inflates a layout with a number field
 * and two buttons, binds the field's text to the view model's ProviderNumber, and turns validation
 * results for the "provider.number" key into an error on the text layout. The search button runs
 * the parent view model's SearchCommand, and the other button sets the parent's SearchMode to
 * ProviderSearchKind.First. The view model comes from the constructor or, with the parameterless
 * constructor, from the ProviderSearchViewModel2 resolved in the shared lifetime scope. View
 * fields are filled in OnCreateView and cleared in OnDestroyView or ReleaseAndroidReferences, so
 * code that uses them must run between those points.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class ProviderNumberFragment : FormStepFragment<ProviderLookupViewModel>
    {
        private const string ProviderNumberKey = "provider.number";

        private TextInputEditText providerNumberEditText;

        private TextInputLayout providerNumberLayout;

        private Button selectModeButton;

        private Button searchButton;

        private ProviderLookupViewModel viewModel;

        protected override ProviderLookupViewModel ViewModel => viewModel;

        public ProviderNumberFragment()
        {
            // Resolves the shared search view model in the current lifetime scope and keeps only
            // its ProviderNumber part, so this step edits the same state the rest of the search
            // uses.
            viewModel = ViewModelLocator.Instance.Resolve<ProviderSearchViewModel2>(LifetimeScopeHolder.LifetimeScope).ProviderNumber;
        }

        public ProviderNumberFragment(ProviderLookupViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// viewModel is not set here, so ViewModel returns null on an instance built through this
        /// constructor.
        /// </summary>
        public ProviderNumberFragment(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override void OnDestroy()
        {
            // Drops the view model before the base teardown, so any later read of ViewModel on
            // this instance gets null.
            viewModel = null;
            base.OnDestroy();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating with a null root means no layout parameters come from the container and
            // the view is not attached here.
            View view = inflater.Inflate(Resource.Layout.ClaimProviderNumberFragment, null);
            selectModeButton = view.FindViewById<Button>(Resource.Id.use_provider_name);
            searchButton = view.FindViewById<Button>(Resource.Id.find_provider);
            providerNumberLayout = view.FindViewById<TextInputLayout>(Resource.Id.provider_number_layout);
            providerNumberEditText = view.FindViewById<TextInputEditText>(Resource.Id.provider_number_edittext);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The search button runs the parent's command, not one on this step's view model.
            BindingFactory.BindCommand(searchButton, ViewModel.Parent.SearchCommand);
            // After a recreation the saved number overwrites the view model value, so a saved
            // "123" replaces whatever ProviderNumber held.
            if (savedInstanceState != null)
            {
                string providerNumber = savedInstanceState.GetString("provider.number");
                ViewModel.ProviderNumber = providerNumber;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves the view model value rather than reading the edit text directly.
            outState.PutString("provider.number", ViewModel.ProviderNumber);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            selectModeButton = null;
            providerNumberEditText = null;
            providerNumberLayout = null;
            searchButton = null;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Added in OnResume and removed in OnPause, so the handler is attached once per
            // visible period and does not stack up over repeated resumes.
            selectModeButton.Click += OnSelectModeClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            selectModeButton.Click -= OnSelectModeClick;
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Each view is disposed only if still held, so views already cleared, for instance by
            // OnDestroyView, are skipped.
            if (providerNumberEditText != null)
            {
                providerNumberEditText.Dispose();
                providerNumberEditText = null;
            }
            if (providerNumberLayout != null)
            {
                providerNumberLayout.Dispose();
                providerNumberLayout = null;
            }
            if (selectModeButton != null)
            {
                selectModeButton.Dispose();
                selectModeButton = null;
            }
            if (searchButton != null)
            {
                searchButton.Dispose();
                searchButton = null;
            }
        }

        protected override void OnFieldValidated(string sKey, string sErrorMessage, bool blIsMandatory, ref bool blValidatedField)
        {
            // Validation that arrives while no view exists is ignored, and only the provider
            // number key is handled.
            if (providerNumberLayout != null)
            {
                if (sKey == "provider.number")
                {
                    // A passing check clears the error by setting null; a failing one shows
                    // sErrorMessage under the field.
                    providerNumberLayout.Error = (blValidatedField ? null : sErrorMessage);
                    // Both flags are passed on so ScrollWhenLaidOut can decide whether to bring
                    // the edit text into view.
                    ScrollWhenLaidOut(blValidatedField, blIsMandatory, providerNumberEditText);
                }
            }
        }

        protected override void AttachBindings()
        {
            // Links ViewModel.ProviderNumber with the edit text's Text and registers the binding
            // with the base class.
            RegisterBinding<string, string>(BindingFactory.CreateBinding<string, string>(this, () => ViewModel.ProviderNumber, () => providerNumberEditText.Text, ListStyle.Fourth, null, null));
        }

        private void OnSelectModeClick(object sender, EventArgs e)
        {
            // Only changes the parent's SearchMode; this fragment does not switch pages itself.
            ViewModel.Parent.SearchMode = ProviderSearchKind.First;
        }
    }
}
