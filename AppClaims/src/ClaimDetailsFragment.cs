/*
 * Runs one step of a claim form: it inflates the step layout, fills two spinners from view-model
 * lists, two-way binds text, date and radio-group fields to view-model properties, and shows
 * validation messages next to the matching fields. On recreation, OnActivityCreated puts back the
 * active flow, the scroll offset and a pending member index, then loads the view model and builds
 * the adapters. OnResume attaches the date pickers and applies the pending member selection once,
 * and OnPause detaches the pickers again. Each view is looked up on first use and cached in a
 * field. ReleaseAndroidReferences disposes and nulls those fields, so any later access looks the
 * view up again.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Google.Android.Material.TextField;


namespace App.Claims
{
    public class ClaimDetailsFragment : FormStepFragment<OshcClaimViewModel>
    {
        /// <summary>
        /// Bundle key for the member spinner's position. OnSaveInstanceState writes it and
        /// OnActivityCreated reads it back into lastSelectedMemberIndex.
        /// </summary>
        private const string LastSelectedMemberKey = "mybupa.oshc.claimIsFor";
        /// <summary>
        /// The formatter is resolved from the container on first use by FormatDateValue or
        /// ParseDateValue, not when the fragment is constructed.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateTimeFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());

        private Spinner memberSpinner;
        private TextInputLayout accidentDescriptionLayout;
        private TextInputEditText accidentDescriptionEdit;
        private TextInputLayout admissionDateLayout;
        private TextInputLayout dischargeDateLayout;
        private TextInputEditText admissionDateEdit;
        private TextInputEditText dischargeDateEdit;
        private TextInputLayout howToRecoverCostsLayout;
        private TextInputEditText howToRecoverCostsEdit;
        private TextInputLayout medicalConsultationLayout;
        private TextInputEditText conditionDescriptionEdit;
        private OptionRadioGroup recoverFromOtherSourceRadioGroup;
        private BindableRadioGroup inpatientRadioGroup;
        private BindableRadioGroup accidentRadioGroup;
        private BindableRadioGroup medicalConsultationRadioGroup;
        private Spinner accidentTypeSpinner;
        private LinearLayout inpatientSection;
        private LinearLayout accidentSection;
        private ScrollView scrollView;
        private TextView secondFieldErrorText;
        private TextView thirdFieldErrorText;
        private TextView firstFieldErrorText;
        private TextView activityErrorText;
        /// <summary>
        /// A value of -1 means no selection is waiting. OnActivityCreated sets it from the saved
        /// bundle, and OnResume applies it once and then resets it to -1.
        /// </summary>
        private int lastSelectedMemberIndex = -1;

        /// <summary>
        /// Android needs a public parameterless constructor to recreate the fragment after process
        /// death or a configuration change.
        /// </summary>
        public ClaimDetailsFragment()
        {
        }

        /// <summary>
        /// Xamarin uses this constructor when it wraps an existing Java instance in a new managed
        /// object.
        /// </summary>
        public ClaimDetailsFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Each view property caches its FindViewById result in a backing field through ??=, so the
        /// lookup runs only once. The first access must happen while View is non-null.
        /// </summary>
        public ScrollView ScrollContainer => this.scrollView ??= this.View.FindViewById<ScrollView>(Resource.Id.scroll_view);

        /// <summary>
        /// The three numbered error texts are found by the ids of the inpatient, accident and
        /// medical-consultation questions. OnFieldValidated fills and shows them.
        /// </summary>
        public TextView FirstFieldErrorText => this.firstFieldErrorText ??= this.View.FindViewById<TextView>(Resource.Id.oshc_is_inpatient);

        public TextView SecondFieldErrorText => this.secondFieldErrorText ??= this.View.FindViewById<TextView>(Resource.Id.oshc_is_accident);

        public TextView ThirdFieldErrorText => this.thirdFieldErrorText ??= this.View.FindViewById<TextView>(Resource.Id.oshc_is_medical_consultation);

        public Spinner MembersSpinner => this.memberSpinner ??= this.View.FindViewById<Spinner>(Resource.Id.oshc_claim_for_edittext);

        public TextInputLayout AdmissionDateLayout => this.admissionDateLayout ??= this.View.FindViewById<TextInputLayout>(Resource.Id.oshc_admission_date_layout);

        public TextInputEditText AdmissionDateEdit => this.admissionDateEdit ??= this.View.FindViewById<TextInputEditText>(Resource.Id.oshc_admission_date_edittext);

        public TextInputLayout DischargeDateLayout => this.dischargeDateLayout ??= this.View.FindViewById<TextInputLayout>(Resource.Id.oshc_discharge_date_layout);

        public TextInputEditText DischargeDateEdit => this.dischargeDateEdit ??= this.View.FindViewById<TextInputEditText>(Resource.Id.oshc_discharge_date_edittext);

        public TextInputLayout MedicalConsultationLayout => this.medicalConsultationLayout ??= this.View.FindViewById<TextInputLayout>(Resource.Id.oshc_medical_consultation_layout);

        public TextInputEditText ConditionDescriptionEdit => this.conditionDescriptionEdit ??= this.View.FindViewById<TextInputEditText>(Resource.Id.oshc_medical_consultation_edittext);

        /// <summary>
        /// This view is looked up through the hosting Activity rather than the fragment's View, so
        /// the search covers the whole activity hierarchy.
        /// </summary>
        public TextView ActivityErrorText => this.activityErrorText ??= this.Activity.FindViewById<TextView>(Resource.Id.oshc_accident_type_validation_error);

        public TextInputLayout AccidentDescriptionLayout => this.accidentDescriptionLayout ??= this.View.FindViewById<TextInputLayout>(Resource.Id.oshc_accident_description_layout);

        public TextInputEditText AccidentDescriptionEdit => this.accidentDescriptionEdit ??= this.View.FindViewById<TextInputEditText>(Resource.Id.oshc_accident_description_EditText);

        public TextInputLayout HowToRecoverCostsLayout => this.howToRecoverCostsLayout ??= this.View.FindViewById<TextInputLayout>(Resource.Id.oshc_recover_costs_description_layout);

        public TextInputEditText HowToRecoverCostsEdit => this.howToRecoverCostsEdit ??= this.View.FindViewById<TextInputEditText>(Resource.Id.oshc_recover_costs_description_edittext);

        public BindableRadioGroup InpatientRadioGroup => this.inpatientRadioGroup ??= this.View.FindViewById<BindableRadioGroup>(Resource.Id.oshc_patient_of_hospital_radio_group);

        public BindableRadioGroup AccidentRadioGroup => this.accidentRadioGroup ??= this.View.FindViewById<BindableRadioGroup>(Resource.Id.oshc_from_accident_radio_group);

        public OptionRadioGroup RecoverFromOtherSourceRadioGroup => this.recoverFromOtherSourceRadioGroup ??= this.View.FindViewById<OptionRadioGroup>(Resource.Id.oshc_can_recover_costs_radio_group);

        public BindableRadioGroup MedicalConsultationRadioGroup => this.medicalConsultationRadioGroup ??= this.View.FindViewById<BindableRadioGroup>(Resource.Id.oshc_for_medical_consultation_radio_group);

        public Spinner AccidentTypeSpinner => this.accidentTypeSpinner ??= this.View.FindViewById<Spinner>(Resource.Id.oshc_accident_spinner);

        public LinearLayout AccidentSection => this.accidentSection ??= this.View.FindViewById<LinearLayout>(Resource.Id.oshc_from_accident_description_layout);

        public LinearLayout InpatientSection => this.inpatientSection ??= this.View.FindViewById<LinearLayout>(Resource.Id.oshc_hosipitalised_details_layout);

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="bundle">Bundle.</param>
        /// <returns>The view.</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle bundle)
        {
            this.ScreenName = StringTable2.Text046;
            // Inflating with a null root gives back a view that isn't attached yet, and its root
            // layout params aren't taken from the container; the fragment manager attaches it.
            return inflater.Inflate(Resource.Layout.OshcClaimDetailsStepFragment, null);
        }

        /// <summary>
        /// Fires when the activity is created.
        /// </summary>
        /// <param name="bundle">Bundle.</param>
        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
            // A non-null bundle means the fragment is being recreated. The claim flow is
            // reattached to the view model, scrolling is restored, and the saved member position
            // (or -1) is held until OnResume applies it.
            if (bundle != null)
            {
                this.ViewModel.ClaimFlow = this.ActiveFlow;
                this.RestoreScrollPosition(bundle);

                this.lastSelectedMemberIndex = bundle.GetInt(LastSelectedMemberKey, -1);
            }

            // The date fields take clicks but not focus, so a tap goes to the date picker attached
            // in OnResume and doesn't open keyboard editing.
            this.AdmissionDateEdit.Clickable = true;
            this.AdmissionDateEdit.Focusable = false;
            this.DischargeDateEdit.Clickable = true;
            this.DischargeDateEdit.Focusable = false;

            // This runs before the adapters below are built, so they are created over the lists as
            // the claim flow left them.
            this.ViewModel.LoadFromClaimFlow();

            // Puts a blank first entry into AccidentTypes so the spinner can show no choice, and
            // skips it when one is already there. For example, ["A","B"] becomes ["","A","B"], and
            // a later call sees "" at index 0 and adds nothing. An empty list stays empty.
            if (this.ViewModel.AccidentTypes.Count > 0 && this.ViewModel.AccidentTypes[0] != string.Empty)
            {
                this.ViewModel.AccidentTypes.Insert(0, string.Empty);
            }

            // The first lambda builds the closed spinner's view and the second builds each
            // drop-down row. A recycled convertView is reused, and a new row is inflated only when
            // none is passed. The parent is given only for layout params, with attachToRoot false.
            this.AccidentTypeSpinner.Adapter = BindingExtensions.BindItemsObservable(
                this.ViewModel.AccidentTypes,
                (pos, stringItem, convertView) =>
                {
                    if (convertView == null)
                    {
                        convertView = this.Activity.LayoutInflater.Inflate(Resource.Layout.BravavelSpinnerItem, (ViewGroup)this.View, false);
                    }

                    (convertView as TextView).Text = stringItem;
                    return convertView;
                },
                (pos, stringItem, convertView) =>
                {
                    if (convertView == null)
                    {
                        convertView = this.Activity.LayoutInflater.Inflate(Resource.Layout.BravavelDropDownItem, (ViewGroup)this.View, false);
                    }

                    (convertView as TextView).Text = stringItem;
                    return convertView;
                });

            // Builds the member spinner's adapter the same way, showing DisplayName. The drop-down
            // lambda uses a type pattern, so a row that isn't a TextView is returned with its text
            // unchanged.
            this.MembersSpinner.Adapter = BindingExtensions.BindItemsObservable(
                this.ViewModel.MembersIncludedInTheCover,
                (pos, memberItem, convertView) =>
                {
                    if (convertView == null)
                    {
                        convertView = this.Activity.LayoutInflater.Inflate(Resource.Layout.BravavelSpinnerItem, (ViewGroup)this.View, false);
                    }

                    (convertView as TextView).Text = memberItem.DisplayName;
                    return convertView;
                },
                (pos, memberItem, convertView) =>
                {
                    if (convertView == null)
                    {
                        convertView = this.Activity.LayoutInflater.Inflate(Resource.Layout.BravavelDropDownItem, (ViewGroup)this.View, false);
                    }

                    if (convertView is TextView textView)
                    {
                        textView.Text = memberItem.DisplayName;
                    }

                    return convertView;
                });

            // All three question error texts start hidden; OnFieldValidated makes them visible
            // when validation fails.
            this.HideErrorTexts();
        }

        /// <summary>
        /// Fires when state is saved.
        /// </summary>
        /// <param name="outState">OutState.</param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // Checking the backing fields rather than the properties means saving state never
            // calls FindViewById on a view that was never looked up or was already released.
            if (this.scrollView != null)
            {
                // Stored as an [x, y] pair, which RestoreScrollPosition reads back by index.
                outState.PutIntArray("scrollPosition", new int[] { this.ScrollContainer.ScrollX, this.ScrollContainer.ScrollY });
            }

            if (this.memberSpinner != null)
            {
                // The position reaches the spinner again through OnActivityCreated,
                // lastSelectedMemberIndex and then OnResume, after the adapter exists.
                outState.PutInt(LastSelectedMemberKey, this.MembersSpinner.SelectedItemPosition);
            }

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Restores the state of the view.
        /// </summary>
        /// <param name="savedInstanceState">State.</param>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            // On recreation this runs as well as the call in OnActivityCreated, so the same saved
            // offset can be applied twice.
            this.RestoreScrollPosition(savedInstanceState);
            base.OnViewStateRestored(savedInstanceState);
        }

        /// <summary>
        /// Restores the scroll position.
        /// </summary>
        /// <param name="savedInstanceState">Bundle.</param>
        private void RestoreScrollPosition(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                var scrollPosition = savedInstanceState.GetIntArray("scrollPosition");
                // The array is null when no scroll position was saved, for example when the scroll
                // view had never been looked up before the state was saved.
                if (scrollPosition != null && scrollPosition.Any())
                {
                    // SmoothScrollTo animates to the saved offset instead of jumping straight to
                    // it.
                    this.ScrollContainer.SmoothScrollTo(scrollPosition[0], scrollPosition[1]);
                }
            }
        }

        /// <summary>
        /// Fires when the fragment pauses
        /// </summary>
        public override void OnPause()
        {
            // Detaching here pairs with the attach in OnResume, so each resume starts from a
            // detached field and attaches only once.
            DatePickerBinding.DetachDatePicker(this.AdmissionDateEdit);
            DatePickerBinding.DetachDatePicker(this.DischargeDateEdit);
            base.OnPause();
        }

        /// <summary>
        /// Fires when the fragment is resumed.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // The getter lambda lets the binding read the view model's current admission date when
            // it needs it, not a value captured at resume time.
            DatePickerBinding.AttachDatePickerWithFormat(
                this.AdmissionDateEdit,
                () => this.ViewModel.AdmissionDate,
                DateFormat2.Full,
                false,
                DateTime.Now.Date,
                null);

            // Sets up the discharge field the same way, reading DischargeDate through its own
            // getter lambda.
            DatePickerBinding.AttachDatePickerWithFormat(
                this.DischargeDateEdit,
                () => this.ViewModel.DischargeDate,
                DateFormat2.Full,
                false,
                DateTime.Now.Date,
                null);

            // The saved member position is applied here because the adapter and bindings already
            // exist by now. It is reset to -1 so later resumes don't overwrite a choice the user
            // has made since.
            if (this.lastSelectedMemberIndex != -1)
            {
                this.MembersSpinner.SetSelection(this.lastSelectedMemberIndex);
                this.lastSelectedMemberIndex = -1;
            }
        }

        /// <summary>
        /// Release references to Android items
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            // Each spinner's adapter is cleared before the spinner is disposed. Every field is set
            // to null after disposal, so its property will look the view up again if it is read
            // later.
            if (this.memberSpinner != null)
            {
                this.memberSpinner.Adapter = null;
                this.memberSpinner.Dispose();
                this.memberSpinner = null;
            }

            if (this.accidentDescriptionLayout != null)
            {
                this.accidentDescriptionLayout.Dispose();
                this.accidentDescriptionLayout = null;
            }

            if (this.accidentDescriptionEdit != null)
            {
                this.accidentDescriptionEdit.Dispose();
                this.accidentDescriptionEdit = null;
            }

            if (this.admissionDateLayout != null)
            {
                this.admissionDateLayout.Dispose();
                this.admissionDateLayout = null;
            }

            if (this.dischargeDateLayout != null)
            {
                this.dischargeDateLayout.Dispose();
                this.dischargeDateLayout = null;
            }

            if (this.admissionDateEdit != null)
            {
                // The date picker is detached before the edit text is disposed, so the binding's
                // attachment is removed first. The same order is used for the discharge date
                // below.
                DatePickerBinding.DetachDatePicker(this.admissionDateEdit);
                this.admissionDateEdit.Dispose();
                this.admissionDateEdit = null;
            }

            if (this.dischargeDateEdit != null)
            {
                DatePickerBinding.DetachDatePicker(this.dischargeDateEdit);
                this.dischargeDateEdit.Dispose();
                this.dischargeDateEdit = null;
            }

            if (this.howToRecoverCostsLayout != null)
            {
                this.howToRecoverCostsLayout.Dispose();
                this.howToRecoverCostsLayout = null;
            }

            if (this.howToRecoverCostsEdit != null)
            {
                this.howToRecoverCostsEdit.Dispose();
                this.howToRecoverCostsEdit = null;
            }

            if (this.medicalConsultationLayout != null)
            {
                this.medicalConsultationLayout.Dispose();
                this.medicalConsultationLayout = null;
            }

            if (this.conditionDescriptionEdit != null)
            {
                this.conditionDescriptionEdit.Dispose();
                this.conditionDescriptionEdit = null;
            }

            if (this.recoverFromOtherSourceRadioGroup != null)
            {
                this.recoverFromOtherSourceRadioGroup.Dispose();
                this.recoverFromOtherSourceRadioGroup = null;
            }

            if (this.inpatientRadioGroup != null)
            {
                this.inpatientRadioGroup.Dispose();
                this.inpatientRadioGroup = null;
            }

            if (this.accidentRadioGroup != null)
            {
                this.accidentRadioGroup.Dispose();
                this.accidentRadioGroup = null;
            }

            if (this.medicalConsultationRadioGroup != null)
            {
                this.medicalConsultationRadioGroup.Dispose();
                this.medicalConsultationRadioGroup = null;
            }

            if (this.accidentTypeSpinner != null)
            {
                this.accidentTypeSpinner.Adapter = null;
                this.accidentTypeSpinner.Dispose();
                this.accidentTypeSpinner = null;
            }

            if (this.inpatientSection != null)
            {
                this.inpatientSection.Dispose();
                this.inpatientSection = null;
            }

            if (this.accidentSection != null)
            {
                this.accidentSection.Dispose();
                this.accidentSection = null;
            }

            if (this.scrollView != null)
            {
                this.scrollView.Dispose();
                this.scrollView = null;
            }

            // The base class's release runs after this fragment's own views have been released.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Attach bindings
        /// </summary>
        protected override void AttachBindings()
        {
            // The dates are shown as formatted text and parsed back through the same formatter and
            // format. A null date shows as an empty field.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.AdmissionDate, () => this.AdmissionDateEdit.Text, ListStyle.Fourth, null, null)
                    .ConvertSourceToTarget(this.FormatDateValue)
                    .ConvertTargetToSource(this.ParseDateValue));

            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.DischargeDate, () => this.DischargeDateEdit.Text, ListStyle.Fourth, null, null)
                    .ConvertSourceToTarget(this.FormatDateValue)
                    .ConvertTargetToSource(this.ParseDateValue));

            // These three text fields are bound directly to view-model strings, with no conversion
            // in either direction.
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.AccidentDescription, () => this.AccidentDescriptionEdit.Text, ListStyle.Fourth, null, null));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.HowToRecoverCostsDescription, () => this.HowToRecoverCostsEdit.Text, ListStyle.Fourth, null, null));
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.ConditionDescription, () => this.ConditionDescriptionEdit.Text, ListStyle.Fourth, null, null));

            // Maps the nullable IsAccident value to a checked radio id: false gives the No
            // button's id, true gives the Yes button's id, and null gives 0, which matches neither
            // button. In the other direction only the Yes id becomes true. Any other id, including
            // the No id, becomes false, so once the group reports a change the value is no longer
            // null.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsAccident, () => this.AccidentRadioGroup.CheckedId, ListStyle.Fourth, null, null)
                    .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(StringTable3.Get(2518))
                    .ConvertSourceToTarget(value =>
                    {
                        if (value.HasValue)
                        {
                            if (!value.Value)
                            {
                                return Resource.Id.oshc_from_accident_no_radio_button;
                            }
                            else
                            {
                                return Resource.Id.oshc_from_accident_yes_radio_button;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    })
                    .ConvertTargetToSource(value =>
                    {
                        return value == Resource.Id.oshc_from_accident_yes_radio_button;
                    }));

            // Same three-way mapping for IsInpatient: null gives 0, and only the Yes id maps back
            // to true.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsInpatient, () => this.InpatientRadioGroup.CheckedId, ListStyle.Fourth, null, null)
                    .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(StringTable3.Get(2518))
                    .ConvertSourceToTarget(value =>
                    {
                        if (value.HasValue)
                        {
                            if (!value.Value)
                            {
                                return Resource.Id.oshc_patient_of_hospital_no_radio_button;
                            }
                            else
                            {
                                return Resource.Id.oshc_patient_of_hospital_yes_radio_button;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    })
                    .ConvertTargetToSource(value =>
                    {
                        return value == Resource.Id.oshc_patient_of_hospital_yes_radio_button;
                    }));

            // Same mapping for IsMedicalConsultation; a No id or any other id maps back to false.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.IsMedicalConsultation, () => this.MedicalConsultationRadioGroup.CheckedId, ListStyle.Fourth, null, null)
                    .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(StringTable3.Get(2518))
                    .ConvertSourceToTarget(value =>
                    {
                        if (value.HasValue)
                        {
                            if (!value.Value)
                            {
                                return Resource.Id.oshc_for_medical_consultation_no_radio_button;
                            }
                            else
                            {
                                return Resource.Id.oshc_for_medical_consultation_yes_radio_button;
                            }
                        }
                        else
                        {
                            return 0;
                        }
                    })
                    .ConvertTargetToSource(value =>
                    {
                        return value == Resource.Id.oshc_for_medical_consultation_yes_radio_button;
                    }));

            // Yes maps to the Yes button and No maps to the No button. Every other value maps to
            // the don't-know button. In the other direction, any id that isn't the No or Yes
            // button, including the don't-know id, becomes NotSure.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.CanRecoverFromOtherSource, () => this.RecoverFromOtherSourceRadioGroup.CheckedId, ListStyle.Fourth, ThreeStateResponse.Yes, ThreeStateResponse.Yes)
                    .ObserveTargetEvent<RadioGroup.CheckedChangeEventArgs>(StringTable3.Get(2518))
                    .ConvertSourceToTarget(value =>
                    {
                        if (value != ThreeStateResponse.Yes)
                        {
                            if (value == ThreeStateResponse.No)
                            {
                                return Resource.Id.oshc_can_recover_costs_no_radio_button;
                            }
                            else
                            {
                                return Resource.Id.oshc_can_recover_costs_dont_know_radio_button;
                            }
                        }
                        else
                        {
                            return Resource.Id.oshc_can_recover_costs_yes_radio_button;
                        }
                    })
                    .ConvertTargetToSource(value =>
                    {
                        if (value == Resource.Id.oshc_can_recover_costs_no_radio_button)
                        {
                            return ThreeStateResponse.No;
                        }
                        else if (value == Resource.Id.oshc_can_recover_costs_yes_radio_button)
                        {
                            return ThreeStateResponse.Yes;
                        }
                        else
                        {
                            return ThreeStateResponse.NotSure;
                        }
                    }));

            // GetValueOrDefault treats null as false, so the accident section stays Gone, and out
            // of the layout, until IsAccident is true.
            this.RegisterBinding(
                BindingFactory.SetBinding(
                    this,
                    () => this.ViewModel.IsAccident,
                    () => this.AccidentSection.Visibility,
                    ListStyle.Third,
                    null,
                    null)
                .ConvertSourceToTarget(x => x.GetValueOrDefault() ? ViewStates.Visible : ViewStates.Gone));

            // The condition-description layout is shown only while IsMedicalConsultation is true;
            // null or false keeps it Gone.
            this.RegisterBinding(
                BindingFactory.SetBinding(
                    this,
                    () => this.ViewModel.IsMedicalConsultation,
                    () => this.MedicalConsultationLayout.Visibility,
                    ListStyle.Third,
                    null,
                    null)
                .ConvertSourceToTarget(x => x.GetValueOrDefault() ? ViewStates.Visible : ViewStates.Gone));

            // Only Yes shows the cost-recovery description; No and NotSure hide it.
            this.RegisterBinding(
                BindingFactory.SetBinding(
                    this,
                    () => this.ViewModel.CanRecoverFromOtherSource,
                    () => this.HowToRecoverCostsLayout.Visibility,
                    ListStyle.Third,
                    ThreeStateResponse.Yes,
                    ThreeStateResponse.Yes)
                .ConvertSourceToTarget(x => x == ThreeStateResponse.Yes ? ViewStates.Visible : ViewStates.Gone));

            // The hospital details section is shown only while IsInpatient is true.
            this.RegisterBinding(
                BindingFactory.SetBinding(
                    this,
                    () => this.ViewModel.IsInpatient,
                    () => this.InpatientSection.Visibility,
                    ListStyle.Third,
                    null,
                    null)
                .ConvertSourceToTarget(x => x.GetValueOrDefault() ? ViewStates.Visible : ViewStates.Gone));

            // Moves the spinner to the position of the view model's AccidentType in the same list
            // the adapter shows. An empty AccidentType finds the blank entry at index 0.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.AccidentType, ListStyle.First, null, null)
                    .WhenSourceChanges(() =>
                    {
                        this.AccidentTypeSpinner.SetSelection(this.ViewModel.AccidentTypes.IndexOf(this.ViewModel.AccidentType));
                    }));

            // When the user picks an item, the selected position is turned back into the string at
            // that index in AccidentTypes. Because the adapter is bound to this same list, the
            // indices match. With nothing selected the type is cleared to an empty string.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.AccidentTypeSpinner.SelectedItemPosition, ListStyle.First, 0, 0)
                    .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(2464))
                    .WhenSourceChanges(() =>
                    {
                        if (this.AccidentTypeSpinner.SelectedItem == null)
                        {
                            this.ViewModel.AccidentType = string.Empty;
                            return;
                        }

                        this.ViewModel.AccidentType = this.ViewModel.AccidentTypes[this.AccidentTypeSpinner.SelectedItemPosition];
                    }));

            // Moves the member spinner to the position of ClaimIsFor in MembersIncludedInTheCover.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.ViewModel.ClaimIsFor, ListStyle.First, null, null)
                    .WhenSourceChanges(() =>
                    {
                        this.MembersSpinner.SetSelection(this.ViewModel.MembersIncludedInTheCover.IndexOf(this.ViewModel.ClaimIsFor));
                    }));

            // A selected position is turned back into the member at that index. When nothing is
            // selected, the view model is asked to choose its default member instead of being left
            // unset.
            this.RegisterBinding(
                BindingFactory.SetBinding(this, () => this.MembersSpinner.SelectedItemPosition, ListStyle.First, 0, 0)
                    .ObserveSourceEvent<AdapterView.ItemSelectedEventArgs>(StringTable3.Get(2464))
                    .WhenSourceChanges(() =>
                    {
                        if (this.MembersSpinner.SelectedItem == null)
                        {
                            this.ViewModel.SelectDefaultClaimIsFor();
                            return;
                        }

                        this.ViewModel.ClaimIsFor = this.ViewModel.MembersIncludedInTheCover[this.MembersSpinner.SelectedItemPosition];
                    }));
        }

        /// <summary>
        /// Sends one validation result to the view that shows errors for that field, and the first
        /// matching name returns. Each error text is set to the message when the field is invalid
        /// and cleared to null when valid. ScrollWhenLaidOut gets the same view so it can bring
        /// that view into sight. A null field name is ignored.
        /// </summary>
        protected override void OnFieldValidated(string field, string message, bool shouldFocus, ref bool isValid)
        {
            if (field == null)
            {
                return;
            }

            // Some field keys come from the string table and some are string literals. Each key
            // picks one error view; the question-level text views also switch between Visible and
            // Gone.
            if (field == StringTable3.Get(2212))
            {
                this.SecondFieldErrorText.Text = isValid ? null : message;
                this.SecondFieldErrorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.SecondFieldErrorText);
                return;
            }

            if (field == StringTable3.Get(2271))
            {
                this.FirstFieldErrorText.Text = isValid ? null : message;
                this.FirstFieldErrorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.FirstFieldErrorText);
                return;
            }

            // The accident-type message is shown in the view looked up through the activity. Only
            // its text changes here; its visibility is not touched.
            if (field == "AccidentType")
            {
                this.ActivityErrorText.Text = isValid ? null : message;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.ActivityErrorText);
                // Focus moves to the spinner only when the field is invalid and the caller asked
                // for focus.
                if (!isValid && shouldFocus)
                {
                    this.AccidentTypeSpinner.RequestFocus();
                }

                return;
            }

            if (field == "AdmissionDate")
            {
                // Setting TextInputLayout.Error to null clears the layout's error state.
                this.AdmissionDateLayout.Error = isValid ? null : message;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.AdmissionDateLayout);
                return;
            }

            if (field == "DischargeDate")
            {
                this.DischargeDateLayout.Error = isValid ? null : message;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.DischargeDateLayout);
                return;
            }

            if (field == "ConditionDescription")
            {
                this.MedicalConsultationLayout.Error = isValid ? null : message;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.MedicalConsultationLayout);
                return;
            }

            if (field == StringTable3.Get(2225))
            {
                this.ThirdFieldErrorText.Text = isValid ? null : message;
                this.ThirdFieldErrorText.Visibility = isValid ? ViewStates.Gone : ViewStates.Visible;
                this.ScrollWhenLaidOut(isValid, shouldFocus, this.ThirdFieldErrorText);
                return;
            }

            // For the cost-recovery description only the layout's error text is set; this branch
            // makes no call to ScrollWhenLaidOut.
            if (field == StringTable3.Get(2136))
            {
                this.HowToRecoverCostsLayout.Error = isValid ? null : message;
            }
        }

        /// <summary>
        /// Hides the three question error texts that OnFieldValidated shows; it is called once,
        /// after the adapters are set up.
        /// </summary>
        private void HideErrorTexts()
        {
            this.FirstFieldErrorText.Visibility = ViewStates.Gone;
            this.SecondFieldErrorText.Visibility = ViewStates.Gone;
            this.ThirdFieldErrorText.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// A missing date becomes an empty string, so a cleared date shows as a blank field and not
        /// as text from the formatter.
        /// </summary>
        private string FormatDateValue(DateTime? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            return this.dateTimeFormatter.Value.FormatDate(value.Value, DateFormat2.Full);
        }

        /// <summary>
        /// Uses the same Full format as FormatDateValue, so text the binding wrote can be parsed
        /// back into a date. The result for other text depends on ToDateTime.
        /// </summary>
        private DateTime? ParseDateValue(string value)
        {
            return this.dateTimeFormatter.Value.ToDateTime(value, DateFormat2.Full);
        }
    }
}
