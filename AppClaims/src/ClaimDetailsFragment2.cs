/*
 * Shows the read-only review step of a claim form and fills it from a ClaimDetailsViewModel.
 * OnCreateView inflates the layout and caches each section's views in fields. OnActivityCreated
 * updates the view model from the active flow and sets up the treatment and attachment lists.
 * AttachBindings binds view-model properties to text and visibility, and hides sections whose Has
 * flags are false. The question rows are built in code whenever the Questions dictionary changes,
 * and ReleaseAndroidReferences disposes and nulls the cached views and both adapters.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.ConstraintLayout.Widget;
    using AndroidX.Core.Content;
    using AndroidX.RecyclerView.Widget;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
    using Google.Android.Material.TextField;
    using ViewGroup = Android.Views.ViewGroup;

    /// <summary>
    /// Form step whose ViewModel is a ClaimDetailsViewModel. Most fields below are views that
    /// OnCreateView finds once and ReleaseAndroidReferences disposes. Treat any of them as possibly
    /// null after release.
    /// </summary>
    public class ClaimDetailsFragment2 : FormStepFragment<ClaimDetailsViewModel>
    {
        /// <summary>
        /// Read once, when the type is first used, so every currency amount here uses the culture
        /// that was current then. For example, 12.5m with "C" under en-AU gives "$12.50". Later
        /// changes to CurrentCulture are not picked up.
        /// </summary>
        private static readonly CultureInfo cultureInfo = CultureInfo.CurrentCulture;

        /// <summary>
        /// The container is queried only when a treatment row with a date of treatment is first
        /// bound. Rows without dates never resolve the formatter.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());

        private TextView viewClaimHeaderMedicalProviderOrPrescription;

        private TextView viewClaimTextPrescription;

        private View viewClaimViewMedicalProvider;

        private TextView viewClaimTextMedicalProviderLabel;

        private TextView viewClaimTextMedicalProviderContent;

        private View viewClaimViewMedicalProviderContent;

        private TextView viewClaimTextProvider;

        private TextView viewClaimTextProviderContent;

        private ConstraintLayout viewClaimLayoutReferringProvider;

        private TextView viewClaimTextReferringProviderName;

        private TextView viewClaimTextReferringProviderAddress;

        private RecyclerView recyclerViewTreatments;

        private RecyclerView recyclerViewAttachments;

        private TextView textTotalCost;

        private TextView viewClaimAccountNameContent;

        private TextView viewClaimAccountNumberContent;

        private TextView viewClaimAccountBsbContent;

        private TextInputEditText emailTextInput;

        private TextInputLayout emailInput;

        private ConstraintLayout layoutProvider;

        private RelativeLayout layoutTreatment;

        private LinearLayout layoutQuestionsSection;

        private RelativeLayout layoutAttachments;

        private RelativeLayout layoutBankAccount;

        private ConstraintLayout layoutInpatient;

        private ConstraintLayout layoutThirdParty;

        private ConstraintLayout layoutQuestion;

        private View viewAccidentTypeLine;

        private View viewAccidentDetailsLine;

        private TextView textTreatedAsInpatient;

        private TextView textAccident;

        private TextView textAccidentTypeLabel;

        private TextView textAccidentType;

        private TextView textManagerDetailsLabel;

        private TextView textManagerDetails;

        private ConstraintLayout orthodonticsLayoutQuestion;

        private TextView textPaidInFull;

        private View viewPaidInFullLine;

        private TextView textFinalClaimLabel;

        private TextView textFinalClaim;

        private View viewFinalClaimLine;

        private TextView textFinalCostLabel;

        private TextView textFinalCost;

        /// <summary>
        /// Stays null when HasTreatments is false, or when the view model reports treatments but
        /// Treatments is null.
        /// </summary>
        private BindingRecyclerAdapter<TreatmentBase, ChoiceViewHolder> treatmentsAdapter;

        /// <summary>
        /// Set only when HasAttachments is true; otherwise it stays null and the attachments
        /// section is hidden.
        /// </summary>
        private BindingRecyclerAdapter<UploadItem, ChoiceViewHolder> attachmentsAdapter;

        public ClaimDetailsFragment2()
        {
        }

        /// <summary>
        /// Xamarin.Android uses this constructor to wrap an existing Java instance. The handle and
        /// ownership go straight to the base class.
        /// </summary>
        public ClaimDetailsFragment2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflates the review layout and stores each needed child view in a field, so the binding
        /// and release code can reach them later without repeated lookups.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text037;
            // With a null root, the layout's root parameters are not resolved against container
            // and the view is not attached here; the fragment framework attaches the returned
            // view.
            View view = inflater.Inflate(Resource.Layout.ClaimReviewStepFragment, null);
            // An id missing from the layout leaves its field null. Code further down that uses a
            // field without ?. relies on that id being present.
            viewClaimHeaderMedicalProviderOrPrescription = view?.FindViewById<TextView>(Resource.Id.prescription_source_label);
            viewClaimTextPrescription = view?.FindViewById<TextView>(Resource.Id.prescription_source_value);
            viewClaimViewMedicalProvider = view?.FindViewById<View>(Resource.Id.prescription_source_separator);
            viewClaimTextMedicalProviderLabel = view?.FindViewById<TextView>(Resource.Id.provider_name_label);
            viewClaimTextMedicalProviderContent = view?.FindViewById<TextView>(Resource.Id.provider_name_value);
            viewClaimViewMedicalProviderContent = view?.FindViewById<View>(Resource.Id.line1);
            viewClaimTextProvider = view?.FindViewById<TextView>(Resource.Id.provider_address_label);
            viewClaimTextProviderContent = view?.FindViewById<TextView>(Resource.Id.provider_address_value);
            viewClaimLayoutReferringProvider = view?.FindViewById<ConstraintLayout>(Resource.Id.referring_provider_container);
            viewClaimTextReferringProviderName = view?.FindViewById<TextView>(Resource.Id.referring_provider_name_value);
            viewClaimTextReferringProviderAddress = view?.FindViewById<TextView>(Resource.Id.referring_provider_address_value);
            viewClaimAccountNameContent = view?.FindViewById<TextView>(Resource.Id.account_name_value);
            viewClaimAccountNumberContent = view?.FindViewById<TextView>(Resource.Id.account_number_value);
            viewClaimAccountBsbContent = view?.FindViewById<TextView>(Resource.Id.bsb_value);
            emailTextInput = view?.FindViewById<TextInputEditText>(Resource.Id.contact_value);
            emailInput = view?.FindViewById<TextInputLayout>(Resource.Id.contact_layout);
            textTotalCost = view?.FindViewById<TextView>(Resource.Id.total_value);
            recyclerViewTreatments = view?.FindViewById<RecyclerView>(Resource.Id.treatment_list);
            recyclerViewAttachments = view?.FindViewById<RecyclerView>(Resource.Id.attachment_list);
            textTreatedAsInpatient = view?.FindViewById<TextView>(Resource.Id.inpatient_value);
            layoutInpatient = view?.FindViewById<ConstraintLayout>(Resource.Id.inpatient_container);
            layoutThirdParty = view?.FindViewById<ConstraintLayout>(Resource.Id.accident_container);
            layoutQuestion = view?.FindViewById<ConstraintLayout>(Resource.Id.questions_container);
            textAccident = view?.FindViewById<TextView>(Resource.Id.result_of_injury_value);
            textAccidentTypeLabel = view?.FindViewById<TextView>(Resource.Id.type_of_injury_header);
            textAccidentType = view?.FindViewById<TextView>(Resource.Id.type_of_injury_value);
            textManagerDetailsLabel = view?.FindViewById<TextView>(Resource.Id.third_party_manager_header);
            textManagerDetails = view?.FindViewById<TextView>(Resource.Id.third_party_manager_value);
            viewAccidentDetailsLine = view?.FindViewById<View>(Resource.Id.result_injury_separator);
            viewAccidentTypeLine = view?.FindViewById<View>(Resource.Id.type_of_injury_separator);
            layoutProvider = view?.FindViewById<ConstraintLayout>(Resource.Id.provider_container);
            layoutTreatment = view?.FindViewById<RelativeLayout>(Resource.Id.treatments_container);
            layoutQuestionsSection = view?.FindViewById<LinearLayout>(Resource.Id.claim_details_container);
            layoutAttachments = view?.FindViewById<RelativeLayout>(Resource.Id.attachments_container);
            layoutBankAccount = view?.FindViewById<RelativeLayout>(Resource.Id.bank_details_container);
            orthodonticsLayoutQuestion = view?.FindViewById<ConstraintLayout>(Resource.Id.orthodontic_treatment_details);
            textPaidInFull = view?.FindViewById<TextView>(Resource.Id.claim_paid_in_full_value);
            viewPaidInFullLine = view?.FindViewById<View>(Resource.Id.claim_paid_in_full_footer);
            textFinalClaimLabel = view?.FindViewById<TextView>(Resource.Id.final_claim_header);
            textFinalClaim = view?.FindViewById<TextView>(Resource.Id.final_claim_value);
            viewFinalClaimLine = view?.FindViewById<View>(Resource.Id.final_claim_footer);
            textFinalCostLabel = view?.FindViewById<TextView>(Resource.Id.total_cost_header);
            textFinalCost = view?.FindViewById<TextView>(Resource.Id.total_cost_value);
            return view;
        }

        /// <summary>
        /// Brings the view model up to date and wires the two lists. The lists are set up only when
        /// their Has flags are true; otherwise their whole sections are collapsed.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // After a restore, the view model can come back without a flow. Setting it from
            // ActiveFlow first means UpdateFromFlow below reads from the flow that is active now.
            if (savedInstanceState != null && ViewModel.ClaimFlow == null)
            {
                ViewModel.ClaimFlow = ActiveFlow;
            }

            // Runs before the Has checks below, so those checks read the view model after it has
            // been updated from the flow.
            ViewModel.UpdateFromFlow();

            if (ViewModel.HasTreatments)
            {
                // Each list gets a vertical LinearLayoutManager plus a divider between rows before
                // its adapter is set.
                recyclerViewTreatments.SetLayoutManager(new LinearLayoutManager(Activity));
                recyclerViewTreatments.AddItemDecoration(new ItemDivider(Activity));
                var treatments = ViewModel.Treatments;
                // Treatments is copied with ToList for the adapter. When it is null, the adapter
                // stays null and SetAdapter(null) leaves the list showing no rows.
                treatmentsAdapter = treatments == null
                    ? null
                    : BindingExtensions.BindRecyclerViewWithCount<TreatmentBase, ChoiceViewHolder>(treatments.ToList(), Resource.Layout.ClaimReviewStepTreatmentLayout, TreatmentViewHolder, null);
                recyclerViewTreatments.SetAdapter(treatmentsAdapter);
            }
            else
            {
                // Gone removes the whole treatments block from the layout, rather than leaving
                // empty space.
                layoutTreatment.Visibility = ViewStates.Gone;
            }

            if (ViewModel.HasAttachments)
            {
                recyclerViewAttachments.SetLayoutManager(new LinearLayoutManager(Activity));
                recyclerViewAttachments.AddItemDecoration(new ItemDivider(Activity));
                // Unlike treatments, Attachments is passed to the adapter as it stands, with no
                // null check or copy. Rows are filled by AttachmentViewHolder.
                attachmentsAdapter = BindingExtensions.BindRecyclerViewWithCount<UploadItem, ChoiceViewHolder>(ViewModel.Attachments, Resource.Layout.NonSwipableAttachmentItem, AttachmentViewHolder, null);
                recyclerViewAttachments.SetAdapter(attachmentsAdapter);
            }
            else
            {
                layoutAttachments.Visibility = ViewStates.Gone;
            }
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // The base class releases its own references first. Each field here is then disposed
            // and set to null, so later callbacks see null rather than a disposed wrapper.
            base.ReleaseAndroidReferences();

            // These are for Android to release unmanaged references
            viewClaimHeaderMedicalProviderOrPrescription?.Dispose();
            viewClaimHeaderMedicalProviderOrPrescription = null;
            viewClaimTextPrescription?.Dispose();
            viewClaimTextPrescription = null;
            viewClaimViewMedicalProvider?.Dispose();
            viewClaimViewMedicalProvider = null;
            viewClaimTextMedicalProviderLabel?.Dispose();
            viewClaimTextMedicalProviderLabel = null;
            viewClaimTextMedicalProviderContent?.Dispose();
            viewClaimTextMedicalProviderContent = null;
            viewClaimLayoutReferringProvider?.Dispose();
            viewClaimLayoutReferringProvider = null;
            viewClaimTextReferringProviderName?.Dispose();
            viewClaimTextReferringProviderName = null;
            viewClaimTextReferringProviderAddress?.Dispose();
            viewClaimTextReferringProviderAddress = null;
            viewClaimViewMedicalProviderContent?.Dispose();
            viewClaimViewMedicalProviderContent = null;
            viewClaimTextProvider?.Dispose();
            viewClaimTextProvider = null;
            viewClaimTextProviderContent?.Dispose();
            viewClaimTextProviderContent = null;
            textTotalCost?.Dispose();
            textTotalCost = null;
            viewClaimAccountNameContent?.Dispose();
            viewClaimAccountNameContent = null;
            viewClaimAccountNumberContent?.Dispose();
            viewClaimAccountNumberContent = null;
            viewClaimAccountBsbContent?.Dispose();
            viewClaimAccountBsbContent = null;
            emailTextInput?.Dispose();
            emailTextInput = null;
            emailInput?.Dispose();
            emailInput = null;

            layoutProvider?.Dispose();
            layoutProvider = null;
            layoutTreatment?.Dispose();
            layoutTreatment = null;
            layoutQuestionsSection?.Dispose();
            layoutQuestionsSection = null;
            layoutAttachments?.Dispose();
            layoutAttachments = null;
            layoutBankAccount?.Dispose();
            layoutBankAccount = null;
            layoutInpatient?.Dispose();
            layoutInpatient = null;
            layoutThirdParty?.Dispose();
            layoutThirdParty = null;
            layoutQuestion?.Dispose();
            layoutQuestion = null;
            viewAccidentTypeLine?.Dispose();
            viewAccidentTypeLine = null;
            viewAccidentDetailsLine?.Dispose();
            viewAccidentDetailsLine = null;
            textTreatedAsInpatient?.Dispose();
            textTreatedAsInpatient = null;
            textAccident?.Dispose();
            textAccident = null;
            textAccidentTypeLabel?.Dispose();
            textAccidentTypeLabel = null;
            textAccidentType?.Dispose();
            textAccidentType = null;
            textManagerDetailsLabel?.Dispose();
            textManagerDetailsLabel = null;
            textManagerDetails?.Dispose();
            textManagerDetails = null;

            orthodonticsLayoutQuestion?.Dispose();
            orthodonticsLayoutQuestion = null;
            textPaidInFull?.Dispose();
            textPaidInFull = null;
            viewPaidInFullLine?.Dispose();
            viewPaidInFullLine = null;
            textFinalClaimLabel?.Dispose();
            textFinalClaimLabel = null;
            textFinalClaim?.Dispose();
            textFinalClaim = null;
            viewFinalClaimLine?.Dispose();
            viewFinalClaimLine = null;
            textFinalCostLabel?.Dispose();
            textFinalCostLabel = null;
            textFinalCost?.Dispose();
            textFinalCost = null;

            // Each RecyclerView is detached from its adapter before the views and adapters are
            // disposed. The Java view then no longer points at an adapter whose wrapper is about
            // to be released.
            if (recyclerViewTreatments != null)
            {
                recyclerViewTreatments.SetAdapter(null);
            }

            recyclerViewTreatments?.Dispose();
            recyclerViewTreatments = null;

            if (recyclerViewAttachments != null)
            {
                recyclerViewAttachments.SetAdapter(null);
            }

            recyclerViewAttachments?.Dispose();
            recyclerViewAttachments = null;

            // The adapters are disposed last, after both RecyclerViews have dropped them.
            // Disposing null adapters is skipped by ?.
            treatmentsAdapter?.Dispose();
            treatmentsAdapter = null;
            attachmentsAdapter?.Dispose();
            attachmentsAdapter = null;
        }

        /// <summary>
        /// Registers the bindings between view-model properties and view properties, converting
        /// values with ConvertSourceTo where needed. The Has flags are read only once, here: a
        /// section whose flag is false gets no bindings and is hidden directly.
        /// </summary>
        protected override void AttachBindings()
        {
            if (ViewModel.HasProvider)
            {
                // PrescriptionSource drives the prescription header and value: both are Gone when
                // the source is null or empty.
                RegisterBinding(BindingFactory.Create<string, ViewStates>(this, () => ViewModel.PrescriptionSource, () => viewClaimHeaderMedicalProviderOrPrescription.Visibility, ListStyle.Third, null, null).ConvertSourceTo(source => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(source))));
                RegisterBinding(BindingFactory.Create<string, ViewStates>(this, () => ViewModel.PrescriptionSource, () => viewClaimTextPrescription.Visibility, ListStyle.Third, null, null).ConvertSourceTo(source => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(source))));
                // The separator is Gone both for an empty source and when the source equals string
                // resource 2131953225.
                RegisterBinding(BindingFactory.Create<string, ViewStates>(this, () => ViewModel.PrescriptionSource, () => viewClaimViewMedicalProvider.Visibility, ListStyle.Third, null, null).ConvertSourceTo(source => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(source) || source.Equals(GetString(2131953225)))));
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.PrescriptionSource, () => viewClaimTextPrescription.Text, ListStyle.Third, null, null));
                // The converter ignores its input, so this label always reads resource 2131953220,
                // whatever PrescriptionSource holds.
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.PrescriptionSource, () => viewClaimTextProvider.Text, ListStyle.Third, null, null).ConvertSourceTo(source => GetString(2131953220)));
                // The medical provider label, name and separator are hidden only when the source
                // equals resource 2131953225. A null source keeps all three visible.
                RegisterBinding(BindingFactory.Create<string, ViewStates>(this, () => ViewModel.PrescriptionSource, () => viewClaimTextMedicalProviderLabel.Visibility, ListStyle.Third, null, null).ConvertSourceTo(source => source == null || !source.Equals(GetString(2131953225)) ? ViewStates.Visible : ViewStates.Gone));
                RegisterBinding(BindingFactory.Create<string, ViewStates>(this, () => ViewModel.PrescriptionSource, () => viewClaimTextMedicalProviderContent.Visibility, ListStyle.Third, null, null).ConvertSourceTo(source => source == null || !source.Equals(GetString(2131953225)) ? ViewStates.Visible : ViewStates.Gone));
                RegisterBinding(BindingFactory.Create<string, ViewStates>(this, () => ViewModel.PrescriptionSource, () => viewClaimViewMedicalProviderContent.Visibility, ListStyle.Third, null, null).ConvertSourceTo(source => source == null || !source.Equals(GetString(2131953225)) ? ViewStates.Visible : ViewStates.Gone));
                // The label reads resource 2131951965 for a null or empty source, and resource
                // 2131953223 for any other source.
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.PrescriptionSource, () => viewClaimTextMedicalProviderLabel.Text, ListStyle.Third, null, null).ConvertSourceTo(source => GetString(string.IsNullOrEmpty(source) ? 2131951965 : 2131953223)));
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.ProviderName, () => viewClaimTextMedicalProviderContent.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.ProviderAddress, () => viewClaimTextProviderContent.Text, ListStyle.Third, null, null));
            }
            else
            {
                // Without a provider, none of the provider bindings above are registered and the
                // provider block is collapsed.
                layoutProvider.Visibility = ViewStates.Gone;
            }

            // The referral block is shown only while IsReferralRequired is true. Its name and
            // address are bound regardless, so they are filled even while the block is hidden.
            RegisterBinding(BindingFactory.Create<bool, ViewStates>(this, () => ViewModel.IsReferralRequired, () => viewClaimLayoutReferringProvider.Visibility, ListStyle.Third, false, false).ConvertSourceTo(arg => arg ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.ReferringProviderName, () => viewClaimTextReferringProviderName.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.ReferringProviderAddress, () => viewClaimTextReferringProviderAddress.Text, ListStyle.Third, null, null));

            // Account name, number and BSB are bound only when the claim has a bank account;
            // otherwise the bank block is collapsed.
            if (ViewModel.HasBankAccount)
            {
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.AccountName, () => viewClaimAccountNameContent.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.AccountNumber, () => viewClaimAccountNumberContent.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.AccountBsb, () => viewClaimAccountBsbContent.Text, ListStyle.Third, null, null));
            }
            else
            {
                layoutBankAccount.Visibility = ViewStates.Gone;
            }

            // The email field is bound whatever the flags, because OnFieldValidated shows its
            // validation error.
            RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.EmailAddress, () => emailTextInput.Text, ListStyle.Fourth, null, null));

            if (ViewModel.HasTreatments)
            {
                // TotalCost is bound only when treatments exist and is formatted with the cached
                // culture. For example, 80m becomes "$80.00" under en-AU.
                RegisterBinding(BindingFactory.Create<decimal, string>(this, () => ViewModel.TotalCost, () => textTotalCost.Text, ListStyle.Third, decimal.Zero, decimal.Zero).ConvertSourceTo(arg => arg.ToString("C", cultureInfo)));
            }

            // The whole questions section is hidden only when all three flags are false. Otherwise
            // each sub-block below is hidden according to its own flag.
            if (!ViewModel.HasHospital && !ViewModel.HasThirdParty && !ViewModel.HasQuestions)
            {
                layoutQuestionsSection.Visibility = ViewStates.Gone;
            }
            else
            {
                if (ViewModel.HasHospital)
                {
                    // Shows resource 2131953610 when TreatedAsInpatient is true and 2131952858
                    // when false, the same pair YesNoText uses.
                    RegisterBinding(BindingFactory.Create<bool, string>(this, () => ViewModel.TreatedAsInpatient, () => textTreatedAsInpatient.Text, ListStyle.Third, false, false).ConvertSourceTo(arg => GetString(arg ? 2131953610 : 2131952858)));
                }
                else
                {
                    layoutInpatient.Visibility = ViewStates.Gone;
                }

                if (ViewModel.HasThirdParty)
                {
                    // The accident answer is resource 2131953610 whenever any AccidentType is set
                    // and 2131952858 when it is null. The specific type text comes from
                    // AccidentTypeXml.
                    RegisterBinding(BindingFactory.Create<AccidentType?, string>(this, () => ViewModel.AccidentType, () => textAccident.Text, ListStyle.Third, null, null).ConvertSourceTo(arg => GetString(arg.HasValue ? 2131953610 : 2131952858)));
                    RegisterBinding(BindingFactory.Create<AccidentType?, string>(this, () => ViewModel.AccidentType, () => textAccidentType.Text, ListStyle.Third, null, null).ConvertSourceTo(AccidentTypeXml));
                    // Manager details are trimmed of surrounding whitespace. A null value passes
                    // through as null.
                    RegisterBinding(BindingFactory.Create<string, string>(this, () => ViewModel.ManagerDetails, () => textManagerDetails.Text, ListStyle.Third, null, null).ConvertSourceTo(arg => arg?.Trim()));
                    // These six bindings show the type and manager rows, with their separators,
                    // only while an AccidentType is set. A null type collapses all of them
                    // together.
                    RegisterBinding(BindingFactory.Create<AccidentType?, ViewStates>(this, () => ViewModel.AccidentType, () => textAccidentTypeLabel.Visibility, ListStyle.Third, null, null).ConvertSourceTo(arg => arg.HasValue ? ViewStates.Visible : ViewStates.Gone));
                    RegisterBinding(BindingFactory.Create<AccidentType?, ViewStates>(this, () => ViewModel.AccidentType, () => textAccidentType.Visibility, ListStyle.Third, null, null).ConvertSourceTo(arg => arg.HasValue ? ViewStates.Visible : ViewStates.Gone));
                    RegisterBinding(BindingFactory.Create<AccidentType?, ViewStates>(this, () => ViewModel.AccidentType, () => textManagerDetailsLabel.Visibility, ListStyle.Third, null, null).ConvertSourceTo(arg => arg.HasValue ? ViewStates.Visible : ViewStates.Gone));
                    RegisterBinding(BindingFactory.Create<AccidentType?, ViewStates>(this, () => ViewModel.AccidentType, () => textManagerDetails.Visibility, ListStyle.Third, null, null).ConvertSourceTo(arg => arg.HasValue ? ViewStates.Visible : ViewStates.Gone));
                    RegisterBinding(BindingFactory.Create<AccidentType?, ViewStates>(this, () => ViewModel.AccidentType, () => viewAccidentDetailsLine.Visibility, ListStyle.Third, null, null).ConvertSourceTo(arg => arg.HasValue ? ViewStates.Visible : ViewStates.Gone));
                    RegisterBinding(BindingFactory.Create<AccidentType?, ViewStates>(this, () => ViewModel.AccidentType, () => viewAccidentTypeLine.Visibility, ListStyle.Third, null, null).ConvertSourceTo(arg => arg.HasValue ? ViewStates.Visible : ViewStates.Gone));
                }
                else
                {
                    layoutThirdParty.Visibility = ViewStates.Gone;
                }
            }

            // Each change of the Questions dictionary calls CreateLayoutForQuestion, which
            // rebuilds the question rows in layoutQuestion from scratch.
            if (ViewModel.HasQuestions)
            {
                RegisterBinding(BindingExtensions.BindProperty<IDictionary<string, string>>(this, () => ViewModel.Questions, ListStyle.First, null, null).WhenSourceChanges(() => CreateLayoutForQuestion()));
            }

            // With neither provider nor treatments, the shared header is hidden. It is looked up
            // through the fragment's root View, which is checked for null along with the header
            // itself.
            if (!ViewModel.HasProvider && !ViewModel.HasTreatments)
            {
                TextView viewClaimTextTreatmentHeader = View?.FindViewById<TextView>(Resource.Id.headerProviderDetails);
                if (viewClaimTextTreatmentHeader != null)
                {
                    viewClaimTextTreatmentHeader.Visibility = ViewStates.Gone;
                }
            }

            // Paid-in-full and final-claim answers become yes/no text through YesNoText. A null
            // answer shows empty text.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool?, string>(this, () => ViewModel.HasPaidInFull, () => textPaidInFull.Text, ListStyle.First, null, null).ConvertSourceTo(YesNoText));

            RegisterBinding(BindingExtensions.BindPropertyPair<bool?, string>(this, () => ViewModel.IsThisFinalClaim, () => textFinalClaim.Text, ListStyle.First, null, null).ConvertSourceTo(YesNoText));

            // A null FinalCost shows empty text; a value is formatted by ToCurrencyText.
            RegisterBinding(BindingExtensions.BindPropertyPair<decimal?, string>(this, () => ViewModel.FinalCost, () => textFinalCost.Text, ListStyle.First, null, null).ConvertSourceTo(arg => arg.HasValue ? arg.Value.ToCurrencyText() : string.Empty));

            // The orthodontic details block is collapsed whenever ShowOrthodonticQuestions is
            // false.
            RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => ViewModel.ShowOrthodonticQuestions, () => orthodonticsLayoutQuestion.Visibility, ListStyle.First, false, false).ConvertSourceTo(arg => ViewStateExtensions.ToGoneIfFalse(arg)));

            // Both answers feed HandleMarkBillComplete, so a change to either one recomputes the
            // visibility of all six dependent views.
            RegisterBinding(BindingExtensions.BindProperty<bool?>(this, () => ViewModel.HasPaidInFull, ListStyle.First, null, null).WhenSourceChanges(HandleMarkBillComplete));
            RegisterBinding(BindingExtensions.BindProperty<bool?>(this, () => ViewModel.IsThisFinalClaim, ListStyle.First, null, null).WhenSourceChanges(HandleMarkBillComplete));
        }

        /// <summary>
        /// Only the field whose name equals StringTable3.Lookup(2107) affects this step. Its error
        /// is shown on emailInput, or cleared when the field is valid, and ScrollWhenLaidOut
        /// receives the result together with the email input. The method returns early when
        /// emailInput is null, as it is after ReleaseAndroidReferences.
        /// </summary>
        protected override void OnFieldValidated(string propertyName, string error, bool validationChecked, ref bool isValid)
        {
            if (emailInput == null)
            {
                return;
            }

            if (propertyName == StringTable3.Lookup(2107))
            {
                emailInput.Error = isValid ? null : error;
                ScrollWhenLaidOut(isValid, validationChecked, emailTextInput);
            }
        }

        /// <summary>
        /// Builds one row per Questions entry inside layoutQuestion, with the question on the left,
        /// the answer on the right and a separator line below. Views are added first, then
        /// positioned with a ConstraintSet cloned from the filled layout.
        /// </summary>
        private void CreateLayoutForQuestion()
        {
            // Clearing first means each call rebuilds the rows from scratch instead of adding to
            // the rows from an earlier call.
            layoutQuestion.RemoveAllViews();

            // The padding, margin and line height are read once from dimension resources and
            // shared by every row.
            int padding = Resources.GetDimensionPixelSize(2131165445);
            int paddingEnd = Resources.GetDimensionPixelSize(2131165446);
            int topMargin = Resources.GetDimensionPixelSize(2131166209);
            int lineHeight = Resources.GetDimensionPixelSize(2131165423);

            foreach (var question in ViewModel.Questions)
            {
                // Each view gets a generated id, because the barrier and the ConstraintSet refer
                // to views only by id.
                TextView questionTextView = new TextView(new Android.Views.ContextThemeWrapper(Context, 2132017568), null, 0)
                {
                    Id = Android.Views.View.GenerateViewId(),
                    Text = question.Key
                };
                questionTextView.SetPadding(padding, 0, paddingEnd, 0);
                questionTextView.Gravity = GravityFlags.Start;

                // A width of 0 inside a ConstraintLayout means match constraints, so the width
                // comes from the start and end connections made later.
                ConstraintLayout.LayoutParams questionLayoutParams = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                questionLayoutParams.TopMargin = topMargin;
                questionTextView.LayoutParameters = questionLayoutParams;

                TextView answerTextView = new TextView(new Android.Views.ContextThemeWrapper(Context, 2132017584), null, 0)
                {
                    Id = Android.Views.View.GenerateViewId(),
                    Text = question.Value
                };

                // Barrier type 3 is Barrier.BOTTOM. The barrier sits below whichever of the answer
                // or question text is taller, so the separator clears both.
                Barrier barrier = new Barrier(Activity)
                {
                    Id = Android.Views.View.GenerateViewId()
                };
                ConstraintLayout.LayoutParams barrierLayoutParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                barrier.Type = 3;
                barrier.SetReferencedIds(new[] { answerTextView.Id, questionTextView.Id });

                answerTextView.SetPadding(padding, 0, paddingEnd, 0);
                answerTextView.Gravity = GravityFlags.Start;

                ConstraintLayout.LayoutParams answerLayoutParams = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                answerTextView.LayoutParameters = answerLayoutParams;

                Android.Views.View lineView = new Android.Views.View(new Android.Views.ContextThemeWrapper(Context, 2132017502), null, 0)
                {
                    Id = Android.Views.View.GenerateViewId()
                };

                // Falls back to the application context when the fragment has no Activity, so the
                // line colour can still be resolved.
                Android.Content.Context colorContext = Activity;
                if (colorContext == null)
                {
                    colorContext = Android.App.Application.Context;
                }

                var lineColor = new Android.Graphics.Color(ContextCompat.GetColor(colorContext, 2131099742));
                lineView.SetBackgroundColor(lineColor);
                ConstraintLayout.LayoutParams lineLayoutParams = new ConstraintLayout.LayoutParams(0, lineHeight);
                lineView.LayoutParameters = lineLayoutParams;

                // The order of these four AddView calls is the order the second loop reads back by
                // index: barrier, question, answer, line. With two questions, the children sit at
                // indices 0–3 and 4–7.
                layoutQuestion.AddView(barrier, barrierLayoutParams);
                layoutQuestion.AddView(questionTextView);
                layoutQuestion.AddView(answerTextView);
                layoutQuestion.AddView(lineView);
            }

            // lastViewId holds the previous row's line id, so each new question can be placed
            // below it.
            var constraint = new ConstraintSet();
            var lastViewId = 0;

            // The clone is taken after all views are added, so the set contains every new child
            // before the connections are made.
            constraint.Clone(layoutQuestion);
            var id = Android.Views.View.GenerateViewId();
            // Orientation 1 declares a vertical guideline, placed at 40% of the layout width.
            // Questions end at it and answers start at it.
            constraint.Create(id, 1);
            constraint.SetGuidelinePercent(id, .4f);

            int childIndex = 0;
            // Walks the children in groups of four, matching the order they were added. A group
            // with any missing child is skipped without connections.
            for (int i = 0; i < ViewModel.Questions.Count; i++)
            {
                var barrierView = layoutQuestion.GetChildAt(childIndex++);
                var questionView = layoutQuestion.GetChildAt(childIndex++);
                var answerView = layoutQuestion.GetChildAt(childIndex++);
                var lineView = layoutQuestion.GetChildAt(childIndex++);
                if (barrierView == null || questionView == null || answerView == null || lineView == null)
                {
                    continue;
                }

                // ConstraintSet side codes here are 3 top, 4 bottom, 6 start and 7 end, and 0 is
                // the parent. The question spans from the parent start to the guideline.
                constraint.Connect(questionView.Id, 6, 0, 6);
                constraint.Connect(questionView.Id, 7, id, 6);
                // The answer's top is aligned with the question's top, and the answer fills the
                // space from the guideline to the parent end.
                constraint.Connect(answerView.Id, 3, questionView.Id, 3);
                constraint.Connect(answerView.Id, 6, id, 7);
                constraint.Connect(answerView.Id, 7, 0, 7);
                // The line spans the parent inset by padding and paddingEnd, and sits padding
                // below the barrier, under the taller of the two texts.
                constraint.Connect(lineView.Id, 6, 0, 6, padding);
                constraint.Connect(lineView.Id, 7, 0, 7, paddingEnd);
                constraint.Connect(lineView.Id, 3, barrierView.Id, 4, padding);

                // The first row is pinned to the parent top. Each later row starts padding below
                // the previous row's line.
                if (i == 0)
                {
                    constraint.Connect(questionView.Id, 3, 0, 3);
                }
                else
                {
                    constraint.Connect(questionView.Id, 3, lastViewId, 4, padding);
                }

                lastViewId = lineView.Id;
            }

            // Applies all the connections at once to the children of layoutQuestion.
            constraint.ApplyTo(layoutQuestion);

            // After the loop, lastViewId is the final row's line. Hiding it leaves no separator
            // under the last question.
            var deleteLine = layoutQuestion?.FindViewById(lastViewId);
            if (deleteLine != null)
            {
                deleteLine.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Picks the row binder by the item's runtime type. Any other TreatmentBase subtype leaves
        /// the row's views as they are.
        /// </summary>
        private void TreatmentViewHolder(ChoiceViewHolder holder, TreatmentBase claimTreatment, int adapterPosition)
        {
            if (claimTreatment is ClaimItemViewModel2 claimTreatmentEntry)
            {
                TreatmentViewHolder(holder, claimTreatmentEntry);
            }
            else if (claimTreatment is TreatmentItem3 claimTreatmentAssessment)
            {
                TreatmentViewHolder(holder, claimTreatmentAssessment);
            }
            else if (claimTreatment is ProcedureLine claimTreatmentReassessment)
            {
                TreatmentViewHolder(holder, claimTreatmentReassessment);
            }
        }

        /// <summary>
        /// Fills a row for a ClaimItemViewModel2 with the item text, the patient and date line, the
        /// cost, and a Medicare benefit line that is shown only for domestic medical claims.
        /// </summary>
        private void TreatmentViewHolder(ChoiceViewHolder claimTreatmentViewHolderClass, ClaimItemViewModel2 claimTreatmentEntry)
        {
            var viewClaimItemNumber = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_desc);
            var viewClaimItemPatientAndDate = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_date);
            var viewClaimItemCost = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_cost);
            var viewClaimItemMedicareBenefit = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_medicare_benefit);

            if (claimTreatmentEntry.ClaimItem != null && !string.IsNullOrEmpty(claimTreatmentEntry.ClaimItem.ItemNumber))
            {
                // With NumberOfPatients 2, the text is DisplayText, then
                // StringTable3.Lookup(2102), then "2". The ItemName is appended after " X ".
                // Without a patient count, only DisplayText is used before " X ".
                var itemLineNumberByNumberPatients = claimTreatmentEntry.NumberOfPatients.HasValue
                    ? string.Concat(claimTreatmentEntry.DisplayText, StringTable3.Lookup(2102), claimTreatmentEntry.NumberOfPatients.ToString())
                    : claimTreatmentEntry.DisplayText;

                viewClaimItemNumber.Text = $"{itemLineNumberByNumberPatients} X {claimTreatmentEntry.ClaimItem.ItemName}";
            }
            else
            {
                // A missing ClaimItem or empty ItemNumber clears the description, so a reused row
                // does not keep an earlier item's text.
                viewClaimItemNumber.Text = string.Empty;
            }

            var member = claimTreatmentEntry.Member;

            // A missing member or display name becomes empty, so the format below never receives
            // null.
            string memberName = member?.DisplayName;
            if (memberName == null)
            {
                memberName = string.Empty;
            }

            // A missing date becomes empty text; otherwise the lazily resolved formatter renders
            // it in the short format.
            string dateOfTreatment = claimTreatmentEntry.DateOfTreatment.HasValue
                    ? dateFormatter.Value.FormatDate(claimTreatmentEntry.DateOfTreatment.Value, DateFormat2.Short)
                    : string.Empty;

            // The format string from resource 2131951952 receives the member name as argument 0
            // and the date as argument 1.
            viewClaimItemPatientAndDate.Text = string.Format(GetString(2131951952), memberName, dateOfTreatment);

            viewClaimItemCost.Text = claimTreatmentEntry.Cost.ToString("C", cultureInfo);
            // Visibility follows IsDomesticMedical on the screen's view model, not on the item.
            viewClaimItemMedicareBenefit.Visibility = ViewModel.IsDomesticMedical ? ViewStates.Visible : ViewStates.Gone;
            // A null MedicareBenefit leaves only the resource 2131951873 label followed by ": ".
            viewClaimItemMedicareBenefit.Text = $"{GetString(2131951873)}: {claimTreatmentEntry.MedicareBenefit?.ToString("C", cultureInfo)}";
        }

        /// <summary>
        /// Fills a row for a TreatmentItem3. The description is shown only when Item is set, and
        /// there is no Medicare line.
        /// </summary>
        private void TreatmentViewHolder(ChoiceViewHolder claimTreatmentViewHolderClass, TreatmentItem3 claimTreatmentAssessment)
        {
            var viewClaimItemNumber = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_desc);
            var viewClaimItemPatientAndDate = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_date);
            var viewClaimItemCost = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_cost);

            viewClaimItemNumber.Text = claimTreatmentAssessment.Item != null ? claimTreatmentAssessment.DisplayText : string.Empty;

            var member = claimTreatmentAssessment.Member;
            string memberName = member?.DisplayName;
            if (memberName == null)
            {
                memberName = string.Empty;
            }

            string dateOfTreatment = claimTreatmentAssessment.DateOfTreatment.HasValue
                    ? dateFormatter.Value.FormatDate(claimTreatmentAssessment.DateOfTreatment.Value, DateFormat2.Short)
                    : string.Empty;

            string detailsString = string.Format(GetString(2131951952), memberName, dateOfTreatment);

            // For a ToothItemRecord, a non-empty ItemMessage is added on a new line below the
            // patient and date.
            if (claimTreatmentAssessment is ToothItemRecord claimPharmacy)
            {
                if (!string.IsNullOrEmpty(claimPharmacy.ItemMessage))
                {
                    detailsString = $"{detailsString}\n{claimPharmacy.ItemMessage}";
                }
            }

            viewClaimItemPatientAndDate.Text = detailsString;

            viewClaimItemCost.Text = claimTreatmentAssessment.Cost.ToString("C", cultureInfo);
        }

        /// <summary>
        /// Fills a row for a ProcedureLine with the same description, patient and date, and cost
        /// rules as TreatmentItem3, without any extra message.
        /// </summary>
        private void TreatmentViewHolder(ChoiceViewHolder claimTreatmentViewHolderClass, ProcedureLine claimTreatmentReassessment)
        {
            var viewClaimItemNumber = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_desc);
            var viewClaimItemPatientAndDate = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_date);
            var viewClaimItemCost = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.claim_treatment_cost);

            viewClaimItemNumber.Text = claimTreatmentReassessment.Item != null ? claimTreatmentReassessment.DisplayText : string.Empty;

            var member = claimTreatmentReassessment.Member;
            string memberName = member?.DisplayName;
            if (memberName == null)
            {
                memberName = string.Empty;
            }

            string dateOfTreatment = claimTreatmentReassessment.DateOfTreatment.HasValue
                    ? dateFormatter.Value.FormatDate(claimTreatmentReassessment.DateOfTreatment.Value, DateFormat2.Short)
                    : string.Empty;

            viewClaimItemPatientAndDate.Text = string.Format(GetString(2131951952), memberName, dateOfTreatment);
            viewClaimItemCost.Text = claimTreatmentReassessment.Cost.ToString("C", cultureInfo);
        }

        /// <summary>
        /// Shows an attachment's name, with a PDF icon or an image icon. Holders that are not
        /// ChoiceViewHolder are left unchanged.
        /// </summary>
        private void AttachmentViewHolder(RecyclerView.ViewHolder viewHolder, UploadItem attachment, int adapterPosition)
        {
            var claimTreatmentViewHolderClass = viewHolder as ChoiceViewHolder;
            if (claimTreatmentViewHolderClass == null)
            {
                return;
            }

            TextView textViewFileName = claimTreatmentViewHolderClass.FindCachedView<TextView>(Resource.Id.item_text);
            ImageView imageViewFile = claimTreatmentViewHolderClass.FindCachedView<ImageView>(Resource.Id.upload_icon);

            textViewFileName.Text = attachment.DisplayName;

            // The comparison is case-sensitive, so "scan.pdf" gets the PDF icon while "scan.PDF"
            // gets the image icon.
            int icon = attachment.Path.EndsWith(".pdf") ? Resource.Drawable.ic_pdf : Resource.Drawable.ic_image2;

            imageViewFile.SetImageResource(icon);
        }

        /// <summary>
        /// Maps a tri-state answer to text: null gives empty text, true gives resource 2131953610
        /// and false gives resource 2131952858.
        /// </summary>
        private string YesNoText(bool? answer)
        {
            if (!answer.HasValue)
            {
                return string.Empty;
            }

            return GetString(answer.Value ? 2131953610 : 2131952858);
        }

        /// <summary>
        /// Maps an AccidentType to a string resource, and a null type to empty text.
        /// </summary>
        private string AccidentTypeXml(AccidentType? accident)
        {
            if (!accident.HasValue)
            {
                return string.Empty;
            }

            int message;

            switch (accident.Value)
            {
                case AccidentType.CommonLaw:
                    message = 2131951649;
                    break;
                case AccidentType.CompulsoryThirdParty:
                    message = 2131951648;
                    break;
                case AccidentType.MedicalNegligence:
                    message = 2131951650;
                    break;
                case AccidentType.PublicLiability:
                    message = 2131951652;
                    break;
                case AccidentType.WorkCover:
                    message = 2131951654;
                    break;
                // Any AccidentType value not listed above falls back to resource 2131951651.
                default:
                    message = 2131951651;
                    break;
            }

            return GetString(message);
        }

        /// <summary>
        /// Shows the final-claim question only when the bill was not paid in full, and the final
        /// cost only when, in addition, this is the final claim.
        /// </summary>
        private void HandleMarkBillComplete()
        {
            // A null HasPaidInFull counts as paid, so the follow-up rows stay hidden. For example:
            // HasPaidInFull false with IsThisFinalClaim true shows all six views; false with null
            // shows only the first three; true hides all six.
            var isHasPaidInFullVisibility = !ViewModel.HasPaidInFull.GetValueOrDefault(true);
            var isThisIsFinalClaimVisibility = isHasPaidInFullVisibility && ViewModel.IsThisFinalClaim.GetValueOrDefault();

            viewPaidInFullLine.Visibility = ViewStateExtensions.ToGoneIfFalse(isHasPaidInFullVisibility);
            textFinalClaimLabel.Visibility = ViewStateExtensions.ToGoneIfFalse(isHasPaidInFullVisibility);
            textFinalClaim.Visibility = ViewStateExtensions.ToGoneIfFalse(isHasPaidInFullVisibility);
            viewFinalClaimLine.Visibility = ViewStateExtensions.ToGoneIfFalse(isThisIsFinalClaimVisibility);
            textFinalCostLabel.Visibility = ViewStateExtensions.ToGoneIfFalse(isThisIsFinalClaimVisibility);
            textFinalCost.Visibility = ViewStateExtensions.ToGoneIfFalse(isThisIsFinalClaimVisibility);
        }
    }
}
