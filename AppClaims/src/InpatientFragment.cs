/*
 * Drives one claim form step where the user marks a claim as inpatient or outpatient. OnCreateView
 * inflates the layout, OnActivityCreated seeds the view model, and AttachBindings links
 * ViewModel.IsInpatient to the radio group's checked id in both directions. Taps on the two label
 * views are passed to the radio group only between OnResume and OnPause. Validation results for
 * IsInpatient appear in the error label, and ReleaseAndroidReferences disposes the views the
 * fragment holds.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    public class InpatientFragment : FormStepFragment<InpatientClaimStep>
    {
        private BindableRadioGroup radioGroup;
        private TextView radioInpatientText;
        private TextView radioOutpatientText;
        private TextView errorText;

        public InpatientFragment()
        {
        }

        public InpatientFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text044;
            var rootView = inflater.Inflate(Resource.Layout.start_page, container, false);
            errorText = rootView.FindViewById<TextView>(Resource.Id.error_label);
            radioGroup = rootView.FindViewById<BindableRadioGroup>(Resource.Id.radioGroup);
            radioInpatientText = rootView.FindViewById<TextView>(Resource.Id.radio_inpatient_text);
            radioOutpatientText = rootView.FindViewById<TextView>(Resource.Id.radio_outpatient_text);

            return rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // After a restore, the flow is taken from ActiveFlow and the choice is read back from
            // it. On a fresh start, the choice is derived from the treatments instead.
            if (savedInstanceState != null)
            {
                ViewModel.ClaimFlow = ActiveFlow;
                ViewModel.SyncInpatientFromFlow();
            }
            else
            {
                ViewModel.UpdateInpatientFromTreatments();
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            errorText = null;
            radioGroup = null;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are attached here and removed in OnPause, so each resume/pause pair adds
            // one subscription and repeated resumes do not stack handlers.
            radioInpatientText.Click += OnRadioOptionClick;
            radioOutpatientText.Click += OnRadioOptionClick;
        }

        public override void OnPause()
        {
            radioInpatientText.Click -= OnRadioOptionClick;
            radioOutpatientText.Click -= OnRadioOptionClick;
            base.OnPause();
        }

        private void OnRadioOptionClick(object sender, EventArgs e)
        {
            // Any sender other than the inpatient label selects outpatient.
            radioGroup.CheckedId = sender == radioInpatientText ? Resource.Id.radio_inpatient : Resource.Id.radio_outpatient;
        }
        protected override void AttachBindings()
        {
            // A null IsInpatient maps to id 0, which leaves both buttons unchecked; true maps to
            // radio_inpatient and false to radio_outpatient. Going back from the view, only
            // radio_inpatient gives true, so any other id, including 0, writes false.
            RegisterBinding(BindingFactory.Set(this, () => ViewModel.IsInpatient, () => radioGroup.CheckedId, ListStyle.Fourth, default(bool?), default(bool?))
                .AddBinding<RadioGroup.CheckedChangeEventArgs>(nameof(RadioGroup.CheckedChange))
                .Select(inpatientStatus => inpatientStatus.HasValue ? (inpatientStatus.Value ? Resource.Id.radio_inpatient : Resource.Id.radio_outpatient) : 0)
                .SetBack(resourceId => resourceId == Resource.Id.radio_inpatient));
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            ReleaseAndDispose(ref errorText);
            ReleaseAndDispose(ref radioGroup);
            ReleaseAndDispose(ref radioInpatientText);
            ReleaseAndDispose(ref radioOutpatientText);
        }

        /// <summary>
        /// Disposes the view if it is present, then clears the caller's field so it is not used
        /// again.
        /// </summary>
        private static void ReleaseAndDispose<T>(ref T view)
            where T : class, IDisposable
        {
            view?.Dispose();
            view = null;
        }

        protected override void OnFieldValidated(string propertyName, string errorMessage, bool visited, ref bool isValid)
        {
            if (propertyName == nameof(ViewModel.IsInpatient))
            {
                // When valid, the label's text is cleared and it is hidden; when invalid, it shows
                // errorMessage.
                errorText.Text = isValid ? null : errorMessage;
                errorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                ScrollWhenLaidOut(isValid, visited, errorText);
            }
        }
    }
}
