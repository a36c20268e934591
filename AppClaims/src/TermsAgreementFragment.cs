/*
 * A form step that shows terms and conditions plus important information, both bound one-way from
 * its view model. Pressing next asks the view model to confirm agreement. On success the step
 * advances as usual; otherwise the terms view is recorded. The two text views are looked up
 * lazily, forgotten when the view is destroyed and disposed on release.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;

namespace App.Claims
{
    public class TermsAgreementFragment : FormStepFragment<TermsAgreementViewModel>
    {
        private TextView tvImportantInfo;
        private TextView tvTermsAndConditions;

        public TermsAgreementFragment()
        { }

        public TermsAgreementFragment(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        /// <summary>
        /// The lookup needs View to be non-null. The result is cached until OnDestroyView clears
        /// it.
        /// </summary>
        private TextView TvTermsAndConditions => this.tvTermsAndConditions ??= this.View.FindViewById<TextView>(Resource.Id.tvTermsAndConditions);

        private TextView TvImportantInfo => this.tvImportantInfo ??= this.View.FindViewById<TextView>(Resource.Id.tvImportantInfo);

        #region Methods

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The screen name is set before inflation, on every creation of the view.
            this.ScreenName = StringTable.Text038;
            // The layout is inflated without a parent, so it is not attached here.
            return inflater.Inflate(Resource.Layout.fragment_terms_agreement, null);
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (savedInstanceState != null)
            {
                // After recreation, the view model's ClaimFlow is set again from the fragment's
                // ActiveFlow.
                this.ViewModel.ClaimFlow = this.ActiveFlow;
            }
        }

        /// <inheritdoc/>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            this.tvTermsAndConditions = null;
            this.tvImportantInfo = null;
        }

        /// <inheritdoc/>
        public override async void OnNextPressed()
        {
            // Because this method is async void, base.OnNextPressed runs only after the
            // confirmation completes and returns true.
            if (await this.ViewModel.ConfirmAgreementWithTermsAndConditionsAsync())
            {
                base.OnNextPressed();
            }
            else
            {
                // A declined or failed confirmation keeps the user on this step and records the
                // terms view instead.
                this.ViewModel.RecordTermsView();
            }
        }
        #endregion

        #region Protected Methods

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Base references are released first, then the cached text views are disposed and
            // cleared.
            base.ReleaseAndroidReferences();
            if (this.tvTermsAndConditions != null)
            {
                this.tvTermsAndConditions.Dispose();
                this.tvTermsAndConditions = null;
            }

            if (this.tvImportantInfo != null)
            {
                this.tvImportantInfo.Dispose();
                this.tvImportantInfo = null;
            }
        }

        protected override void AttachBindings()
        {
            // Both bindings copy from the view model to the text views only. The lazy properties
            // resolve the views the first time a value is written.
            this.RegisterBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.TermsAndConditions, () => this.TvTermsAndConditions.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ImportantInformation, () => this.TvImportantInfo.Text, BindingMode.OneWay, null, null));
        }

        #endregion

        #region Validation

        /// <inheritdoc/>
        protected override void OnFieldValidated(string propertyName, string error, bool isValid, ref bool handled)
        {
        }
        #endregion
    }
}
