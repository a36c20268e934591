/*
 * Collects a provider post code and provider name as one form step and keeps them in step with a
 * ProviderSearchViewModel. OnCreateView looks up the widgets, and OnActivityCreated wires the
 * search button to the parent's SearchCommand and restores values saved by OnSaveInstanceState.
 * AttachBindings links both inputs to the view model, and OnFieldValidated shows validation errors
 * on the matching layouts. The submit click handler is attached only between OnResume and OnPause,
 * and widget references are cleared in OnDestroyView and disposed in ReleaseAndroidReferences.
 */
using System;
using System.Linq.Expressions;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class ProviderSearchFragment : FormStepFragment<ProviderSearchViewModel>
    {
        private const string PostCodeKey = "provider.postcode";
        private const string ProviderNameKey = "provider.name";

        private TextInputEditText postCodeInput;
        private TextInputEditText providerNameInput;
        private TextInputLayout postCodeLayout;
        private TextInputLayout providerNameLayout;
        private Button searchButton;
        private Button submitButton;
        private ProviderSearchViewModel viewModel;

        public ProviderSearchFragment()
        {
            // Resolves a ProviderSearchViewModel2 in the current lifetime scope and keeps the
            // object held in its ProviderName property as this fragment's view model.
            viewModel = ViewModelLocator.Instance.Resolve<ProviderSearchViewModel2>(LifetimeScopeHolder.LifetimeScope).ProviderName;
        }

        public ProviderSearchFragment(ProviderSearchViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// The runtime uses this constructor when it rebuilds the managed wrapper, and viewModel is
        /// left null on this path.
        /// </summary>
        public ProviderSearchFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override ProviderSearchViewModel ViewModel => viewModel;

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Stores the current view model values in the bundle so that OnActivityCreated can
            // restore them after the fragment is recreated.
            outState.PutString(StringTable3.Get(1188), ViewModel.PostCode);
            outState.PutString(StringTable3.Get(1180), ViewModel.ProviderName);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates without a parent, and then caches each widget in a field for the other
            // lifecycle methods to use.
            View view = inflater.Inflate(Resource.Layout.MyDetailsProviderSearchFragmentNew, null);

            submitButton = view.FindViewById<Button>(Resource.Id.autopopulated_address_submit_button);
            postCodeLayout = view.FindViewById<TextInputLayout>(Resource.Id.post_code_field_container);
            searchButton = view.FindViewById<Button>(Resource.Id.search_my_bravavel_providers_button);
            providerNameLayout = view.FindViewById<TextInputLayout>(Resource.Id.name_field_container);
            postCodeInput = view.FindViewById<TextInputEditText>(Resource.Id.post_code_field_input);
            providerNameInput = view.FindViewById<TextInputEditText>(Resource.Id.provider_postcode);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Needs searchButton to have been found in OnCreateView, which runs before this
            // method.
            BindingFactory.SetCommand(searchButton, ViewModel.Parent.SearchCommand);

            // The bundle is non-null only when the fragment is being recreated, so on a first
            // start the view model keeps whatever values it already had.
            if (savedInstanceState != null)
            {
                var providerName = savedInstanceState.GetString("provider.name");
                var postCode = savedInstanceState.GetString("provider.postcode");

                ViewModel.PostCode = postCode;
                ViewModel.ProviderName = providerName;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Dropping these references keeps the fragment from holding a destroyed view
            // hierarchy, and OnFieldValidated checks for the resulting nulls.
            postCodeLayout = null;
            providerNameInput = null;
            providerNameLayout = null;
            searchButton = null;
            submitButton = null;
            postCodeInput = null;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps exactly one handler attached
            // each time the fragment is resumed, so repeated resumes do not stack duplicate
            // clicks.
            submitButton.Click += OnSubmitClicked;
        }

        public override void OnPause()
        {
            submitButton.Click -= OnSubmitClicked;
            base.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            viewModel = null;
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // Each null check skips widgets whose references were already cleared, for example by
            // OnDestroyView, so no widget is disposed twice.
            if (postCodeInput != null)
            {
                postCodeInput.Dispose();
                postCodeInput = null;
            }

            if (providerNameInput != null)
            {
                providerNameInput.Dispose();
                providerNameInput = null;
            }
            
            if (providerNameLayout != null)
            {
                providerNameLayout.Dispose();
                providerNameLayout = null;
            }
            
            if (postCodeLayout != null)
            {
                postCodeLayout.Dispose();
                postCodeLayout = null;
            }

            if (searchButton != null)
            {
                searchButton.Dispose();
                searchButton = null;
            }
            
            if (submitButton != null)
            {
                submitButton.Dispose();
                submitButton = null;
            }
        }

        protected override void AttachBindings()
        {
            // Ties each view model property to the Text of its input field.
            this.RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.PostCode, () => postCodeInput.Text, ListStyle.Fourth, null, null));
            this.RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.ProviderName, () => providerNameInput.Text, ListStyle.Fourth, null, null));
        }

        protected override void OnFieldValidated(string propertyName, string errorMessage, bool focusOnError, ref bool isValid)
        {
            // Validation can arrive after the view is destroyed, and in that case there is nothing
            // to mark, so it is ignored.
            if (postCodeLayout == null || providerNameLayout == null)
            {
                return;
            }

            if (propertyName == StringTable3.Get(1049))
            {
                // A valid result clears the error by setting it to null, and an invalid one shows
                // the message, so a field that was fixed loses its old error.
                postCodeLayout.Error = isValid ? null : errorMessage;
                ScrollWhenLaidOut(isValid, focusOnError, postCodeInput);
            }
            else if (propertyName == StringTable3.Get(2042))
            {
                providerNameLayout.Error = isValid ? null : errorMessage;
                ScrollWhenLaidOut(isValid, focusOnError, providerNameInput);
            }
        }

        /// <summary>
        /// Submitting switches the parent's search mode to ProviderSearchKind.Second.
        /// </summary>
        private void OnSubmitClicked(object sender, EventArgs e)
        {
            ViewModel.Parent.SearchMode = ProviderSearchKind.Second;
        }
    }
}
