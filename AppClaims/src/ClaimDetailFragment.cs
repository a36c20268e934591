/*
 * Shows a read-only review of one queued claim and lets the user retry or cancel its submission.
 * In OnActivityCreated the claim is loaded and passed to the view model. On a fresh start it comes
 * from the activity's parameter store; on a restore it comes from the JSON that
 * OnSaveInstanceState wrote to the bundle. OnCreateView caches every view in a field, and the
 * Android lifecycle runs it before OnActivityCreated. AttachBindings reads the view model's flags
 * once to hide sections and registers bindings for the rest. The questions list is built at
 * runtime as constraint-layout children, and ReleaseAndroidReferences disposes the adapters and
 * views and nulls their fields.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Droid;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using UnitType = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType;

namespace App.Claims
{
    /// <summary>
    /// Hosts the review screen for a single queued claim. It implements View.IOnClickListener so
    /// that the toolbar's navigation button can be routed to OnClick on this same instance.
    /// </summary>
    public class ClaimDetailFragment : BaseFragment<UnsubmittedClaimDetailsViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// Bundle key used on both sides of the save and restore round trip. OnSaveInstanceState
        /// writes the claim JSON under it and OnActivityCreated reads it back, so the two must keep
        /// using this one constant.
        /// </summary>
        private const string ClaimsQueueDataParameter = "claim.unsubmitted.data";
        /// <summary>
        /// Culture name handed to CultureInfo.GetCultureInfo once, when the static field below is
        /// first initialized.
        /// </summary>
        private const string CurrencyCultureName = "CULTURE_NAME";
        /// <summary>
        /// Retry-count threshold for the failure banner. Only a count strictly greater than this
        /// value shows the failed message. For example, 169 shows it, while 168 falls through to
        /// the cancelled check.
        /// </summary>
        private const int MaxRetryIntervalCount = 168;

        /// <summary>
        /// Shared by every instance. It is passed as the format provider whenever the total cost,
        /// treatment costs or billed amounts are turned into text, so all money on this screen uses
        /// the same culture rules.
        /// </summary>
        private static readonly CultureInfo CurrencyFormatInfo = CultureInfo.GetCultureInfo(CurrencyCultureName);

        /// <summary>
        /// Resolved from the Autofac container on first Value access, not when the fragment is
        /// constructed. The container therefore only has to be ready by the time OnActivityCreated
        /// reads the claim.
        /// </summary>
        private readonly Lazy<IParameterStore> activityParameterService;
        /// <summary>
        /// Lazily resolved from the container in the same way as the parameter store.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter;

        /// <summary>
        /// View references looked up in OnCreateView and disposed then set to null in
        /// ReleaseAndroidReferences. The other methods use them with null-forgiving access, so they
        /// assume they are called between those two points.
        /// </summary>
        private TextView? textViewPrescriptionSource;
        private TextView? textPrescriptionSource;
        private View? viewPrescriptionSource;
        private TextView? textProviderName;
        private TextView? textLabelProvider;
        private View? viewProviderLine;
        private TextView? textProviderAddress;
        private TextView? textLabelProviderAddress;
        private ConstraintLayout? constraintProviderReferral;
        private TextView? textReferringProviderName;
        private TextView? textReferringProviderAddress;
        private Button? btnRetry;
        private Button? btnCancel;
        private TextView? textViewBanner;
        private AndroidX.AppCompat.Widget.Toolbar? toolbar;
        private RecyclerView? recyclerViewTreatments;
        private RecyclerView? recyclerViewAttachments;
        private TextView? textViewAddressDetails;
        private TextView? textViewAddressLabel;
        private TextView? textViewTotalCost;
        private TextView? textViewAccountName;
        private TextView? textViewAccountNumber;
        private TextView? textViewBsb;
        private TextView? textViewEmailAddress;
        private TextView? textViewPhoneNumber;
        private LinearLayout? layoutBillingInformation;
        private RelativeLayout? layoutBankAccountDetails;
        private ConstraintLayout? layoutSavedBanks;
        private RelativeLayout? layoutTreatments;
        private ConstraintLayout? layoutProvider;
        private ConstraintLayout? layoutTypeOfAccident;
        private ConstraintLayout? layoutMedicalTreatments;
        private ConstraintLayout? layoutMedicalConsultation;
        private ConstraintLayout? layoutMedicalConsultationDetails;
        private RelativeLayout? layoutAttachments;
        private ConstraintLayout? layoutAccidentType;
        private ConstraintLayout? layoutDescription;
        private ConstraintLayout? layoutCostRecoveryPossible;
        private ConstraintLayout? layoutCostRecoveryDetails;
        private RelativeLayout? layoutAccounts;
        private TextView? textViewHospital;
        private TextView? textViewTypeOfAccidentLabel;
        private TextView? textViewAccidentTypeLabel;
        private TextView? textViewTypeOfAccident;
        private TextView? textViewAccidentTypeText;
        private TextView? textViewAccidentDescription;
        private TextView? textViewManagerDetails;
        private TextView? textViewManagerDetailsLabel;
        private View? viewAccidentDivider;
        private View? viewAccidentTypeDivider;
        private TextView? textViewCostRecoveryPossible;
        private TextView? textViewCostRecoveryDetails;
        private TextView? textViewMedicalConsultation;
        private TextView? textViewMedicalConsultationDetails;
        /// <summary>
        /// At most one of the two treatment adapters is created, chosen by the claim's flow type in
        /// OnActivityCreated. Both are attached to the same recyclerViewTreatments and use the same
        /// row layout.
        /// </summary>
        private BindingRecyclerAdapter<ClaimItem4, ChoiceViewHolder>? treatmentsAdapter;
        private BindingRecyclerAdapter<ClaimItem5, ChoiceViewHolder>? medicalTreatmentsAdapter;
        private BindingRecyclerAdapter<UploadItem, ChoiceViewHolder>? attachmentsAdapter;
        private TextView? textViewPaidInFull;
        private TextView? textViewFinalClaim;
        private TextView? textViewFinalCost;
        private View? paidInFullDivider;
        private View? finalClaimDivider;
        private View? finalCostDivider;
        private TextView? textViewFinalClaimLabel;
        private TextView? textViewFinalCostLabel;
        private TextView? textQuestionsHeader;
        private ConstraintLayout? layoutQuestions;
        private ConstraintLayout? layoutOrthoQuestions;
        private ConstraintLayout? layoutDateRange;
        private ConstraintLayout? validationToDate;
        private TextView? textViewFromDate;
        private TextView? textViewToDate;

        /// <summary>
        /// Parameterless constructor. It only creates the Lazy wrappers here; no service is
        /// resolved until first use.
        /// </summary>
        public ClaimDetailFragment()
        {
            activityParameterService = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
        }

#pragma warning disable SA1129
        /// <summary>
        /// Constructor the Android binding runtime uses when it wraps an existing Java object. Each
        /// constructor assigns the readonly lazy fields itself, so this one repeats the same setup
        /// as the default constructor.
        /// </summary>
        public ClaimDetailFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
#pragma warning restore SA1129
            : base(javaReference, transfer)
        {
            activityParameterService = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false, so the fragment manager rather than this call adds
            // the returned view to the container.
            var view = inflater.Inflate(Resource.Layout.page_claims_submit, container, false);

            // Without an inflated view no child can be looked up, so the method returns null
            // before any field is filled or any command is wired.
            if (view is null)
            {
                return null;
            }

            // Each lookup caches one child of the inflated layout in a field. An id that is not
            // present in this layout yields null, and that null only surfaces later where the
            // field is used with null-forgiving access.
            textViewPrescriptionSource = view.FindViewById<TextView>(Resource.Id.submitClaims_labelPrescriptionSource);
            textPrescriptionSource = view.FindViewById<TextView>(Resource.Id.submitClaims_prescriptionSource);
            viewPrescriptionSource = view.FindViewById<View>(Resource.Id.submitClaims_prescriptionSourceLine);
            textLabelProvider = view.FindViewById<TextView>(Resource.Id.submitClaims_labelProvider);
            textProviderName = view.FindViewById<TextView>(Resource.Id.submitClaims_providerName);
            viewProviderLine = view.FindViewById<View>(Resource.Id.submitClaims_providerLine);
            textLabelProviderAddress = view.FindViewById<TextView>(Resource.Id.submitClaims_labelProviderAddress);
            textProviderAddress = view.FindViewById<TextView>(Resource.Id.submitClaims_providerAddress);
            constraintProviderReferral = view?.FindViewById<ConstraintLayout>(Resource.Id.submitClaims_constraintProviderReferral);
            textReferringProviderName = view?.FindViewById<TextView>(Resource.Id.submitClaims_referringProviderName);
            textReferringProviderAddress = view?.FindViewById<TextView>(Resource.Id.submitClaims_referringProviderAddress);
            toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            textViewBanner = view.FindViewById<TextView>(Resource.Id.submitClaims_textViewBanner);
            btnRetry = view.FindViewById<Button>(Resource.Id.submitClaims_btnRetry);
            btnCancel = view.FindViewById<Button>(Resource.Id.submitClaims_btnCancel);
            textViewAddressDetails = view.FindViewById<TextView>(Resource.Id.submitClaims_addressDetails);
            textViewAddressLabel = view.FindViewById<TextView>(Resource.Id.submitClaims_addressLabel);
            textViewPhoneNumber = view.FindViewById<TextView>(Resource.Id.submitClaims_phoneNumber);
            layoutBankAccountDetails = view.FindViewById<RelativeLayout>(Resource.Id.layout_bankAccountDetails);
            layoutSavedBanks = view.FindViewById<ConstraintLayout>(Resource.Id.layout_savedBanks);
            textViewAccountName = view.FindViewById<TextView>(Resource.Id.submitClaims_accountName);
            textViewAccountNumber = view.FindViewById<TextView>(Resource.Id.submitClaims_accountNumber);
            textViewBsb = view.FindViewById<TextView>(Resource.Id.submitClaims_bsb);
            textViewEmailAddress = view.FindViewById<TextView>(Resource.Id.submitClaims_emailAddress);
            textViewTotalCost = view.FindViewById<TextView>(Resource.Id.submitClaims_textViewTotalCost);
            recyclerViewTreatments = view.FindViewById<RecyclerView>(Resource.Id.recyclerView_treatments);
            recyclerViewAttachments = view.FindViewById<RecyclerView>(Resource.Id.submitClaims_recyclerView_attachments);
            textViewHospital = view.FindViewById<TextView>(Resource.Id.submitClaims_hospital);
            layoutMedicalTreatments = view.FindViewById<ConstraintLayout>(Resource.Id.layout_medicalTreatments);
            layoutTypeOfAccident = view.FindViewById<ConstraintLayout>(Resource.Id.layout_typeOfAccident);
            layoutQuestions = view.FindViewById<ConstraintLayout>(Resource.Id.layout_questions);
            layoutDateRange = view.FindViewById<ConstraintLayout>(Resource.Id.layout_dateRange);
            validationToDate = view.FindViewById<ConstraintLayout>(Resource.Id.validation_dateRangeTo);
            layoutAccidentType = view.FindViewById<ConstraintLayout>(Resource.Id.layout_accidentType);
            layoutDescription = view.FindViewById<ConstraintLayout>(Resource.Id.layout_description);
            layoutCostRecoveryPossible = view.FindViewById<ConstraintLayout>(Resource.Id.layout_costRecoveryPossible);
            layoutCostRecoveryDetails = view.FindViewById<ConstraintLayout>(Resource.Id.layout_costRecoveryDetails);
            layoutMedicalConsultation = view.FindViewById<ConstraintLayout>(Resource.Id.layout_medicalConsultation);
            layoutMedicalConsultationDetails = view.FindViewById<ConstraintLayout>(Resource.Id.layout_medicalConsultationDetails);
            layoutOrthoQuestions = view.FindViewById<ConstraintLayout>(Resource.Id.layout_orthodontic);
            textViewTypeOfAccidentLabel = view.FindViewById<TextView>(Resource.Id.submitClaims_typeOfAccidentLabel);
            textViewAccidentTypeLabel = view.FindViewById<TextView>(Resource.Id.submitClaims_accidentTypeLabel);
            textViewTypeOfAccident = view.FindViewById<TextView>(Resource.Id.submitClaims_typeOfAccident);
            textViewManagerDetailsLabel = view.FindViewById<TextView>(Resource.Id.submitClaims_managerDetailsLabel);
            textViewManagerDetails = view.FindViewById<TextView>(Resource.Id.submitClaims_managerDetails);
            viewAccidentDivider = view.FindViewById<View>(Resource.Id.submitClaims_accidentDivider);
            viewAccidentTypeDivider = view.FindViewById<View>(Resource.Id.submitClaims_accidentTypeDivider);
            paidInFullDivider = view.FindViewById<View>(Resource.Id.submitClaims_dividerPaidInFull);
            finalClaimDivider = view.FindViewById<View>(Resource.Id.submitClaims_dividerFinalClaim);
            finalCostDivider = view.FindViewById<View>(Resource.Id.submitClaims_dividerFinalCost);
            layoutProvider = view.FindViewById<ConstraintLayout>(Resource.Id.layout_provider);
            layoutTreatments = view.FindViewById<RelativeLayout>(Resource.Id.layout_treatments);
            layoutBillingInformation = view.FindViewById<LinearLayout>(Resource.Id.layout_billingInformation);
            layoutAttachments = view.FindViewById<RelativeLayout>(Resource.Id.submitClaims_layout_attachments);
            layoutAccounts = view.FindViewById<RelativeLayout>(Resource.Id.layout_accounts);
            textViewFromDate = view.FindViewById<TextView>(Resource.Id.submitClaims_dateRangeFrom);
            textViewToDate = view.FindViewById<TextView>(Resource.Id.submitClaims_dateRangeTo);
            textViewAccidentTypeText = view.FindViewById<TextView>(Resource.Id.submitClaims_accidentTypeText);
            textViewAccidentDescription = view.FindViewById<TextView>(Resource.Id.submitClaims_accidentDescription);
            textViewCostRecoveryPossible = view.FindViewById<TextView>(Resource.Id.submitClaims_costRecoveryPossible);
            textViewCostRecoveryDetails = view.FindViewById<TextView>(Resource.Id.submitClaims_costRecoveryDetails);
            textViewMedicalConsultation = view.FindViewById<TextView>(Resource.Id.submitClaims_medicalConsultation);
            textViewMedicalConsultationDetails = view.FindViewById<TextView>(Resource.Id.submitClaims_medicalConsultationDetails);
            textViewPaidInFull = view.FindViewById<TextView>(Resource.Id.submitClaims_paidInFull);
            textViewFinalClaimLabel = view.FindViewById<TextView>(Resource.Id.submitClaims_finalClaimLabel);
            textViewFinalClaim = view.FindViewById<TextView>(Resource.Id.submitClaims_finalClaim);
            textViewFinalCostLabel = view.FindViewById<TextView>(Resource.Id.submitClaims_finalCostLabel);
            textViewFinalCost = view.FindViewById<TextView>(Resource.Id.submitClaims_finalCost);
            textQuestionsHeader = view.FindViewById<TextView>(Resource.Id.submitClaims_header_questions);

            // Both buttons are wired to the view model's commands here, before OnActivityCreated
            // decides which one to show. That method only ever sets a button to Visible and never
            // hides either one.
            BindingFactory.SetCommand(btnRetry!, ViewModel.RetryCommand);
            BindingFactory.SetCommand(btnCancel!, ViewModel.CancelCommand);

            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Base state is saved first. The view model's claim is then serialized with
            // Newtonsoft.Json under ClaimsQueueDataParameter, so a recreated fragment can rebuild
            // the same view model from the bundle.
            base.OnSaveInstanceState(outState);

            outState.PutString(ClaimsQueueDataParameter, JsonConvert.SerializeObject(ViewModel.ClaimData));
        }

        public override void OnActivityCreated(Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Toolbar and action-bar calls need an AppCompat host. With any other host the method
            // returns here, before the claim is read, so the view model is never initialized and
            // no banner or list is set up.
            if (!(Activity is AndroidX.AppCompat.App.AppCompatActivity activity))
            {
                return;
            }

            // The toolbar becomes the support action bar, and its navigation icon click is routed
            // to this fragment's OnClick. That handler pops the back stack.
            toolbar!.Title = GetString(Resource.String.submit_claim_review_claim);
            activity.SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.back_icon_shadow);
            toolbar.SetNavigationOnClickListener(this);
            toolbar.SetNavigationContentDescription(Resource.String.back_bravavel_accessibility_button_label);
            toolbar.SetCollapsible(false);

            var actionBar = activity.SupportActionBar;

            if (actionBar is not null)
            {
                actionBar.SetDisplayShowTitleEnabled(true);
            }

            // Where the claim comes from depends on whether this is a first creation, with no
            // saved state, or a restore.
            ClaimQueue.QueuedClaim? claimData = null;
            string? savedClaimsValue;

            if (savedInstanceState is null)
            {
                // First creation reads the claim handed over through the parameter store for the
                // hosting activity's intent. A restore instead uses the copy that
                // OnSaveInstanceState wrote.
                claimData = activityParameterService.Value.GetAndRemoveParameter<ClaimQueue.QueuedClaim>(Activity.Intent);
            }
            else
            {
                // Restore path: a missing key leaves claimData null; otherwise the stored JSON is
                // deserialized back into a queued claim.
                savedClaimsValue = savedInstanceState.GetString(ClaimsQueueDataParameter);

                if (savedClaimsValue is not null)
                {
                    claimData = JsonConvert.DeserializeObject<ClaimQueue.QueuedClaim>(savedClaimsValue);
                }
            }

            // The view model is initialized, and the analytics screen name and parameters are set,
            // only when a claim was found. The code after this block reads ViewModel.ClaimData
            // either way.
            if (claimData is not null)
            {
                ViewModel.Initialize(claimData);
                ScreenName = StringTable2.Text040;
                ScreenParameters = ViewModel.AnalyticsContextData;
            }

            // Three banner states, checked in priority order. A retry count above the maximum
            // shows Retry with the failed text; otherwise a cancelled claim shows Retry with the
            // incomplete text; otherwise Cancel is shown with the cancel banner. A claim that is
            // both cancelled and over the limit gets the failed text.
            if (ViewModel.ClaimData.RetryIntervalCount > MaxRetryIntervalCount)
            {
                btnRetry!.Visibility = Android.Views.ViewStates.Visible;
                textViewBanner!.Text = GetString(Resource.String.claim_submission_failed_message);
            }
            else
            {
                if (ViewModel.ClaimData.IsCancelled)
                {
                    btnRetry!.Visibility = Android.Views.ViewStates.Visible;
                    textViewBanner!.Text = GetString(Resource.String.claim_submission_incomplete_message);
                }
                else
                {
                    btnCancel!.Visibility = Android.Views.ViewStates.Visible;
                    textViewBanner!.Text = GetString(Resource.String.banner_claims_cancel);
                }
            }

            // Treatments share one recycler with a vertical list layout manager and a divider
            // decoration. Only the adapter and row type differ by flow.
            if (ViewModel.HasTreatments)
            {
                // The four retail and pharmacy flows bind ClaimItem4 rows, and OshcMedicalProvider
                // binds ClaimItem5 rows. Any other flow type that has treatments gets no layout
                // manager or adapter, so its list stays empty while the section stays visible.
                if (ViewModel.ClaimData.ClaimFlowType == ClaimFlowType.RetailStandard ||
                    ViewModel.ClaimData.ClaimFlowType == ClaimFlowType.RetailDental ||
                    ViewModel.ClaimData.ClaimFlowType == ClaimFlowType.RetailOrthodontic ||
                    ViewModel.ClaimData.ClaimFlowType == ClaimFlowType.Pharmacy)
                {
                    recyclerViewTreatments!.SetLayoutManager(new LinearLayoutManager(Activity));
                    recyclerViewTreatments.AddItemDecoration(new ItemDivider(Activity));

                    // The adapter receives a ToList snapshot for its count, but the row callback
                    // looks the item up again in ViewModel.Treatments by position. When Treatments
                    // is null no adapter is built, and SetAdapter receives null.
                    treatmentsAdapter = ViewModel.Treatments is null ? null : BindingExtensions.BindRecyclerViewWithCount<ClaimItem4, ChoiceViewHolder>(ViewModel.Treatments.ToList(), Resource.Layout.view_submit_treatment, (holder, dataObject, position) =>
                    {
                        var treatment = ViewModel.Treatments.ElementAtOrDefault(position);
                        PopulateClaimTreatmentData(holder, treatment);
                    }, null);
                    recyclerViewTreatments!.SetAdapter(treatmentsAdapter);
                }
                else if (ViewModel.ClaimData.ClaimFlowType == ClaimFlowType.OshcMedicalProvider)
                {
                    recyclerViewTreatments!.SetLayoutManager(new LinearLayoutManager(Activity));
                    recyclerViewTreatments.AddItemDecoration(new ItemDivider(Activity));

                    // Same pattern for medical-provider rows: a snapshot for the count, a
                    // positional lookup in MedicalTreatments for each row, and a null adapter when
                    // the list is null.
                    medicalTreatmentsAdapter = ViewModel.MedicalTreatments is null ? null : BindingExtensions.BindRecyclerViewWithCount<ClaimItem5, ChoiceViewHolder>(ViewModel.MedicalTreatments.ToList(), Resource.Layout.view_submit_treatment, (holder, dataObject, position) =>
                    {
                        var medicalTreatment = ViewModel.MedicalTreatments.ElementAtOrDefault(position);
                        PopulateClaimMedicalTreatmentData(holder, medicalTreatment);
                    }, null);
                    recyclerViewTreatments!.SetAdapter(medicalTreatmentsAdapter);
                }
            }
            else
            {
                // With no treatments the whole treatments section is hidden. AttachBindings hides
                // it again on the same flag.
                layoutTreatments!.Visibility = Android.Views.ViewStates.Gone;
            }

            if (ViewModel.HasAttachments)
            {
                recyclerViewAttachments!.SetLayoutManager(new LinearLayoutManager(Activity));

                // Attachments are bound straight from ViewModel.Attachments. Unlike the treatment
                // rows, the callback uses the item it is given rather than looking it up again by
                // position.
                attachmentsAdapter = BindingExtensions.BindRecyclerViewWithCount<UploadItem, ChoiceViewHolder>(ViewModel.Attachments, Resource.Layout.view_attachment, (holder, claimAttachment, position) =>
                {
                    // A null holder has no views to fill, so the row is left as it is.
                    if (holder is null)
                    {
                        return;
                    }

                    var textViewItem = holder.FindView<TextView>(Resource.Id.submitClaims_attachment);
                    var imageViewType = holder.FindView<ImageView>(Resource.Id.iv_cameraIcon);

                    textViewItem.Text = claimAttachment.DisplayName;

                    // The icon is chosen by a case-sensitive suffix test on the path. A path
                    // ending in lowercase pdf gets the PDF icon. Any other path, including one
                    // ending in uppercase PDF, gets the camera icon.
                    var imageResource = claimAttachment.Path.EndsWith("pdf") ? Resource.Drawable.ic_send_claim_pdf : Resource.Drawable.send_claims_camera_icon;

                    imageViewType.SetImageResource(imageResource);
                }, null);
                recyclerViewAttachments!.AddItemDecoration(new ItemDivider(Activity));
                recyclerViewAttachments!.SetAdapter(attachmentsAdapter);
            }
            else
            {
                // With no attachments the attachments section is removed from the layout.
                layoutAttachments!.Visibility = Android.Views.ViewStates.Gone;
            }
        }

        /// <summary>
        /// Each flag tested here is read once per call, so a section hidden or left unbound here is
        /// not revisited if the flag changes later. Only the values wrapped in RegisterBinding can
        /// react to later property changes.
        /// </summary>
        protected override void AttachBindings()
        {
            if (ViewModel.HasProvider)
            {
                // With a provider, PrescriptionSource drives several views. Its label, value and
                // divider are Gone when it is null or empty. The provider label switches to the
                // prescriber text when it is set, and the provider-address label is re-set to its
                // fixed string on every change.
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrescriptionSource, () => textViewPrescriptionSource!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrescriptionSource, () => textPrescriptionSource!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrescriptionSource, () => viewPrescriptionSource!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrescriptionSource, () => textPrescriptionSource!.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrescriptionSource, () => textLabelProviderAddress!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(_ => GetString(Resource.String.submit_claims_provider_address_label)));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PrescriptionSource, () => textLabelProvider!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(x => GetString(string.IsNullOrEmpty(x) ? Resource.String.claim_details_provider_label : Resource.String.submit_claims_prescriber_label)));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderName, () => textProviderName!.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderAddress, () => textProviderAddress!.Text, ListStyle.Third, null, null));
                // A null or empty provider address hides the address divider, its label and the
                // address text together.
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderAddress, () => viewProviderLine!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderAddress, () => textLabelProviderAddress!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ProviderAddress, () => textProviderAddress!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
            }
            else
            {
                // Without a provider the whole provider block is hidden and none of its bindings
                // are registered.
                layoutProvider!.Visibility = Android.Views.ViewStates.Gone;
            }

            // The referral block is bound regardless of HasProvider. It is Visible only while
            // IsReferralRequired is true, and its name and address texts are bound
            // unconditionally.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.IsReferralRequired, () => constraintProviderReferral!.Visibility, ListStyle.Third, false, false).ConvertSourceToTarget(x => x ? ViewStates.Visible : ViewStates.Gone));
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ReferringProviderName, () => textReferringProviderName!.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ReferringProviderAddress, () => textReferringProviderAddress!.Text, ListStyle.Third, null, null));

            // Bank account and cheque payment are checked one after the other, so when both flags
            // are true the cheque block wins. In that case layoutSavedBanks ends Visible and the
            // bank details end Gone, although the account fields stay bound.
            if (ViewModel.HasBankAccount)
            {
                layoutAccounts!.Visibility = Android.Views.ViewStates.Visible;
                layoutSavedBanks!.Visibility = Android.Views.ViewStates.Gone;
                layoutBankAccountDetails!.Visibility = Android.Views.ViewStates.Visible;
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccountName, () => textViewAccountName!.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccountNumber, () => textViewAccountNumber!.Text, ListStyle.Third, null, null));
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccountBsb, () => textViewBsb!.Text, ListStyle.Third, null, null));
            }
            else
            {
                // Without a bank account the accounts section is hidden here, but a cheque payment
                // below turns it back on.
                layoutAccounts!.Visibility = Android.Views.ViewStates.Gone;
            }

            if (ViewModel.HasCheckPayment)
            {
                layoutAccounts!.Visibility = Android.Views.ViewStates.Visible;
                layoutSavedBanks!.Visibility = Android.Views.ViewStates.Visible;
                textViewAddressLabel!.Visibility = Android.Views.ViewStates.Visible;
                textViewPhoneNumber!.Visibility = Android.Views.ViewStates.Visible;
                layoutBankAccountDetails!.Visibility = Android.Views.ViewStates.Gone;
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.Address, () => textViewAddressDetails!.Text, ListStyle.Third, null, null));
            }

            // Email is bound in every case, unlike the other contact fields.
            RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.EmailAddress, () => textViewEmailAddress!.Text, ListStyle.Fourth, null, null));

            // The phone binding is registered only when a number exists at attach time. The phone
            // view itself is made Visible only in the cheque branch above.
            if (!String.IsNullOrEmpty(ViewModel.PhoneNumber))
            {
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.PhoneNumber, () => textViewPhoneNumber!.Text, ListStyle.Third, null, null));
            }

            if (ViewModel.HasTreatments)
            {
                // The total cost is converted with the shared culture and the dollar-without-cents
                // format, the same way each treatment row formats its own cost.
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.TotalCost, () => textViewTotalCost!.Text, ListStyle.Third, decimal.Zero, decimal.Zero).ConvertSourceToTarget(x => x.ToString(Constants.Format.DollarWithoutCents, CurrencyFormatInfo)));
            }
            else
            {
                layoutTreatments!.Visibility = Android.Views.ViewStates.Gone;
            }

            // The billing section is removed only when hospital, third party, questions and claim
            // details are all absent. Otherwise each of its parts is decided separately below.
            if (!ViewModel.HasHospital && !ViewModel.HasThirdParty && !ViewModel.HasQuestions && !ViewModel.HasClaimDetails)
            {
                layoutBillingInformation!.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                if (ViewModel.HasHospital || ViewModel.HasClaimDetails)
                {
                    // The inpatient answer is shown as yes or no text. HasClaimDetails alone is
                    // enough to show it, even without hospital data.
                    RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.TreatedAsInpatient, () => textViewHospital!.Text, ListStyle.Third, false, false).ConvertSourceToTarget(v => GetString(v ? Resource.String.common_yes : Resource.String.common_no)));
                }
                else
                {
                    layoutMedicalTreatments!.Visibility = Android.Views.ViewStates.Gone;
                }

                if (ViewModel.HasThirdParty || ViewModel.HasClaimDetails)
                {
                    // Two layouts for accident data. A structured AccidentType shows the mapped
                    // type and the manager details. Without one, the free-text type and
                    // description rows are used instead.
                    if (ViewModel.AccidentType.HasValue)
                    {
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewTypeOfAccidentLabel!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(v => GetString(v.HasValue ? Resource.String.common_yes : Resource.String.common_no)));
                        // GetAccidentType turns the enum value into its display label, and a null
                        // value gives empty text.
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewTypeOfAccident!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(x => GetAccidentType(x)));
                        // Manager details are trimmed of surrounding whitespace before display; a
                        // null value stays null.
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ManagerDetails, () => textViewManagerDetails!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(x => x?.Trim()));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewAccidentTypeLabel!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewTypeOfAccident!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewManagerDetailsLabel!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewManagerDetails!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => viewAccidentDivider!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => viewAccidentTypeDivider!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        // With a structured accident type, the free-text type and description rows
                        // are hidden, since those rows only serve claims without one.
                        layoutDescription!.Visibility = ViewStates.Gone;
                        layoutAccidentType!.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        // AccidentType is null on this path, so this label shows the no text
                        // unless the value changes later.
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewTypeOfAccidentLabel!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(v => GetString(v.HasValue ? Resource.String.common_yes : Resource.String.common_no)));

                        if (!ViewModel.AccidentType.HasValue)
                        {
                            // Free-text type and description are handled separately. Each is bound
                            // when non-empty, and otherwise its own row is hidden.
                            if (!String.IsNullOrEmpty(ViewModel.TypeOfAccident))
                            {
                                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.TypeOfAccident, () => textViewAccidentTypeText!.Text, ListStyle.Third, null, null));
                            }
                            else
                            {
                                layoutAccidentType!.Visibility = ViewStates.Gone;
                            }

                            if (!String.IsNullOrEmpty(ViewModel.AccidentDescription))
                            {
                                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentDescription, () => textViewAccidentDescription!.Text, ListStyle.Third, null, null));
                            }
                            else
                            {
                                layoutDescription!.Visibility = ViewStates.Gone;
                            }
                        }

                        // These bindings keep the structured accident rows hidden while
                        // AccidentType is null and would show them if it gained a value.
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewAccidentTypeLabel!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewTypeOfAccident!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewManagerDetailsLabel!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => textViewManagerDetails!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => viewAccidentDivider!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                        RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.AccidentType, () => viewAccidentTypeDivider!.Visibility, ListStyle.Third, null, null).ConvertSourceToTarget(v => (v != null) ? ViewStates.Visible : ViewStates.Gone));
                    }
                }
                else
                {
                    // Neither third-party nor claim-detail data exists, so the whole accident
                    // block is hidden.
                    layoutTypeOfAccident!.Visibility = ViewStates.Gone;
                }
            }

            if (ViewModel.HasQuestions)
            {
                // Questions are rendered by SetupGenericAppointmentQuestions, which is hooked to
                // changes of the Questions source and rebuilds the whole question layout each time
                // it runs.
                RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.Questions, ListStyle.First, null, null).WhenSourceChanges(SetupGenericAppointmentQuestions));
            }

            if (ViewModel.FromDate.HasValue)
            {
                // Dates are turned into text with DateTime.ToString(), which uses the current
                // culture's general date and time pattern.
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.FromDate, () => textViewFromDate!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(x => x.HasValue ? x.GetValueOrDefault().ToString() : null));
            }
            else
            {
                // A missing from-date hides the whole range section. A missing to-date hides only
                // the to-date row below.
                layoutDateRange!.Visibility = ViewStates.Gone;
            }

            if (ViewModel.ToDate.HasValue)
            {
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.ToDate, () => textViewToDate!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(x => x.HasValue ? x.GetValueOrDefault().ToString() : null));
            }
            else
            {
                validationToDate!.Visibility = ViewStates.Gone;
            }

            // Each cost-recovery row is shown only when its text is non-empty at attach time, and
            // is hidden otherwise.
            if (!string.IsNullOrEmpty(ViewModel.CostRecoveryPossible))
            {
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.CostRecoveryPossible, () => textViewCostRecoveryPossible!.Text, ListStyle.Third, null, null));
            }
            else
            {
                layoutCostRecoveryPossible!.Visibility = ViewStates.Gone;
            }

            if (!string.IsNullOrEmpty(ViewModel.CostRecoveryDetails))
            {
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.CostRecoveryDetails, () => textViewCostRecoveryDetails!.Text, ListStyle.Third, null, null));
            }
            else
            {
                layoutCostRecoveryDetails!.Visibility = ViewStates.Gone;
            }

            // When a yes or no consultation answer exists, its text is bound, and the details row
            // shows only if the details are non-empty. With no answer, both rows are hidden.
            if (ViewModel.IsMedicalConsultation.HasValue)
            {
                RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.IsMedicalConsultation, () => textViewMedicalConsultation!.Text, ListStyle.Third, null, null).ConvertSourceToTarget(v => GetString(v.Value ? Resource.String.common_yes : Resource.String.common_no)));
                if (!string.IsNullOrEmpty(ViewModel.MedicalConsultationDetails))
                {
                    RegisterBinding(BindingFactory.SetBinding(this, () => ViewModel.MedicalConsultationDetails, () => textViewMedicalConsultationDetails!.Text, ListStyle.Third, null, null));
                }
                else
                {
                    layoutMedicalConsultationDetails!.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                layoutMedicalConsultation!.Visibility = ViewStates.Gone;
                layoutMedicalConsultationDetails!.Visibility = ViewStates.Gone;
            }

            // Paid-in-full and final-claim answers go through ToYesNoText, so a null answer shows
            // as empty text rather than as no.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.HasPaidInFull, () => textViewPaidInFull!.Text, ListStyle.First, null, null).ConvertSourceToTarget(ToYesNoText));

            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.IsThisFinalClaim, () => textViewFinalClaim!.Text, ListStyle.First, null, null).ConvertSourceToTarget(ToYesNoText));

            // Final cost is shown as currency text when present and as an empty string when null.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.FinalCost, () => textViewFinalCost!.Text, ListStyle.First, null, null).ConvertSourceToTarget(x => x.HasValue ? x.Value.ToCurrencyText() : string.Empty));

            // Orthodontic question visibility follows its flag, and the questions header's top
            // margin is adjusted on the same flag in the next binding.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowOrthodonticQuestions, () => layoutOrthoQuestions!.Visibility, ListStyle.First, false, false).ConvertSourceToTarget(v => ViewStateExtensions.ToGoneIfFalse(v)));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.ShowOrthodonticQuestions, ListStyle.First, false, false).WhenSourceChanges(UpdateQuestionSectionMarginForShowOrthodonticQuestions));
            // Both answers feed UpdatePaidInFullSectionStyles, which needs the two values
            // together. A change to either one recomputes all six dependent views.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.HasPaidInFull, ListStyle.First, null, null).WhenSourceChanges(UpdatePaidInFullSectionStyles));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsThisFinalClaim, ListStyle.First, null, null).WhenSourceChanges(UpdatePaidInFullSectionStyles));
        }

        /// <summary>
        /// Registered only as the toolbar navigation listener, so the clicked view is not
        /// inspected. It pops the host's back stack synchronously, and does nothing when the
        /// fragment has no activity or fragment manager.
        /// </summary>
        public void OnClick(View? v)
        {
            var activity = Activity;

            if (activity is null)
            {
                return;
            }

            var fragmentManager = activity.SupportFragmentManager;

            if (fragmentManager is null)
            {
                return;
            }

            fragmentManager.PopBackStackImmediate();
        }

        /// <summary>
        /// Fills one retail or pharmacy treatment row from the title, provider and cost views of
        /// the shared treatment row layout.
        /// </summary>
        private void PopulateClaimTreatmentData(ChoiceViewHolder holder, ClaimItem4 treatment)
        {
            var textViewItemTitle = holder.FindView<TextView>(Resource.Id.view_treatment_title);
            var textViewProvider = holder.FindView<TextView>(Resource.Id.view_treatment_provider);
            var textViewCost = holder.FindView<TextView>(Resource.Id.view_treatment_cost);

            // With code 12, description Exam and body part Knee, the title is 12 - Exam - followed
            // by the body-part resource formatted with Knee. Without a body part it stops after
            // Exam. A null description blanks the title even when a code exists.
            if (treatment.ProcedureDescription is not null)
            {
                textViewItemTitle.Text = !string.IsNullOrEmpty(treatment.BodyPart) ? $"{treatment.ProcedureCode} - {treatment.ProcedureDescription} - {string.Format(GetString(Resource.String.submit_claims_body_part), treatment.BodyPart)}" : $"{treatment.ProcedureCode} - {treatment.ProcedureDescription}";
            }
            else
            {
                textViewItemTitle.Text = string.Empty;
            }

            var isFor = GetString(Resource.String.submit_treatment_is_for);

            // The is-for resource is formatted with the member's display name and the short
            // treatment date. A null date is passed as null, which string.Format renders as empty
            // text, and a null member blanks the whole line.
            textViewProvider!.Text = treatment.Member is null ? string.Empty : string.Format(isFor, treatment.Member.DisplayName, treatment.DateOfTreatment?.ToShortDateString());
            // Cost uses the same format and culture as the total shown in AttachBindings.
            textViewCost!.Text = treatment.Cost.ToString(Constants.Format.DollarWithoutCents, CurrencyFormatInfo);
        }

        /// <summary>
        /// Fills one medical-provider row, which adds a benefit line. Unlike the retail rows, the
        /// date arrives as a string and is parsed here.
        /// </summary>
        private void PopulateClaimMedicalTreatmentData(ChoiceViewHolder holder, ClaimItem5 medicalTreatment)
        {
            DateTime dateTime;

            var textViewItemTitle = holder.FindView<TextView>(Resource.Id.view_treatment_title);
            var textViewProvider = holder.FindView<TextView>(Resource.Id.view_treatment_provider);
            var textViewCost = holder.FindView<TextView>(Resource.Id.view_treatment_cost);
            var textViewBenefitCost = holder.FindView<TextView>(Resource.Id.view_treatment_benefit);

            // The patient count is appended only when positive. For example, code A1 with 3
            // patients becomes A1 x 3, while with 0 patients it stays A1. The description is then
            // joined with a spaced dash.
            var procedureCodeTitle = medicalTreatment.NumberOfPatients > 0 ?
                medicalTreatment.ProcedureCode + " x " + medicalTreatment.NumberOfPatients :
                medicalTreatment.ProcedureCode;

            textViewItemTitle.Text = procedureCodeTitle + " - " + medicalTreatment.ProcedureDescription;
            var isFor = GetString(Resource.String.submit_treatment_is_for);
            string treatmentDate;

            // DateOfService must match this exact pattern, or ParseExact throws FormatException.
            // The invariant culture is used so the separators in the pattern match on every device.
            dateTime = DateTime.ParseExact(medicalTreatment.DateOfService, "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            // The short date uses the current culture, so the displayed order differs by device
            // even though parsing above does not.
            treatmentDate = dateTime.ToShortDateString();

            // A null member blanks the line; otherwise the same is-for resource is used as in
            // retail rows.
            textViewProvider!.Text = medicalTreatment.Member is null ? string.Empty : string.Format(isFor, medicalTreatment.Member.DisplayName, treatmentDate);

            // Billed amount uses the shared culture and the dollar-without-cents format.
            textViewCost!.Text = medicalTreatment.BilledAmount.ToString(Constants.Format.DollarWithoutCents, CurrencyFormatInfo);

            // The benefit line is blank when no benefit amount exists. Otherwise the amount is
            // formatted as dollar unit text and inserted into the benefit resource.
            textViewBenefitCost!.Text = medicalTreatment.MedicareBenefit is null ? string.Empty : string.Format(GetString(Resource.String.submit_claims_your_medicare_benefit_payable), medicalTreatment.MedicareBenefit?.ToClaimUnitText(UnitType.Dollar));
        }

        /// <summary>
        /// Runs the base release first, then detaches each adapter before disposing its recycler,
        /// so a recycler no longer holds an adapter that is being disposed. Each field is nulled
        /// right after disposal, so a repeated call skips it through the null-conditional checks.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            if (recyclerViewTreatments is not null)
            {
                recyclerViewTreatments.SetAdapter(null);
                recyclerViewTreatments.Dispose();
                recyclerViewTreatments = null;
            }

            // The adapters are disposed separately after their recyclers. Either may still be null
            // if that flow type or list was never shown.
            treatmentsAdapter?.Dispose();
            treatmentsAdapter = null;

            medicalTreatmentsAdapter?.Dispose();
            medicalTreatmentsAdapter = null;

            if (recyclerViewAttachments is not null)
            {
                recyclerViewAttachments.SetAdapter(null);
                recyclerViewAttachments.Dispose();
                recyclerViewAttachments = null;
            }

            attachmentsAdapter?.Dispose();
            attachmentsAdapter = null;

            // The remaining cached views are disposed one by one and their fields nulled. After
            // this, any method that uses them with null-forgiving access must not run again until
            // OnCreateView fills them anew.
            textViewBanner?.Dispose();
            textViewBanner = null;
            textViewAddressDetails?.Dispose();
            textViewAddressDetails = null;
            textViewAddressLabel?.Dispose();
            textViewAddressLabel = null;
            textViewPhoneNumber?.Dispose();
            textViewPhoneNumber = null;
            textProviderName?.Dispose();
            textProviderName = null;
            textProviderAddress?.Dispose();
            textProviderAddress = null;
            textViewTotalCost?.Dispose();
            textViewTotalCost = null;
            textViewAccountName?.Dispose();
            textViewAccountName = null;
            textViewAccountNumber?.Dispose();
            textViewAccountNumber = null;
            textViewBsb?.Dispose();
            textViewBsb = null;
            textViewEmailAddress?.Dispose();
            textViewEmailAddress = null;
            textViewHospital?.Dispose();
            textViewHospital = null;
            textViewTypeOfAccidentLabel?.Dispose();
            textViewTypeOfAccidentLabel = null;
            textViewAccidentTypeLabel?.Dispose();
            textViewAccidentTypeLabel = null;
            textViewTypeOfAccident?.Dispose();
            textViewTypeOfAccident = null;
            textViewManagerDetailsLabel?.Dispose();
            textViewManagerDetailsLabel = null;
            textViewManagerDetails?.Dispose();
            textViewManagerDetails = null;
            textViewFromDate?.Dispose();
            textViewFromDate = null;
            textViewToDate?.Dispose();
            textViewToDate = null;
            textViewAccidentTypeText?.Dispose();
            textViewAccidentTypeText = null;
            textViewAccidentDescription?.Dispose();
            textViewAccidentDescription = null;
            textViewCostRecoveryPossible?.Dispose();
            textViewCostRecoveryPossible = null;
            textViewCostRecoveryDetails?.Dispose();
            textViewCostRecoveryDetails = null;
            textViewMedicalConsultation?.Dispose();
            textViewMedicalConsultation = null;
            textViewMedicalConsultationDetails?.Dispose();
            textViewMedicalConsultationDetails = null;
            btnRetry?.Dispose();
            btnRetry = null;
            btnCancel?.Dispose();
            btnCancel = null;
            viewAccidentTypeDivider?.Dispose();
            viewAccidentTypeDivider = null;
            viewAccidentDivider?.Dispose();
            viewAccidentDivider = null;
            paidInFullDivider?.Dispose();
            paidInFullDivider = null;
            layoutProvider?.Dispose();
            layoutProvider = null;
            layoutTreatments?.Dispose();
            layoutTreatments = null;
            layoutBillingInformation?.Dispose();
            layoutBillingInformation = null;
            layoutAttachments?.Dispose();
            layoutAttachments = null;
            layoutAccounts?.Dispose();
            layoutAccounts = null;
            layoutMedicalTreatments?.Dispose();
            layoutMedicalTreatments = null;
            layoutTypeOfAccident?.Dispose();
            layoutTypeOfAccident = null;
            layoutBankAccountDetails?.Dispose();
            layoutBankAccountDetails = null;
            layoutSavedBanks?.Dispose();
            layoutSavedBanks = null;
            layoutDateRange?.Dispose();
            layoutDateRange = null;
            validationToDate?.Dispose();
            validationToDate = null;
            layoutAccidentType?.Dispose();
            layoutAccidentType = null;
            layoutDescription?.Dispose();
            layoutDescription = null;
            layoutCostRecoveryPossible?.Dispose();
            layoutCostRecoveryPossible = null;
            layoutCostRecoveryDetails?.Dispose();
            layoutCostRecoveryDetails = null;
            layoutMedicalConsultation?.Dispose();
            layoutMedicalConsultation = null;
            layoutMedicalConsultationDetails?.Dispose();
            layoutMedicalConsultationDetails = null;
            layoutQuestions?.Dispose();
            layoutQuestions = null;
            toolbar?.Dispose();
            toolbar = null;
            layoutQuestions?.Dispose();
            layoutQuestions = null;
            layoutOrthoQuestions?.Dispose();
            layoutOrthoQuestions = null;
            textViewPaidInFull?.Dispose();
            textViewPaidInFull = null;
            finalClaimDivider?.Dispose();
            finalClaimDivider = null;
            textViewFinalClaimLabel?.Dispose();
            textViewFinalClaimLabel = null;
            textViewFinalClaim?.Dispose();
            textViewFinalClaim = null;
            finalCostDivider?.Dispose();
            finalCostDivider = null;
            textViewFinalCostLabel?.Dispose();
            textViewFinalCostLabel = null;
            textViewFinalCost?.Dispose();
            textViewFinalCost = null;
            textViewPrescriptionSource?.Dispose();
            textViewPrescriptionSource = null;
            textPrescriptionSource?.Dispose();
            textPrescriptionSource = null;
            viewPrescriptionSource?.Dispose();
            viewPrescriptionSource = null;
            textLabelProvider?.Dispose();
            textLabelProvider = null;
            textLabelProviderAddress?.Dispose();
            textLabelProviderAddress = null;
            textQuestionsHeader?.Dispose();
            textQuestionsHeader = null;
            constraintProviderReferral?.Dispose();
            constraintProviderReferral = null;
            textReferringProviderName?.Dispose();
            textReferringProviderName = null;
            textReferringProviderAddress?.Dispose();
            textReferringProviderAddress = null;
        }

        /// <summary>
        /// Converts an optional answer to display text. True gives the yes string, false gives the
        /// no string, and null gives empty text.
        /// </summary>
        private string ToYesNoText(bool? value)
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            return GetString(value.Value ? Resource.String.common_yes : Resource.String.common_no);
        }

        /// <summary>
        /// Final-claim rows show only when HasPaidInFull is explicitly false, because null defaults
        /// to true. Final-cost rows also need IsThisFinalClaim to be true. For example, false with
        /// true shows both groups, false with null shows only final claim, and null with anything
        /// shows neither.
        /// </summary>
        private void UpdatePaidInFullSectionStyles()
        {
            var showFinalClaim = !ViewModel.HasPaidInFull.GetValueOrDefault(true);
            var showFinalCost = showFinalClaim && ViewModel.IsThisFinalClaim.GetValueOrDefault();

            finalClaimDivider!.Visibility = ViewStateExtensions.ToGoneIfFalse(showFinalClaim);
            textViewFinalClaimLabel!.Visibility = ViewStateExtensions.ToGoneIfFalse(showFinalClaim);
            textViewFinalClaim!.Visibility = ViewStateExtensions.ToGoneIfFalse(showFinalClaim);
            finalCostDivider!.Visibility = ViewStateExtensions.ToGoneIfFalse(showFinalCost);
            textViewFinalCostLabel!.Visibility = ViewStateExtensions.ToGoneIfFalse(showFinalCost);
            textViewFinalCost!.Visibility = ViewStateExtensions.ToGoneIfFalse(showFinalCost);
        }

        /// <summary>
        /// Builds one header, answer, divider and barrier for each question, then lays them out
        /// with a single ConstraintSet. Headers go left of a 40 percent guideline, answers go
        /// right, and the questions stack top to bottom.
        /// </summary>
        private void SetupGenericAppointmentQuestions()
        {
            // Clearing first makes child indexes start at zero, which the second loop depends on,
            // and drops the views from any earlier run.
            layoutQuestions!.RemoveAllViews();
            // The start and end paddings inset the texts and are reused as divider margins. The
            // vertical padding is the header's top margin, and the line height is the divider's
            // thickness.
            var dimensionPadding = Resources!.GetDimensionPixelSize(Resource.Dimension.padding_left);
            var endPadding = Resources!.GetDimensionPixelSize(Resource.Dimension.padding_right);
            var childPadding = Resources!.GetDimensionPixelSize(Resource.Dimension.padding_vertical);
            var dividerHeight = Resources!.GetDimensionPixelSize(Resource.Dimension.line_height);

            foreach (var question in ViewModel.Questions)
            {
                // Each view gets a generated id because constraints and the barrier refer to views
                // only by id. Styling comes from the theme wrapper.
                var textViewHeader = new TextView(new ContextThemeWrapper(Context, Resource.Style.SubmitClaim_QuestionHeader), null, 0)
                {
                    Id = View.GenerateViewId(),
                    Text = question.Key,
                };
                textViewHeader.SetPadding(dimensionPadding, 0, endPadding, 0);
                textViewHeader.Gravity = GravityFlags.Start;

                // Width 0 means match constraints in ConstraintLayout, so the header width is set
                // by its start and end connections below.
                var layoutParams = new ConstraintLayout.LayoutParams(0, ConstraintLayout.LayoutParams.WrapContent) { TopMargin = childPadding };
                textViewHeader.LayoutParameters = layoutParams;

                var textViewContent = new TextView(new ContextThemeWrapper(Context, Resource.Style.SubmitClaim_QuestionAnswer), null, 0)
                {
                    Id = View.GenerateViewId(),
                    Text = question.Value,
                };

                // A bottom barrier over the header and answer tracks whichever of the two is
                // taller. The divider is attached under it so it clears both texts.
                var barrier = new AndroidX.ConstraintLayout.Widget.Barrier(Activity)
                {
                    Id = View.GenerateViewId(),
                };
                var barrierLayoutParams = new ConstraintLayout.LayoutParams(ConstraintLayout.LayoutParams.WrapContent, ConstraintLayout.LayoutParams.WrapContent);
                barrier.Type = AndroidX.ConstraintLayout.Widget.Barrier.Bottom;

                barrier.SetReferencedIds(new[] { textViewContent.Id, textViewHeader.Id });

                textViewContent.SetPadding(dimensionPadding, 0, endPadding, 0);
                textViewContent.Gravity = GravityFlags.Start;
                textViewContent.LayoutParameters = new ConstraintLayout.LayoutParams(0, ConstraintLayout.LayoutParams.WrapContent);

                var divider = new View(new ContextThemeWrapper(Context, Resource.Style.SubmitClaim_VerticalDivider), null, 0)
                {
                    Id = View.GenerateViewId(),
                };
                // Falls back to the application context for the colour lookup when the fragment
                // has no activity.
                var context = Activity ?? Android.App.Application.Context;
                var color = new Color(AndroidX.Core.Content.ContextCompat.GetColor(context, Resource.Color.mybupa_grayscale_gray_30));
                divider.SetBackgroundColor(color);

                var dividerLayoutParams = new ConstraintLayout.LayoutParams(0, dividerHeight);

                divider.LayoutParameters = dividerLayoutParams;

                // Children are added in the fixed order barrier, header, answer, divider. The
                // layout pass below reads them back in groups of four in exactly that order.
                layoutQuestions?.AddView(barrier, barrierLayoutParams);
                layoutQuestions?.AddView(textViewHeader);
                layoutQuestions?.AddView(textViewContent);
                layoutQuestions?.AddView(divider);
            }

            // The set starts from the current children's parameters. topView holds the previous
            // question's divider id so the next header can stack below it.
            var constraintSet = new ConstraintSet();
            var topView = 0;
            constraintSet.Clone(layoutQuestions);

            // Vertical guideline at 0.4 of the width, so a 1000-pixel-wide layout puts it at 400
            // pixels. Headers end at it and answers start at it.
            var guideline = View.GenerateViewId();
            constraintSet.Create(guideline, ConstraintSet.VerticalGuideline);
            constraintSet.SetGuidelinePercent(guideline, 0.4f);

            var childIndex = 0;

            // With three questions, children 0 to 11 are read as three groups. The first header is
            // pinned to the parent top, the second and third to the previous divider's bottom with
            // dimensionPadding, and topView ends as the third divider's id.
            for (var i = 0; i < ViewModel.Questions.Count; i++)
            {
                var item = layoutQuestions?.GetChildAt(childIndex++);
                var header = layoutQuestions?.GetChildAt(childIndex++);
                var answer = layoutQuestions?.GetChildAt(childIndex++);
                var divider = layoutQuestions?.GetChildAt(childIndex++);

                // A group is laid out only when all four of its children exist.
                if (item is not null && header is not null && answer is not null && divider is not null)
                {
                    constraintSet.Connect(header.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
                    constraintSet.Connect(header.Id, ConstraintSet.End, guideline, ConstraintSet.Start);
                    // The answer's top is aligned with the header's top, so both texts start on
                    // the same line.
                    constraintSet.Connect(answer.Id, ConstraintSet.Top, header.Id, ConstraintSet.Top);
                    constraintSet.Connect(answer.Id, ConstraintSet.Start, guideline, ConstraintSet.End);
                    constraintSet.Connect(answer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
                    constraintSet.Connect(divider.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, dimensionPadding);
                    constraintSet.Connect(divider.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, endPadding);
                    // The divider is inset by the start and end paddings and sits dimensionPadding
                    // below the barrier, that is, below the taller of the header and the answer.
                    constraintSet.Connect(divider.Id, ConstraintSet.Top, item.Id, ConstraintSet.Bottom, dimensionPadding);

                    if (i == 0)
                    {
                        constraintSet.Connect(header.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
                    }
                    else
                    {
                        constraintSet.Connect(header.Id, ConstraintSet.Top, topView, ConstraintSet.Bottom, dimensionPadding);
                    }

                    topView = divider.Id;
                }
            }

            // Applying writes the constraints to the children. The last divider is then hidden so
            // the list does not end with a line. With no questions, topView stays 0 and the lookup
            // uses that id.
            constraintSet.ApplyTo(layoutQuestions);
            var lastDivider = layoutQuestions?.FindViewById(topView);

            if (lastDivider is not null)
            {
                lastDivider.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Sets the questions header's top margin from ShowOrthodonticQuestions.
        /// </summary>
        private void UpdateQuestionSectionMarginForShowOrthodonticQuestions()
        {
            var show = ViewModel.ShowOrthodonticQuestions;

            // Only margin-capable layout parameters can carry a top margin; otherwise nothing
            // changes.
            if (textQuestionsHeader!.LayoutParameters is not ViewGroup.MarginLayoutParams paramsIn)
            {
                return;
            }

            // When orthodontic questions show, the margin is the default spacing dimension;
            // otherwise it is zero. The existing parameters object is changed in place.
            var marginTop = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.spacing_default);

            paramsIn.TopMargin = show ? marginTop : 0;
        }

        /// <summary>
        /// Maps each listed accident type to its label string. Null gives empty text, and any value
        /// not listed falls back to the product-liability label.
        /// </summary>
        private string GetAccidentType(AccidentType? accidentType)
        {
            if (!accidentType.HasValue)
            {
                return string.Empty;
            }

            var resourceId = accidentType switch
            {
                AccidentType.CommonLaw => Resource.String.treatment_claims_accident_cml,
                AccidentType.CompulsoryThirdParty => Resource.String.treatment_claims_accident_ctp,
                AccidentType.MedicalNegligence => Resource.String.treatment_claims_accident_mdn,
                AccidentType.ProductLiability => Resource.String.treatment_claims_accident_prl,
                AccidentType.PublicLiability => Resource.String.treatment_claims_accident_pbl,
                AccidentType.WorkCover => Resource.String.treatment_claims_accident_wkc,
                _ => Resource.String.treatment_claims_accident_prl,
            };

            return GetString(resourceId);
        }
    }
}
