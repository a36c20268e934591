/*
 * A form step where the user enters a provider's business name and postcode, bound to a
 * ProviderSearchViewModel. The view model is either passed to the constructor or resolved in
 * OnActivityCreated, before saved values are put back. Both values are saved to and restored from
 * the instance-state bundle under the two key constants. Validation results are shown as errors on
 * the matching input layouts. The name field carries an input filter that rejects typed or pasted
 * text containing listed symbols.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Bravavel.Mobile.MyBravavel.Droid.Lookups.Android.Extensions;
using Bravavel.Mobile.MyBravavel.Resources;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class ProviderDetailsFragment : FormStepFragment<ProviderSearchViewModel>
    {
        /// <summary>
        /// Bundle keys shared by OnSaveInstanceState and OnActivityCreated; both must use the same
        /// key for each value.
        /// </summary>
        const string ProviderPostCode = "provider.postcode";

        const string ProviderBusinessName = "provider.name";

        /// <summary>
        /// Set by the view-model constructor, or resolved in OnActivityCreated when the fragment
        /// was built without one.
        /// </summary>
        ProviderSearchViewModel viewModel;

        // Input fields
        TextInputEditText providerPostCodeInput;

        TextInputEditText providerBusinessNameInput;

        // Text input layouts
        TextInputLayout providerPostCodeTextInputLayout;

        TextInputLayout providerNameTextInputLayout;

        public ProviderDetailsFragment()
        {
        }

        public ProviderDetailsFragment(ProviderSearchViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        public ProviderDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override ProviderSearchViewModel ViewModel { get => viewModel; }

        public override void OnSaveInstanceState(global::Android.OS.Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // These values come back in OnActivityCreated when the fragment is recreated from this
            // bundle.
            outState.PutString(ProviderBusinessName, this.ViewModel.ProviderName);
            outState.PutString(ProviderPostCode, this.ViewModel.PostCode);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate(Resource.Layout.SearchByProviderNameLayout, container, false);

            // Input layouts
            this.providerPostCodeTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.suburb_layout);

            this.providerNameTextInputLayout = view?.FindViewById<TextInputLayout>(Resource.Id.provider_name_layout);

            // Inputs
            this.providerPostCodeInput = view?.FindViewById<TextInputEditText>(Resource.Id.suburb_edittext);

            this.providerBusinessNameInput = view?.FindViewById<TextInputEditText>(Resource.Id.provider_name_edittext);
            // Only the business name field gets the filter, in spite of the class name.
            this.providerBusinessNameInput?.SetFilters(new IInputFilter[] { new PostcodeInputFilter() });

            return view;
        }

        public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (this.ViewModel == null)
            {
                // The resolved ProviderSearchViewModel2's ProviderName member becomes this
                // fragment's view model. This runs before the restore below so the restore has a
                // target.
                this.viewModel = ViewModelLocator.Instance.Resolve<ProviderSearchViewModel2>(LifetimeScopeHolder.LifetimeScope).ProviderName;
            }

            // A bundle is present only when the fragment is being recreated; a fresh start keeps
            // the view model's own values.
            if (savedInstanceState != null && this.ViewModel != null)
            {
                var providerNameViewStateValue = savedInstanceState.GetString(ProviderBusinessName);
                var providerPostCodeViewStateValue = savedInstanceState.GetString(ProviderPostCode);

                this.ViewModel.PostCode = providerPostCodeViewStateValue;
                this.ViewModel.ProviderName = providerNameViewStateValue;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            var view = this.View;
            // Asks for a fresh layout pass of the whole view each time the fragment resumes.
            view?.RequestLayout();
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each field is checked, disposed and nulled, so a repeated call does nothing more.
            base.ReleaseAndroidReferences();

            if (this.providerPostCodeInput != null)
            {
                this.providerPostCodeInput.Dispose();
                this.providerPostCodeInput = null;
            }

            if (this.providerBusinessNameInput != null)
            {
                // The filter is found by type among the field's filters and disposed before the
                // field itself.
                this.providerBusinessNameInput.GetFilters()?.FirstOrDefault(x => x is PostcodeInputFilter)?.Dispose();

                this.providerBusinessNameInput.Dispose();
                this.providerBusinessNameInput = null;
            }

            if (this.providerNameTextInputLayout != null)
            {
                this.providerNameTextInputLayout.Dispose();
                this.providerNameTextInputLayout = null;
            }

            if (this.providerPostCodeTextInputLayout != null)
            {
                this.providerPostCodeTextInputLayout.Dispose();
                this.providerPostCodeTextInputLayout = null;
            }
        }

        protected override void AttachBindings()
        {
            // Post Code
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PostCode, () => this.providerPostCodeInput.Text, ListStyle.Fourth, null, null));

            // Provider name
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.ProviderName, () => this.providerBusinessNameInput.Text, ListStyle.Fourth, null, null));
        }

        protected override void OnFieldValidated(string fieldName, string validationMessage, bool hasValidated, ref bool isValid)
        {
            // Once ReleaseAndroidReferences has nulled the layouts, validation results that still
            // arrive are ignored.
            if (this.providerPostCodeTextInputLayout == null || this.providerNameTextInputLayout == null)
            {
                return;
            }

            if (fieldName == ComponentResources.HealthcareProviderBusinessName.GetResourceKey())
            {
                this.providerNameTextInputLayout.Error = isValid ? null : validationMessage;
                this.ScrollWhenLaidOut(isValid, hasValidated, this.providerBusinessNameInput);
            }
            else if (fieldName == ComponentResources.PostcodeNoLocation.GetResourceKey())
            {
                this.providerPostCodeTextInputLayout.Error = isValid ? null : validationMessage;
                this.ScrollWhenLaidOut(isValid, hasValidated, this.providerPostCodeInput);
            }
        }

        sealed class PostcodeInputFilter : Java.Lang.Object, IInputFilter
        {
            /// <summary>
            /// One empty Java string is reused as the result for every rejected chunk.
            /// </summary>
            readonly Java.Lang.String replacementSource = new Java.Lang.String(string.Empty);

            readonly Regex regex = new Regex("[!§$%&/=?#+*°_{}\\[\\]<>]", RegexOptions.Compiled);

            /// <summary>
            /// A chunk containing any listed symbol is replaced with the empty string.
            /// Any other chunk returns null, which keeps the input as typed.
            /// </summary>
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                // The whole source is tested, not only the start..end range.
                var chunk = source.ToString();

                // For example, typing "#" inserts nothing, and pasting "Smith & Co" is dropped
                // entirely because it contains "&".
                if (!this.regex.IsMatch(chunk))
                {
                    return null;
                }

                return this.replacementSource;
            }
        }
    }
}
