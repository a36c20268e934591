/*
 * Form step that shows terms text bound from the view model and advances only once the view model
 * confirms the user agreed. If agreement is not confirmed, the step stays put and the view model
 * logs that the terms were shown.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.GarvaRel.Droid;

namespace App.Claims
{
    public class TermsFragment : FormStepFragment<ClaimTermsAgreement>
    {
        private TextView termsAndConditonsTextView;

        /// <summary>
        /// Looked up through the Activity rather than this fragment's view and cached until the
        /// view is destroyed or references are released.
        /// </summary>
        private TextView TermsAndConditonsTextView => termsAndConditonsTextView ??= Activity.FindViewById<TextView>(Resource.Id.terms_Conditons_text_id);

        public TermsFragment()
        {
        }

        public TermsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text038;
            return inflater.Inflate(Resource.Layout.terms_and_conditions_bottomsheet, null);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Clearing the cache makes a recreated view resolve a fresh TextView.
            termsAndConditonsTextView = null;
        }

        /// <summary>
        /// async void: the base advance runs only after the confirmation resolves to true.
        /// </summary>
        public override async void OnNextPressed()
        {
            if (await ViewModel.ConfirmAgreementWithTermsAndConditionsAsync())
            {
                base.OnNextPressed();
            }
            else
            {
                ViewModel.LogTermsShown();
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            termsAndConditonsTextView?.Dispose();
            termsAndConditonsTextView = null;
            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            RegisterBinding(BindingFactory.CreateBinding(this, () => ViewModel.TermsAndConditions, () => TermsAndConditonsTextView.Text, ListStyle.Third, null, null));
        }

        /// <summary>
        /// Field validation is ignored here, so result keeps whatever value it already had.
        /// </summary>
        protected override void OnFieldValidated(string propertyName, string label, bool isValid, ref bool result)
        {
            return;
        }
    }
}
