/*
 * Collects a provider name and postcode through two text inputs. The view model is either passed
 * in or, after the default constructor, resolved in OnActivityCreated as ProviderName of the
 * container's ReferringProviderSearchViewModel. The fragment inflates its own layout, binds both
 * fields two-way to the view model, saves and restores both values through the instance-state
 * bundle, and shows validation errors on the matching input layouts. On release it disposes the
 * input filter it attached and each view wrapper.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace App.Claims
{
    public class ProviderDetailsFragment2 : ViewModelFragment3<ProviderNameField>
    {
        private const string PostCodeBundleReference = "provider.postcode";
        private const string ProviderNameBundleReference = "provider.name";

        /// <summary>
        /// Stays null after the default or Java-handle constructor until OnActivityCreated resolves
        /// it.
        /// </summary>
        private ProviderNameField? viewModel;
        private TextInputEditText? postcodeTextInputEditText;
        private TextInputEditText? providerNameTextInputEditText;
        private TextInputLayout? postcodeTextInputLayout;
        private TextInputLayout? providerNameTextInputLayout;

        public ProviderDetailsFragment2()
        {
        }

        public ProviderDetailsFragment2(ProviderNameField viewModel) => this.viewModel = viewModel;

        public ProviderDetailsFragment2(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The null-forgiving operator hides nothing at run time: this can still return null before
        /// OnActivityCreated, which is what the check there relies on.
        /// </summary>
        protected override ProviderNameField ViewModel => viewModel!;

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString(ResourceStrings.GetString(26294), ViewModel.ProviderName);
            outState.PutString(ResourceStrings.GetString(26402), ViewModel.PostCode);
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // Since we are overriding OnCreateView(), we instantiate the layout ourselves and do not call the base.
            var view = inflater.Inflate(2131558799, container, false);

            // Every lookup is null-conditional, so if inflation returns null all four fields stay
            // null and later code must cope with that.
            postcodeTextInputLayout = view?.FindViewById<TextInputLayout>(2131363841);
            providerNameTextInputLayout = view?.FindViewById<TextInputLayout>(2131363517);

            postcodeTextInputEditText = view?.FindViewById<TextInputEditText>(2131363840);
            providerNameTextInputEditText = view?.FindViewById<TextInputEditText>(2131363515);
            // Each edit passes through this filter, which keeps the edit when the regex matches
            // and otherwise swaps the inserted text for an empty string.
            providerNameTextInputEditText?.SetFilters(new IInputFilter[]
                {
                    new PostCodeInputFilter()
                });

            return view;
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Falls back to the shared container's instance when no view model was given through
            // the constructor.
            if (ViewModel == null)
            {
                viewModel = AppContainer.Current.Resolve<ReferringProviderSearchViewModel>(ScopeProvider.Default)
                    .ProviderName;
            }

            // Restored values overwrite whatever the view model held, and a missing key gives
            // null.
            if (savedInstanceState != null && ViewModel != null)
            {
                var providerName = savedInstanceState.GetString(ResourceStrings.GetString(26428));
                var postCode = savedInstanceState.GetString(ResourceStrings.GetString(24783));
                ViewModel.PostCode = postCode;
                ViewModel.ProviderName = providerName;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Asks for a fresh layout pass each time the fragment is resumed.
            View?.RequestLayout();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (postcodeTextInputEditText != null)
            {
                postcodeTextInputEditText.Dispose();
                postcodeTextInputEditText = null;
            }

            if (providerNameTextInputEditText != null)
            {
                // The filter is itself a Java-backed object, so it is fetched back from the field
                // and disposed before the field that holds it.
                var filters = providerNameTextInputEditText.GetFilters();
                var postCodeInputFilter = filters?.FirstOrDefault(filter => filter is PostCodeInputFilter) as PostCodeInputFilter;
                postCodeInputFilter?.Dispose();

                providerNameTextInputEditText.Dispose();
                providerNameTextInputEditText = null;
            }

            if (postcodeTextInputLayout != null)
            {
                postcodeTextInputLayout.Dispose();
                postcodeTextInputLayout = null;
            }

            if (providerNameTextInputLayout != null)
            {
                providerNameTextInputLayout.Dispose();
                providerNameTextInputLayout = null;
            }
        }

        protected override void AttachBindings()
        {
            // The base AttachBindings is not called, so only these two two-way bindings are
            // attached.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.PostCode, () => postcodeTextInputEditText!.Text, BindingMode.TwoWay, null, null));
            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.ProviderName, () => providerNameTextInputEditText!.Text, BindingMode.TwoWay, null, null));
        }

        protected override void OnFieldValidated(string bindingReference, string validationError, bool fieldWasValid, ref bool overallFormWasValid)
        {
            // Validation can arrive after release or before the view exists; both layouts must be
            // present for either field to be handled.
            if (postcodeTextInputLayout == null || providerNameTextInputLayout == null)
            {
                return;
            }

            if (bindingReference == ResourceStrings.GetString(24823))
            {
                // Each binding reference maps to one field, and its error is shown only while the
                // whole form is invalid.
                postcodeTextInputLayout.Error = !overallFormWasValid ? validationError : null;
                ShowViewWithReason(overallFormWasValid, fieldWasValid, postcodeTextInputEditText);
                return;
            }

            if (bindingReference == ResourceStrings.GetString(24828))
            {
                providerNameTextInputLayout.Error = !overallFormWasValid ? validationError : null;
                ShowViewWithReason(overallFormWasValid, fieldWasValid, providerNameTextInputEditText);
            }
        }

        /// <summary>
        /// Android input filter checking typed or pasted text against a regex compiled once per
        /// filter instance.
        /// </summary>
        private class PostCodeInputFilter : Java.Lang.Object, IInputFilter
        {
            private readonly Java.Lang.String _invalidInputSubstitute = new Java.Lang.String(string.Empty);
            private readonly Regex _allowedInputCharacters = new Regex(ResourceStrings.GetString(24847), RegexOptions.Compiled);

            public Java.Lang.ICharSequence? FilterFormatted(Java.Lang.ICharSequence? source, int start, int end, ISpanned? dest, int dstart, int dend)
            {
                var text = source.ToString();
                // Returning null tells Android to accept the edit unchanged; returning the empty
                // string drops the inserted text.
                return _allowedInputCharacters.IsMatch(text) ? null : _invalidInputSubstitute;
            }
        }
    }
}
