/*
 * Shows the claim's terms and important-information text as one step of a form flow, bound from a
 * terms-confirmer view model. The text views are found lazily on first binding, cached until the
 * view is destroyed, and disposed on release. Moving to the next step waits for the view model to
 * confirm agreement; if it does not, the step stays and a terms view is recorded.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace App.Claims
{
    public class TermsAndConditionsFragment : FormStepFragment<ClaimTermsConfirmer>
    {
        private Android.Widget.TextView importantInfoTextView;
        private Android.Widget.TextView editTextView;

        public TermsAndConditionsFragment()
        {
        }

        public TermsAndConditionsFragment(
            System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        /// <summary>
        /// Looks the view up on first read and caches it. OnDestroyView clears the cache, so a
        /// recreated view is searched again.
        /// </summary>
        private Android.Widget.TextView EditTextView =>
            editTextView ??= View.FindViewById<Android.Widget.TextView>(Resource.Id.terms_and_conditions_text);

        private Android.Widget.TextView ImportantInfoTextView =>
            importantInfoTextView ??= View.FindViewById<Android.Widget.TextView>(Resource.Id.important_info_text);

        public override Android.Views.View OnCreateView(
            LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text038;
            return
                inflater.Inflate(Resource.Layout.OshcClaimTermsConditionsStepFragment, default);
        }

        public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (savedInstanceState != null)
            {
                // Only when the fragment is recreated is the view model given the active flow
                // again.
                ViewModel.ClaimFlow = ActiveFlow;
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            editTextView = null;
            importantInfoTextView = null;
        }

        /// <summary>
        /// Advances the flow only if agreement is confirmed, and a false result keeps the user on
        /// this step. Because the method is async void, exceptions from the await are not returned
        /// to the caller.
        /// </summary>
        public override async void OnNextPressed()
        {
            if (await ViewModel.ConfirmAgreementWithTermsAndConditionsAsync())
            {
                base.OnNextPressed();
            }
            else
            {
                ViewModel.RecordTermsView();
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            // The base release runs first, then each cached text view is disposed if still held.
            base.ReleaseAndroidReferences();
            if (editTextView != null)
            {
                editTextView.Dispose();
                editTextView = null;
            }

            if (importantInfoTextView != null)
            {
                importantInfoTextView.Dispose();
                importantInfoTextView = null;
            }
        }

        protected override void AttachBindings()
        {
            // Each binding copies view model text into a text view. Reading EditTextView here
            // triggers its lazy lookup, so the bindings need the view to exist.
            this.RegisterBinding(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => ViewModel.TermsAndConditions,
                    () => EditTextView.Text,
                    ListStyle.Third,
                    null,
                    null));

            this.RegisterBinding(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => ViewModel.ImportantInformation,
                    () => ImportantInfoTextView.Text,
                    ListStyle.Third,
                    null,
                    null));
        }

        protected override void OnFieldValidated(
            string fieldName, string value, bool isValid, ref bool handled)
        {
            // no op
        }
    }
}
