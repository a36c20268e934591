/*
 * Shows a queued, not yet submitted claim on one scrollable screen and offers a retry or cancel
 * action for it. OnCreateView inflates the layout, caches every view it needs in fields and wires
 * the two buttons to view-model commands. OnActivityCreated sets up the toolbar, loads the claim
 * from the activity Intent or from saved JSON, picks the status text and the button to show, and
 * fills the treatment and attachment lists. AttachBindings binds view-model values to those cached
 * views and hides the sections that have no data. ReleaseAndroidReferences disposes the cached
 * views and adapters and clears the fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace App.Claims;

/// <summary>
/// Shows the details of a queued claim that has not been submitted yet.
/// </summary>
public class ClaimSummaryFragment : ViewModelFragment2<UnsubmittedClaimDetailsViewModel>, Android.Views.View.IOnClickListener
{
    private const string ClaimDataKey = "claim.unsubmitted.data";
    /// <summary>
    /// Resolved from ContainerBootstrap.Container the first time Value is read, not when the
    /// fragment is built. OnActivityCreated uses it to take the claim out of the activity Intent.
    /// </summary>
    private readonly Lazy<IParameterExtractor> parameterExtractor;
    /// <summary>
    /// Built the same lazy way as parameterExtractor, so nothing is resolved from the container
    /// until Value is first read.
    /// </summary>
    private readonly Lazy<IDateFormatter> dateFormatter;
    /// <summary>
    /// Created once for the type from a culture name held in ResourceStrings. It formats every
    /// money amount written with a format string in this class. CultureInfo.GetCultureInfo throws
    /// for an unknown name, which would surface when the type is first initialised.
    /// </summary>
    private static readonly CultureInfo DisplayCulture = CultureInfo.GetCultureInfo(ResourceStrings.GetString(25723));

    /// <summary>
    /// The prescription-source label, text and divider are shown or hidden together by bindings
    /// that check whether PrescriptionSource is empty.
    /// </summary>
    private Android.Widget.TextView? prescriptionSourceLabel;

    private Android.Widget.TextView? prescriptionSourceText;

    private Android.Views.View? prescriptionSourceDivider;

    /// <summary>
    /// Its text comes from FormatProviderTitle, which picks one of two strings depending on whether
    /// PrescriptionSource is empty.
    /// </summary>
    private Android.Widget.TextView? providerTitleText;

    private Android.Widget.TextView? providerNameText;

    private Android.Views.View? providerAddressDivider;

    private Android.Widget.TextView? providerAddressLabel;

    private Android.Widget.TextView? providerAddressText;

    /// <summary>
    /// Visible only while IsReferralRequired is true. The two referring-provider text views below
    /// it are bound unconditionally.
    /// </summary>
    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? referralContainer;

    private Android.Widget.TextView? referringProviderNameText;

    private Android.Widget.TextView? referringProviderAddressText;

    /// <summary>
    /// Bound to RetryCommand in OnCreateView. OnActivityCreated makes it visible when
    /// RetryIntervalCount exceeds 168 or when the claim is cancelled.
    /// </summary>
    private Android.Widget.Button? retryButton;

    /// <summary>
    /// Bound to CancelCommand and made visible only when the claim is neither past the retry limit
    /// nor cancelled.
    /// </summary>
    private Android.Widget.Button? cancelButton;

    /// <summary>
    /// Set once in OnActivityCreated to one of three status strings, chosen by the same checks that
    /// choose the button.
    /// </summary>
    private Android.Widget.TextView? statusText;

    /// <summary>
    /// Receives ViewModel.Address only on the cheque-payment path of AttachBindings.
    /// </summary>
    private Android.Widget.TextView? addressText;

    private Android.Widget.TextView? addressLabel;

    /// <summary>
    /// Made visible on the cheque-payment path. It gets text only when PhoneNumber is non-empty at
    /// binding time.
    /// </summary>
    private Android.Widget.TextView? phoneNumberText;

    private AndroidX.AppCompat.Widget.Toolbar? toolbar;

    /// <summary>
    /// Shared by both treatment adapters. At most one of treatmentsAdapter or
    /// medicalTreatmentsAdapter is attached, depending on the claim flow type.
    /// </summary>
    private AndroidX.RecyclerView.Widget.RecyclerView? treatmentsList;

    /// <summary>
    /// Gets an adapter only when HasAttachments is true. Otherwise attachmentsSection is set to
    /// Gone.
    /// </summary>
    private AndroidX.RecyclerView.Widget.RecyclerView? attachmentsList;

    private Android.Widget.TextView? totalCostText;

    private Android.Widget.TextView? accountNameText;

    private Android.Widget.TextView? accountNumberText;

    private Android.Widget.TextView? accountBsbText;

    private Android.Widget.TextView? emailAddressText;

    /// <summary>
    /// The bank-account and cheque layouts sit inside paymentSection. AttachBindings shows at most
    /// one of them.
    /// </summary>
    private Android.Widget.RelativeLayout? bankAccountLayout;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? chequePaymentLayout;

    /// <summary>
    /// The section containers are set to Gone as a whole when the view model reports nothing to
    /// show in them.
    /// </summary>
    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? providerSection;

    private Android.Widget.RelativeLayout? treatmentsSection;

    private Android.Widget.LinearLayout? claimDetailsSection;

    private Android.Widget.RelativeLayout? attachmentsSection;

    private Android.Widget.RelativeLayout? paymentSection;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? inpatientContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? accidentSection;

    /// <summary>
    /// Cleared and refilled at run time by BuildQuestions, one row per entry in
    /// ViewModel.Questions.
    /// </summary>
    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? questionsContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? fromDateContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? toDateContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? accidentTypeContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? accidentDescriptionContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? costRecoveryPossibleContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? costRecoveryDetailsContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? medicalConsultationContainer;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? medicalConsultationDetailsContainer;

    /// <summary>
    /// Visible only when ShowOrthodonticQuestions is true. The same flag drives the attachments
    /// header margin in UpdateAttachmentsMargin.
    /// </summary>
    private AndroidX.ConstraintLayout.Widget.ConstraintLayout? orthodonticContainer;

    private Android.Views.View? accidentTypeDivider;

    private Android.Views.View? thirdPartyDivider;

    private Android.Views.View? claimDetailsDivider;

    /// <summary>
    /// paidInFullDivider and the final-claim and final-cost views below are shown or hidden only by
    /// UpdatePaymentQuestions.
    /// </summary>
    private Android.Views.View? paidInFullDivider;

    private Android.Views.View? finalClaimDivider;

    private Android.Widget.TextView? inpatientText;

    private Android.Widget.TextView? thirdPartyText;

    private Android.Widget.TextView? accidentTypeLabel;

    private Android.Widget.TextView? accidentTypeText;

    private Android.Widget.TextView? managerDetailsLabel;

    private Android.Widget.TextView? managerDetailsText;

    private Android.Widget.TextView? fromDateText;

    private Android.Widget.TextView? toDateText;

    private Android.Widget.TextView? typeOfAccidentText;

    private Android.Widget.TextView? accidentDescriptionText;

    private Android.Widget.TextView? costRecoveryPossibleText;

    private Android.Widget.TextView? costRecoveryDetailsText;

    private Android.Widget.TextView? medicalConsultationText;

    private Android.Widget.TextView? medicalConsultationDetailsText;

    private Android.Widget.TextView? paidInFullText;

    private Android.Widget.TextView? finalClaimLabel;

    private Android.Widget.TextView? finalClaimText;

    private Android.Widget.TextView? finalCostLabel;

    private Android.Widget.TextView? finalCostText;

    /// <summary>
    /// Its top margin is set by UpdateAttachmentsMargin.
    /// </summary>
    private Android.Widget.TextView? attachmentsHeaderText;

    /// <summary>
    /// Used when the flow type is the default, RetailDental, RetailOrthodontic or Pharmacy. It
    /// stays null if Treatments was null.
    /// </summary>
    private BindingAdapter<ClaimItem4, ItemViewHolder2>? treatmentsAdapter;

    /// <summary>
    /// Used only for the OshcMedicalProvider flow type. It stays null if MedicalTreatments was
    /// null.
    /// </summary>
    private BindingAdapter<MedicalTreatmentItem, ItemViewHolder2>? medicalTreatmentsAdapter;

    /// <summary>
    /// Created from ViewModel.Attachments when HasAttachments is true. It is disposed in
    /// ReleaseAndroidReferences after the list drops it.
    /// </summary>
    private BindingAdapter<AttachmentItem, ItemViewHolder2>? attachmentsAdapter;

    /// <summary>
    /// Parameterless constructor for creating the fragment from managed code.
    /// </summary>
    public ClaimSummaryFragment()
    {
        // Both constructors build the same two Lazy wrappers, so the services are available
        // whichever way the fragment is created.
        this.parameterExtractor = new Lazy<IParameterExtractor>((() => Autofac.ResolutionExtensions.Resolve<IParameterExtractor>(ContainerBootstrap.Container)));
        this.dateFormatter = new Lazy<IDateFormatter>((() => Autofac.ResolutionExtensions.Resolve<IDateFormatter>(ContainerBootstrap.Container)));

    }

    /// <summary>
    /// Constructor the Android runtime uses to wrap an existing Java object. The handle and
    /// ownership arguments are passed to the base class unchanged.
    /// </summary>
    public ClaimSummaryFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
        this.parameterExtractor = new Lazy<IParameterExtractor>((() => Autofac.ResolutionExtensions.Resolve<IParameterExtractor>(ContainerBootstrap.Container)));
        this.dateFormatter = new Lazy<IDateFormatter>((() => Autofac.ResolutionExtensions.Resolve<IDateFormatter>(ContainerBootstrap.Container)));

    }

    /// <inheritdoc />
    public override Android.Views.View? OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup? container, Android.OS.Bundle? savedInstanceState)
    {
        // Passing false for attachToRoot leaves the returned view unattached, because the fragment
        // framework adds it to the container itself. Attaching it here as well would give the view
        // a parent twice.
        Android.Views.View? view = inflater.Inflate(2131558840, container, false);

        // If inflation yields nothing, the method returns before any field is set, so every cached
        // view field stays null.
        if (view == null)
        {
            return null;
        }

        // FindViewById returns null when the layout has no view with that id, so these fields are
        // nullable. Later code dereferences them with the null-forgiving operator.
        this.prescriptionSourceLabel = view.FindViewById<Android.Widget.TextView>(2131363473);

        this.providerTitleText = view.FindViewById<Android.Widget.TextView>(2131363516);

        this.prescriptionSourceDivider = view.FindViewById<Android.Views.View>(2131363474);

        this.providerAddressLabel = view.FindViewById<Android.Widget.TextView>(2131363501);

        this.providerAddressText = view.FindViewById<Android.Widget.TextView>(2131363502);

        this.prescriptionSourceText = view.FindViewById<Android.Widget.TextView>(2131363475);

        this.providerNameText = view.FindViewById<Android.Widget.TextView>(2131363518);

        this.providerAddressDivider = view.FindViewById<Android.Views.View>(2131362825);

        this.referralContainer = view != null ? view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363565) : null;

        this.referringProviderNameText = view != null ? view.FindViewById<Android.Widget.TextView>(2131363569) : null;

        this.referringProviderAddressText = view != null ? view.FindViewById<Android.Widget.TextView>(2131363564) : null;

        this.accidentTypeLabel = view.FindViewById<Android.Widget.TextView>(2131363977);

        this.accidentTypeText = view.FindViewById<Android.Widget.TextView>(2131363979);

        this.managerDetailsLabel = view.FindViewById<Android.Widget.TextView>(2131363903);

        this.medicalConsultationDetailsContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363059);

        this.orthodonticContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363242);

        this.thirdPartyText = view.FindViewById<Android.Widget.TextView>(2131363589);

        this.costRecoveryPossibleText = view.FindViewById<Android.Widget.TextView>(2131363554);

        this.costRecoveryDetailsText = view.FindViewById<Android.Widget.TextView>(2131363549);

        this.medicalConsultationText = view.FindViewById<Android.Widget.TextView>(2131363068);

        this.toDateText = view.FindViewById<Android.Widget.TextView>(2131362439);

        this.typeOfAccidentText = view.FindViewById<Android.Widget.TextView>(2131361896);

        this.accidentDescriptionText = view.FindViewById<Android.Widget.TextView>(2131361891);

        this.accidentSection = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131361875);

        this.questionsContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363538);

        this.fromDateContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131361981);

        this.cancelButton = view.FindViewById<Android.Widget.Button>(2131362158);

        this.addressText = view.FindViewById<Android.Widget.TextView>(2131362211);

        this.addressLabel = view.FindViewById<Android.Widget.TextView>(2131363436);

        this.emailAddressText = view.FindViewById<Android.Widget.TextView>(2131362487);

        this.totalCostText = view.FindViewById<Android.Widget.TextView>(2131363939);

        this.treatmentsList = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(2131363954);

        this.toDateContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131362435);

        this.accidentTypeContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131361892);

        this.accidentDescriptionContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131361887);

        this.finalClaimText = view.FindViewById<Android.Widget.TextView>(2131362580);

        this.finalCostLabel = view.FindViewById<Android.Widget.TextView>(2131363933);

        this.finalCostText = view.FindViewById<Android.Widget.TextView>(2131363937);

        this.claimDetailsDivider = view.FindViewById<Android.Views.View>(2131362239);

        this.paidInFullDivider = view.FindViewById<Android.Views.View>(2131362247);

        this.finalClaimDivider = view.FindViewById<Android.Views.View>(2131362575);

        this.phoneNumberText = view.FindViewById<Android.Widget.TextView>(2131363437);

        this.bankAccountLayout = view.FindViewById<Android.Widget.RelativeLayout>(2131363320);

        this.chequePaymentLayout = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363321);

        this.medicalConsultationDetailsText = view.FindViewById<Android.Widget.TextView>(2131363063);

        this.paidInFullText = view.FindViewById<Android.Widget.TextView>(2131362249);

        this.finalClaimLabel = view.FindViewById<Android.Widget.TextView>(2131362576);

        this.toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(2131362017);

        this.statusText = view.FindViewById<Android.Widget.TextView>(2131363593);

        this.retryButton = view.FindViewById<Android.Widget.Button>(2131363592);

        this.costRecoveryPossibleContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363550);

        this.costRecoveryDetailsContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363545);

        this.medicalConsultationContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363064);

        this.attachmentsList = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(2131362038);

        this.inpatientText = view.FindViewById<Android.Widget.TextView>(2131362780);

        this.inpatientContainer = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131362776);

        this.attachmentsHeaderText = view.FindViewById<Android.Widget.TextView>(2131362037);

        // This runs after retryButton and cancelButton are looked up further up the method. Moving
        // it above those lookups would hand null to BindCommand. Both buttons use the same
        // event-name string, and the command objects are read from the view model at this point.
        BindingFactory2.BindCommand(this!.retryButton!, ResourceStrings.GetString(22857), this.ViewModel.RetryCommand);

        BindingFactory2.BindCommand(this!.cancelButton!, ResourceStrings.GetString(22857), this.ViewModel.CancelCommand);

        this.managerDetailsText = view.FindViewById<Android.Widget.TextView>(2131363905);

        this.thirdPartyDivider = view.FindViewById<Android.Views.View>(2131363586);

        this.accidentTypeDivider = view.FindViewById<Android.Views.View>(2131363978);

        this.accountNameText = view.FindViewById<Android.Widget.TextView>(2131361901);

        this.accountNumberText = view.FindViewById<Android.Widget.TextView>(2131361905);

        this.accountBsbText = view.FindViewById<Android.Widget.TextView>(2131362121);

        this.providerSection = view.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(2131363504);

        this.treatmentsSection = view.FindViewById<Android.Widget.RelativeLayout>(2131363958);

        this.claimDetailsSection = view.FindViewById<Android.Widget.LinearLayout>(2131362240);

        this.attachmentsSection = view.FindViewById<Android.Widget.RelativeLayout>(2131362043);

        this.paymentSection = view.FindViewById<Android.Widget.RelativeLayout>(2131362072);

        this.fromDateText = view.FindViewById<Android.Widget.TextView>(2131361985);

        // The view is returned whether or not every lookup found its view.
        return view;
    }

    /// <inheritdoc />
    public override void OnSaveInstanceState(Android.OS.Bundle outState)
    {

        // The base class writes its own state first. The claim JSON is then added to the same
        // bundle.
        base.OnSaveInstanceState(outState);

        // Serialises the whole ClaimData object to JSON text with Newtonsoft.Json and stores it
        // under a key taken from ResourceStrings.
        outState.PutString(ResourceStrings.GetString(23041), Newtonsoft.Json.JsonConvert.SerializeObject(this.ViewModel.ClaimData));
    }

    /// <inheritdoc />
    public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
    {

        base.OnActivityCreated(savedInstanceState);

        // Toolbar setup needs an AppCompatActivity. Any other host makes the method return early,
        // and then no claim is loaded, no status is chosen and no lists are filled.
        AndroidX.AppCompat.App.AppCompatActivity? activity = this.Activity as AndroidX.AppCompat.App.AppCompatActivity;

        if (activity == null)
        {
            return;
        }

        // The toolbar is titled and configured before SetSupportActionBar, then given a navigation
        // icon whose clicks go to OnClick on this fragment.
        this.toolbar!.Title = this.GetString(2131951812);

        activity.SetSupportActionBar(this.toolbar);

        this.toolbar!.SetNavigationIcon(2131231066);

        // Clicking the navigation icon calls OnClick, which pops the fragment back stack.
        this.toolbar!.SetNavigationOnClickListener(this);

        this.toolbar!.SetCollapsible(false);

        this.toolbar!.SetNavigationContentDescription(2131951714);

        // SupportActionBar can be null, and then only the title-display flag is skipped.
        AndroidX.AppCompat.App.ActionBar? actionBar = activity!.SupportActionBar;

        if (actionBar != null)
        {
            actionBar.SetDisplayShowTitleEnabled(true);
        }

        QueuedClaim2.QueuedClaim? claim = null;

        // A null saved state means a fresh start, so the claim comes from the activity Intent
        // through parameterExtractor. After re-creation the claim comes from a JSON string in the
        // bundle instead.
        if (savedInstanceState == null)
        {
            claim = this.parameterExtractor!.Value.GetAndRemoveParameter<QueuedClaim2.QueuedClaim>(this!.Activity!.Intent!);
        }
        else
        {
            // If the bundle has no string under this key, claim stays null and the view model is
            // not initialised here.
            string? savedClaim = savedInstanceState.GetString(ResourceStrings.GetString(23064));

            if (savedClaim != null)
            {
                claim = Newtonsoft.Json.JsonConvert.DeserializeObject<QueuedClaim2.QueuedClaim>(savedClaim);
            }
        }

        // Initialize and the analytics screen values are set only when a claim was found. Without
        // one, ViewModel.ClaimData is read below as it already stands.
        if (claim != null)
        {
            this.ViewModel.Initialize(claim);

            // ScreenName and ScreenParameters are set after Initialize, because
            // AnalyticsContextData is read from the view model that Initialize has just filled.
            this.ScreenName = StringTable.Text040;

            this.ScreenParameters = this.ViewModel.AnalyticsContextData;
        }

        // The order of the checks matters. With RetryIntervalCount 169, the retry button and the
        // first status string win even if IsCancelled is true. At exactly 168 the cancelled check
        // decides. In the final branch only the cancel button is made visible, and the other
        // button keeps the visibility the layout gave it.
        if (this.ViewModel.ClaimData.RetryIntervalCount > 168)
        {
            this.statusText!.Text = this.GetString(2131953426);

            this.retryButton!.Visibility = Android.Views.ViewStates.Visible;
        }
        else if (this.ViewModel.ClaimData.IsCancelled == true)
        {
            // A cancelled claim within the retry limit shows the retry button and a cancelled
            // status string.
            this.retryButton!.Visibility = Android.Views.ViewStates.Visible;

            this.statusText!.Text = this.GetString(2131951770);
        }
        else
        {
            // Any other claim shows the cancel button instead of the retry button.
            this.cancelButton!.Visibility = Android.Views.ViewStates.Visible;

            this.statusText!.Text = this.GetString(2131951768);
        }

        // HasTreatments picks whether the list is filled. ClaimFlowType then picks which item type
        // and binder feed it.
        if (this.ViewModel.HasTreatments == true)
        {
            // The default flow type is grouped with RetailDental, RetailOrthodontic and Pharmacy
            // and uses ClaimItem4 rows. A flow type outside this list and OshcMedicalProvider
            // leaves the list with no adapter while its section stays visible.
            if (this.ViewModel.ClaimData.ClaimFlowType == default(Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType) || this.ViewModel.ClaimData.ClaimFlowType == Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType.RetailDental || this.ViewModel.ClaimData.ClaimFlowType == Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType.RetailOrthodontic || this.ViewModel.ClaimData.ClaimFlowType == Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType.Pharmacy)
            {
                // Each call to this method adds another ItemDivider decoration to the same
                // RecyclerView, and all added decorations are drawn.
                this.treatmentsList!.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.Activity));

                this.treatmentsList.AddItemDecoration(new ItemDivider(this.Activity));

                // ToList copies Treatments into a new list for the adapter. BindTreatmentAt,
                // however, reads the row data by position from ViewModel.Treatments itself. A null
                // Treatments gives a null adapter, so SetAdapter receives null.
                this.treatmentsAdapter = this.ViewModel.Treatments != null ? BindingFactory.CreateAdapter<ClaimItem4, ItemViewHolder2>(System.Linq.Enumerable.ToList<ClaimItem4>(this.ViewModel.Treatments), 2131558841, this.BindTreatmentAt, null) : null;

                this.treatmentsList.SetAdapter(this.treatmentsAdapter);
            }
            else if (this.ViewModel.ClaimData.ClaimFlowType == Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType.OshcMedicalProvider)
            {
                // The OshcMedicalProvider path uses the same list view and row layout but binds
                // MedicalTreatmentItem rows through BindMedicalTreatmentAt.
                this.treatmentsList!.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.Activity));

                this.treatmentsList.AddItemDecoration(new ItemDivider(this.Activity));

                this.medicalTreatmentsAdapter = this.ViewModel.MedicalTreatments != null ? BindingFactory.CreateAdapter<MedicalTreatmentItem, ItemViewHolder2>(System.Linq.Enumerable.ToList<MedicalTreatmentItem>(this.ViewModel.MedicalTreatments), 2131558841, this.BindMedicalTreatmentAt, null) : null;

                this.treatmentsList.SetAdapter(this.medicalTreatmentsAdapter);
            }
        }
        else
        {
            // AttachBindings hides this section again when HasTreatments is false, so either
            // method alone is enough to hide it.
            this.treatmentsSection!.Visibility = Android.Views.ViewStates.Gone;
        }

        if (this.ViewModel.HasAttachments == true)
        {
            this.attachmentsList!.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.Activity));

            this.attachmentsList.AddItemDecoration(new ItemDivider(this.Activity));

            // Attachments is passed directly, not copied, with its own row layout and
            // BindAttachment as the row binder.
            this.attachmentsAdapter = BindingFactory.CreateAdapter<AttachmentItem, ItemViewHolder2>(this.ViewModel.Attachments!, 2131558737, this.BindAttachment, null);

            this.attachmentsList.SetAdapter(this.attachmentsAdapter);
        }
        else
        {
            // With no attachments the whole section is removed from layout instead of showing an
            // empty list.
            this.attachmentsSection!.Visibility = Android.Views.ViewStates.Gone;
        }
    }

    /// <summary>
    /// Row binder for the attachments list. Rows whose holder is not an ItemViewHolder2 are left as
    /// they are.
    /// </summary>
    private void BindAttachment(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, AttachmentItem attachment, int position)
    {
        if ((object)holder is not ItemViewHolder2 itemHolder)
        {
            return;
        }

        // Each row shows the attachment's DisplayName and one of two icons.
        Android.Widget.TextView nameView = itemHolder!.FindView<Android.Widget.TextView>(2131362798);

        Android.Widget.ImageView iconView = itemHolder!.FindView<Android.Widget.ImageView>(2131364000);

        nameView!.Text = attachment!.DisplayName;

        // The icon depends only on the file path's ending. A path that ends with the suffix from
        // ResourceStrings gets the first drawable, and any other path gets the second.
        int iconResource = attachment!.Path!.EndsWith(ResourceStrings.GetString(23341)) ? 2131231165 : 2131231133;

        iconView!.SetImageResource(iconResource);
    }

    /// <summary>
    /// Builds the question rows by hand and lays them out in a two-column ConstraintLayout. The
    /// first loop adds four children per question in a fixed order: barrier, key, value, divider.
    /// The second loop reads them back by index in groups of four, so the add order and the per-row
    /// count must stay in step.
    /// </summary>
    private void BuildQuestions()
    {
        // Clearing first stops repeated calls from stacking duplicate rows. It also makes child
        // index 0 the first barrier, which the index-based second loop relies on.
        this.questionsContainer!.RemoveAllViews();

        // Pixel sizes are read once before the loop. The start and end paddings also serve as the
        // divider's side and top margins and as the gap before each later row.
        int startPadding = base.Resources.GetDimensionPixelSize(2131165450);

        int endPadding = base.Resources.GetDimensionPixelSize(2131165451);

        int topMargin = base.Resources.GetDimensionPixelSize(2131166216);

        int dividerHeight = base.Resources.GetDimensionPixelSize(2131165428);

        // Questions is walked as key/value pairs. Each key goes in the left column and its value
        // in the right column.
        foreach (var question in this.ViewModel.Questions!)
        {
            // Every created view gets a generated id, because ConstraintSet connects views only by
            // id. The ContextThemeWrapper applies a style resource when the view is built.
            Android.Widget.TextView keyView = new Android.Widget.TextView(new Android.Views.ContextThemeWrapper(this.Context, 2132017570), null, 0)
            {
                Id = Android.Views.View.GenerateViewId(),

                Text = question.Key,

                Gravity = Android.Views.GravityFlags.Start
            };

            keyView.SetPadding(startPadding, 0, endPadding, 0);

            Android.Widget.TextView valueView = new Android.Widget.TextView(new Android.Views.ContextThemeWrapper(this.Context, 2132017586), null, 0)
            {
                Id = Android.Views.View.GenerateViewId(),

                Text = question.Value,

                Gravity = Android.Views.GravityFlags.Start
            };

            valueView.SetPadding(startPadding, 0, endPadding, 0);

            // Barrier Type 3 is the ConstraintLayout bottom barrier. It sits below whichever of
            // the key or value text is taller, so a wrapped value pushes the divider down.
            AndroidX.ConstraintLayout.Widget.Barrier barrier = new AndroidX.ConstraintLayout.Widget.Barrier(this.Activity)
            {
                Id = Android.Views.View.GenerateViewId(),

                Type = 3
            };

            // The barrier follows exactly the two text views of its own row.
            barrier.SetReferencedIds(new int[]
            {
                valueView.Id,

                keyView.Id
            });

            // -2 is WRAP_CONTENT. The text views use width 0, ConstraintLayout's match-constraint
            // width, so the guideline and parent constraints set their widths.
            AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams barrierParams = new AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams(-2, -2);

            AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams keyParams = new AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams(0, -2);

            keyParams.TopMargin = topMargin;

            AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams valueParams = new AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams(0, -2);

            keyView.LayoutParameters = keyParams;

            valueView.LayoutParameters = valueParams;

            // Each row ends with a thin divider whose height comes from dividerHeight and whose
            // width also comes from its constraints.
            Android.Views.View divider = new Android.Views.View(new Android.Views.ContextThemeWrapper(this.Context, 2132017504), null, 0)
            {
                Id = Android.Views.View.GenerateViewId()
            };

            // When the fragment is detached, Activity is null and the application context supplies
            // the colour instead.
            Android.Content.Context? colorContext = this.Activity;

            if (colorContext == null)
            {
                colorContext = Android.App.Application.Context;
            }

            // ContextCompat.GetColor returns a packed ARGB int, which is wrapped in a Color for
            // SetBackgroundColor.
            Android.Graphics.Color dividerColor = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(colorContext!, 2131099742));

            divider.SetBackgroundColor(dividerColor);

            AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams dividerParams = new AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams(0, dividerHeight);

            divider.LayoutParameters = dividerParams;

            // Only the barrier is added with explicit layout params. The other three views carry
            // the params assigned above.
            this.questionsContainer.AddView(barrier, barrierParams);

            this.questionsContainer.AddView(keyView);

            this.questionsContainer.AddView(valueView);

            this.questionsContainer.AddView(divider);
        }

        // The constraints are built in one ConstraintSet and applied together after the loop,
        // instead of being set on each view's params one by one.
        AndroidX.ConstraintLayout.Widget.ConstraintSet constraintSet = new AndroidX.ConstraintLayout.Widget.ConstraintSet();

        int previousDividerId = 0;

        // Clone copies the container's current children and their params into the set, so the
        // generated ids are known to it before any Connect call.
        constraintSet.Clone(this.questionsContainer);

        int guidelineId = Android.Views.View.GenerateViewId();

        // Orientation 1 is a vertical guideline. At 0.4 it splits the width 40 to 60 between the
        // key and value columns.
        constraintSet.Create(guidelineId, 1);

        constraintSet.SetGuidelinePercent(guidelineId, 0.4f);

        // childIndex moves forward four steps per question. With two questions, indexes 0 to 3
        // form the first row and 4 to 7 the second.
        int childIndex = 0;

        // This walks Questions.Count rows and relies on the dictionary having the same count it
        // had when the views were added.
        for (int i = 0; i < this.ViewModel.Questions!.Count; i++)
        {
            Android.Views.View? barrierView = this.questionsContainer.GetChildAt(childIndex++);

            Android.Views.View? keyView = this.questionsContainer.GetChildAt(childIndex++);

            Android.Views.View? valueView = this.questionsContainer.GetChildAt(childIndex++);

            Android.Views.View? divider = this.questionsContainer.GetChildAt(childIndex++);

            // A row with a missing child is skipped without updating previousDividerId. The next
            // row then hangs below the last good divider.
            if (barrierView == null || keyView == null || valueView == null || divider == null)
            {
                continue;
            }

            // Side ids 6 and 7 are start and end, and id 0 is the parent. The key spans from the
            // parent start to the guideline, and the value from the guideline to the parent end,
            // aligned to the key's top.
            constraintSet.Connect(keyView.Id, 6, 0, 6);

            constraintSet.Connect(keyView.Id, 7, guidelineId, 6);

            constraintSet.Connect(valueView.Id, 3, keyView.Id, 3);

            constraintSet.Connect(valueView.Id, 6, guidelineId, 7);

            constraintSet.Connect(valueView.Id, 7, 0, 7);

            // The divider is inset by the two paddings and placed startPadding below the row's
            // bottom barrier (sides 3 and 4 are top and bottom).
            constraintSet.Connect(divider.Id, 6, 0, 6, startPadding);

            constraintSet.Connect(divider.Id, 7, 0, 7, endPadding);

            constraintSet.Connect(divider.Id, 3, barrierView.Id, 4, startPadding);

            // The first row is pinned to the top of the container. Each later row starts
            // startPadding below the previous row's divider, which chains the rows vertically.
            if (i == 0)
            {
                constraintSet.Connect(keyView.Id, 3, 0, 3);
            }
            else
            {
                constraintSet.Connect(keyView.Id, 3, previousDividerId, 4, startPadding);
            }

            // Remembered for the next row's top constraint. After the loop it names the last row's
            // divider.
            previousDividerId = divider.Id;
        }

        // Applying the set replaces the constraints of the children it holds in one step.
        constraintSet.ApplyTo(this.questionsContainer);

        // The last row's divider is set to Gone so no rule is drawn under the final question. With
        // an empty dictionary previousDividerId remains 0.
        Android.Views.View? lastDivider = this.questionsContainer?.FindViewById(previousDividerId);

        if (lastDivider != null)
        {
            lastDivider.Visibility = Android.Views.ViewStates.Gone;
        }
    }

    /// <inheritdoc />
    protected override void AttachBindings()
    {
        // Provider bindings are created only when HasProvider is true at binding time. Otherwise
        // the whole provider section is hidden and none of its views are bound.
        if (this.ViewModel.HasProvider == true)
        {
            // ToVisibilityGoneWhenTrue gets true for a null or empty source, so these views are
            // Gone exactly when PrescriptionSource is empty.
            this.AddBinding<string, Android.Views.ViewStates>(BindingFactory2.CreateBinding<string, Android.Views.ViewStates>(this, () => this.ViewModel.PrescriptionSource!, () => this!.prescriptionSourceLabel!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));

            this.AddBinding<string, Android.Views.ViewStates>(BindingFactory2.CreateBinding<string, Android.Views.ViewStates>(this, () => this.ViewModel.PrescriptionSource!, () => this!.prescriptionSourceText!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));

            this.AddBinding<string, Android.Views.ViewStates>(BindingFactory2.CreateBinding<string, Android.Views.ViewStates>(this, () => this.ViewModel.PrescriptionSource!, () => this!.prescriptionSourceDivider!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));

            // The prescription-source text and, below, the provider title both follow
            // PrescriptionSource. The title goes through FormatProviderTitle, not the raw string.
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.PrescriptionSource!, () => this!.prescriptionSourceText!.Text, BindingMode.OneWay, null, null));

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ProviderAddress!, () => this!.providerAddressText!.Text, BindingMode.OneWay, null, null));

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.PrescriptionSource!, () => this!.providerTitleText!.Text, BindingMode.OneWay, null, null).WithConverter(this.FormatProviderTitle));

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ProviderName!, () => this!.providerNameText!.Text, BindingMode.OneWay, null, null));

            // The address label also takes PrescriptionSource only to trigger
            // FormatProviderAddressLabel, which returns the same string for any input.
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.PrescriptionSource!, () => this!.providerAddressLabel!.Text, BindingMode.OneWay, null, null).WithConverter(this.FormatProviderAddressLabel));

            // The address divider, label and text are Gone together whenever ProviderAddress is
            // empty.
            this.AddBinding<string, Android.Views.ViewStates>(BindingFactory2.CreateBinding<string, Android.Views.ViewStates>(this, () => this.ViewModel.ProviderAddress!, () => this!.providerAddressDivider!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));

            this.AddBinding<string, Android.Views.ViewStates>(BindingFactory2.CreateBinding<string, Android.Views.ViewStates>(this, () => this.ViewModel.ProviderAddress!, () => this!.providerAddressLabel!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));

            this.AddBinding<string, Android.Views.ViewStates>(BindingFactory2.CreateBinding<string, Android.Views.ViewStates>(this, () => this.ViewModel.ProviderAddress!, () => this!.providerAddressText!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));
        }
        else
        {
            // With no provider the section is hidden, and its inner views keep no bindings.
            this.providerSection!.Visibility = Android.Views.ViewStates.Gone;
        }

        // The referral container shows for true and hides for false. Both default values passed to
        // the binding are false.
        this.AddBinding<bool, Android.Views.ViewStates>(BindingFactory2.CreateBinding<bool, Android.Views.ViewStates>(this, () => this.ViewModel.IsReferralRequired!, () => this!.referralContainer!.Visibility, BindingMode.OneWay, false, false).WithConverter(value => value == false ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible));

        this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ReferringProviderName!, () => this!.referringProviderNameText!.Text, BindingMode.OneWay, null, null));

        this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ReferringProviderAddress!, () => this!.referringProviderAddressText!.Text, BindingMode.OneWay, null, null));

        // When HasBankAccount is true, the payment section and bank layout are shown, the cheque
        // layout is hidden and the account fields are bound.
        if (this.ViewModel.HasBankAccount == true)
        {
            this.paymentSection!.Visibility = Android.Views.ViewStates.Visible;

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.AccountName!, () => this!.accountNameText!.Text, BindingMode.OneWay, null, null));

            this.chequePaymentLayout!.Visibility = Android.Views.ViewStates.Gone;

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.AccountNumber!, () => this!.accountNumberText!.Text, BindingMode.OneWay, null, null));

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.AccountBsb!, () => this!.accountBsbText!.Text, BindingMode.OneWay, null, null));

            this.bankAccountLayout!.Visibility = Android.Views.ViewStates.Visible;
        }
        else
        {
            this.paymentSection!.Visibility = Android.Views.ViewStates.Gone;
        }

        // This check runs after the bank-account branch and can override it. If both flags are
        // true, the cheque layout wins and the bank layout is hidden again. If only the cheque
        // flag is true, it undoes the earlier Gone on paymentSection.
        if (this.ViewModel.HasCheckPayment == true)
        {
            this.paymentSection!.Visibility = Android.Views.ViewStates.Visible;

            this.chequePaymentLayout!.Visibility = Android.Views.ViewStates.Visible;

            this.addressLabel!.Visibility = Android.Views.ViewStates.Visible;

            this.phoneNumberText!.Visibility = Android.Views.ViewStates.Visible;

            // The phone view is made visible here, but its text is set only by the separate
            // PhoneNumber binding below.
            this.bankAccountLayout!.Visibility = Android.Views.ViewStates.Gone;

            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.Address!, () => this!.addressText!.Text, BindingMode.OneWay, null, null));
        }

        // TwoWay, unlike the other bindings here, so changes made in emailAddressText flow back
        // into ViewModel.EmailAddress.
        this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.EmailAddress!, () => this!.emailAddressText!.Text, BindingMode.TwoWay, null, null));

        // Checked once at binding time. If PhoneNumber is empty now, no binding is made and a
        // later value is not shown.
        if (string.IsNullOrEmpty(this.ViewModel.PhoneNumber) == false)
        {
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.PhoneNumber!, () => this!.phoneNumberText!.Text, BindingMode.OneWay, null, null));
        }

        // TotalCost is formatted with a format string from ResourceStrings and DisplayCulture, so
        // the output does not depend on the device culture.
        if (this.ViewModel.HasTreatments == true)
        {
            this.AddBinding<decimal, string>(BindingFactory2.CreateBinding<decimal, string>(this, () => this.ViewModel.TotalCost!, () => this!.totalCostText!.Text, BindingMode.OneWay, decimal.Zero, decimal.Zero).WithConverter(value => value.ToString(ResourceStrings.GetString(25748), DisplayCulture)));
        }
        else
        {
            this.treatmentsSection!.Visibility = Android.Views.ViewStates.Gone;
        }

        // The claim-details section is hidden only when hospital, third-party, questions and
        // claim-details flags are all false. Any one true flag keeps it and moves on to the checks
        // inside.
        if (this.ViewModel.HasHospital == false && this.ViewModel.HasThirdParty == false && this.ViewModel.HasQuestions == false && this.ViewModel.HasClaimDetails == false)
        {
            this.claimDetailsSection!.Visibility = Android.Views.ViewStates.Gone;
        }
        else
        {
            // The inpatient row needs HasHospital or HasClaimDetails. Then TreatedAsInpatient is
            // turned into a yes/no string by FormatInpatient.
            if (this.ViewModel.HasHospital == false && this.ViewModel.HasClaimDetails == false)
            {
                this.inpatientContainer!.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                this.AddBinding<bool, string>(BindingFactory2.CreateBinding<bool, string>(this, () => this.ViewModel.TreatedAsInpatient!, () => this!.inpatientText!.Text, BindingMode.OneWay, false, false).WithConverter(this.FormatInpatient));
            }

            // The accident block needs HasThirdParty or HasClaimDetails.
            if (this.ViewModel.HasThirdParty == false && this.ViewModel.HasClaimDetails == false)
            {
                this.accidentSection!.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                // AccidentType is read once here to pick a branch. The bindings inside each branch
                // still follow later changes to it.
                System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType> accidentType = this.ViewModel.AccidentType;

                // With a structured accident type, the third-party answer, type name and trimmed
                // manager details are shown, and the free-text type and description containers are
                // hidden.
                if (accidentType.HasValue == true)
                {
                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, string>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, string>(this, () => this.ViewModel.AccidentType, () => this!.thirdPartyText!.Text, BindingMode.OneWay, null, null).WithConverter(this.FormatHasAccident));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, string>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, string>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeText!.Text, BindingMode.OneWay, null, null).WithConverter(this.FormatAccidentType));

                    // A null ManagerDetails stays null instead of throwing on Trim.
                    this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ManagerDetails!, () => this!.managerDetailsText!.Text, BindingMode.OneWay, null, null).WithConverter(value => value != null ? value.Trim() : null));

                    // The accident-type label and text, the manager-details label and text and the
                    // two dividers are all Visible while AccidentType has a value and Gone once it
                    // is null.
                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeLabel!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeText!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.managerDetailsLabel!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.managerDetailsText!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.thirdPartyDivider!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeDivider!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    // The free-text type and description containers are hidden in this branch even
                    // if TypeOfAccident or AccidentDescription has text.
                    this.accidentDescriptionContainer!.Visibility = Android.Views.ViewStates.Gone;

                    this.accidentTypeContainer!.Visibility = Android.Views.ViewStates.Gone;
                }
                else
                {
                    // FormatNoAccident maps null and non-null the same way FormatHasAccident does,
                    // so the third-party text follows the same rule on both branches.
                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, string>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, string>(this, () => this.ViewModel.AccidentType, () => this!.thirdPartyText!.Text, BindingMode.OneWay, null, null).WithConverter(this.FormatNoAccident));

                    if (this.ViewModel.AccidentType.HasValue == false)
                    {
                        // Without a structured accident type, each free-text container is shown
                        // only if its string is non-empty at binding time.
                        if (string.IsNullOrEmpty(this.ViewModel.TypeOfAccident) == false)
                        {
                            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.TypeOfAccident!, () => this!.typeOfAccidentText!.Text, BindingMode.OneWay, null, null));
                        }
                        else
                        {
                            this.accidentTypeContainer!.Visibility = Android.Views.ViewStates.Gone;
                        }

                        if (string.IsNullOrEmpty(this.ViewModel.AccidentDescription) == false)
                        {
                            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.AccidentDescription!, () => this!.accidentDescriptionText!.Text, BindingMode.OneWay, null, null));
                        }
                        else
                        {
                            this.accidentDescriptionContainer!.Visibility = Android.Views.ViewStates.Gone;
                        }
                    }

                    // These visibility bindings match the ones in the first branch. Since
                    // AccidentType is null here, they start out Gone.
                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeLabel!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeText!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.managerDetailsLabel!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.managerDetailsText!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.thirdPartyDivider!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));

                    this.AddBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(BindingFactory2.CreateBinding<System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType>, Android.Views.ViewStates>(this, () => this.ViewModel.AccidentType, () => this!.accidentTypeDivider!.Visibility, BindingMode.OneWay, null, null).WithConverter(value => value.HasValue == true ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone));
                }
            }
        }

        // BuildQuestions is hooked to the Questions source only when HasQuestions is true, since
        // it dereferences Questions and indexes its rows.
        if (this.ViewModel.HasQuestions == true)
        {
            this.AddBinding<System.Collections.Generic.IDictionary<string, string>, System.Collections.Generic.IDictionary<string, string>>(BindingFactory.CreateSourceBinding<System.Collections.Generic.IDictionary<string, string>>(this, () => this.ViewModel.Questions!, BindingMode.OneTime, null, null).WhenSourceChanged(this.BuildQuestions));
        }

        // Each date container is hidden when its date is null at binding time. Otherwise the date
        // is shown through DateTime.ToString, which uses the current culture's default format.
        System.Nullable<System.DateTime> dateValue = this.ViewModel.FromDate;

        if (dateValue.HasValue == true)
        {
            // This converter uses no format string, unlike the cost fields, so the date's look
            // depends on the device culture.
            this.AddBinding<System.Nullable<System.DateTime>, string>(BindingFactory2.CreateBinding<System.Nullable<System.DateTime>, string>(this, () => this.ViewModel.FromDate, () => this!.fromDateText!.Text, BindingMode.OneWay, null, null).WithConverter(value => value != null ? value.ToString() : null));
        }
        else
        {
            this.fromDateContainer!.Visibility = Android.Views.ViewStates.Gone;
        }

        dateValue = this.ViewModel.ToDate;

        if (dateValue.HasValue == true)
        {
            this.AddBinding<System.Nullable<System.DateTime>, string>(BindingFactory2.CreateBinding<System.Nullable<System.DateTime>, string>(this, () => this.ViewModel.ToDate, () => this!.toDateText!.Text, BindingMode.OneWay, null, null).WithConverter(value => value != null ? value.ToString() : null));
        }
        else
        {
            this.toDateContainer!.Visibility = Android.Views.ViewStates.Gone;
        }

        // The cost-recovery rows follow the same rule as the dates: bound when non-empty at
        // binding time, otherwise their container is hidden.
        if (string.IsNullOrEmpty(this.ViewModel.CostRecoveryPossible) == false)
        {
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.CostRecoveryPossible!, () => this!.costRecoveryPossibleText!.Text, BindingMode.OneWay, null, null));
        }
        else
        {
            this.costRecoveryPossibleContainer!.Visibility = Android.Views.ViewStates.Gone;
        }

        if (string.IsNullOrEmpty(this.ViewModel.CostRecoveryDetails) == false)
        {
            this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.CostRecoveryDetails!, () => this!.costRecoveryDetailsText!.Text, BindingMode.OneWay, null, null));
        }
        else
        {
            this.costRecoveryDetailsContainer!.Visibility = Android.Views.ViewStates.Gone;
        }

        // A null IsMedicalConsultation hides both the consultation row and its details row. A
        // value shows the answer and, if MedicalConsultationDetails is non-empty, the details.
        System.Nullable<bool> medicalConsultation = this.ViewModel.IsMedicalConsultation;

        if (medicalConsultation.HasValue == true)
        {
            // Reached only when IsMedicalConsultation had a value at binding time, which
            // FormatMedicalConsultation relies on because it reads Value directly.
            this.AddBinding<System.Nullable<bool>, string>(BindingFactory2.CreateBinding<System.Nullable<bool>, string>(this, () => this.ViewModel.IsMedicalConsultation, () => this!.medicalConsultationText!.Text, BindingMode.OneWay, null, null).WithConverter(this.FormatMedicalConsultation));

            if (string.IsNullOrEmpty(this.ViewModel.MedicalConsultationDetails) == false)
            {
                this.AddBinding<string, string>(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.MedicalConsultationDetails!, () => this!.medicalConsultationDetailsText!.Text, BindingMode.OneWay, null, null));
            }
            else
            {
                this.medicalConsultationDetailsContainer!.Visibility = Android.Views.ViewStates.Gone;
            }
        }
        else
        {
            // Both containers are hidden, because details have no meaning without an answer.
            this.medicalConsultationContainer!.Visibility = Android.Views.ViewStates.Gone;

            this.medicalConsultationDetailsContainer!.Visibility = Android.Views.ViewStates.Gone;
        }

        // The payment answers use OneTime bindings, so they show the values present when bindings
        // attach. A null answer becomes an empty string through FormatYesNo.
        this.AddBinding<System.Nullable<bool>, string>(BindingFactory.CreateBinding<System.Nullable<bool>, string>(this, () => this.ViewModel.HasPaidInFull!, () => this!.paidInFullText!.Text, BindingMode.OneTime, null, null).WithConverter(this.FormatYesNo));

        this.AddBinding<System.Nullable<bool>, string>(BindingFactory.CreateBinding<System.Nullable<bool>, string>(this, () => this.ViewModel.IsThisFinalClaim!, () => this!.finalClaimText!.Text, BindingMode.OneTime, null, null).WithConverter(this.FormatYesNo));

        // FinalCost is written through the currency helper when present and as an empty string
        // when null.
        this.AddBinding<System.Nullable<decimal>, string>(BindingFactory.CreateBinding<System.Nullable<decimal>, string>(this, () => this.ViewModel.FinalCost!, () => this!.finalCostText!.Text, BindingMode.OneTime, default(System.Nullable<decimal>), default(System.Nullable<decimal>)).WithConverter(value => value != null ? CurrencyExtensions.ToCurrencyString(value.Value) : string.Empty));

        // The orthodontic container is Visible for true and Gone for false.
        this.AddBinding<bool, Android.Views.ViewStates>(BindingFactory.CreateBinding<bool, Android.Views.ViewStates>(this, () => this.ViewModel.ShowOrthodonticQuestions, () => this!.orthodonticContainer!.Visibility, BindingMode.OneTime, false, false).WithConverter(value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value)));

        // The same flag also drives the attachments header's top margin through
        // UpdateAttachmentsMargin.
        this.AddBinding<bool, bool>(BindingFactory.CreateSourceBinding<bool>(this, () => this.ViewModel.ShowOrthodonticQuestions, BindingMode.OneTime, false, false).WhenSourceChanged(this.UpdateAttachmentsMargin));

        // Both payment answers hook the same handler, because UpdatePaymentQuestions reads both
        // values and needs to run whichever one changes.
        this.AddBinding<System.Nullable<bool>, System.Nullable<bool>>(BindingFactory.CreateSourceBinding<System.Nullable<bool>>(this, () => this.ViewModel.HasPaidInFull!, BindingMode.OneTime, null, null).WhenSourceChanged(this.UpdatePaymentQuestions));

        this.AddBinding<System.Nullable<bool>, System.Nullable<bool>>(BindingFactory.CreateSourceBinding<System.Nullable<bool>>(this, () => this.ViewModel.IsThisFinalClaim!, BindingMode.OneTime, null, null).WhenSourceChanged(this.UpdatePaymentQuestions));
    }

    /// <inheritdoc />
    public void OnClick(Android.Views.View? view)
    {
        // Handles the toolbar's navigation icon. It pops the top back-stack entry at once and does
        // nothing when there is no activity or fragment manager. PopBackStackImmediate returns
        // false and changes nothing when the back stack is empty.
        AndroidX.Fragment.App.FragmentActivity? activity = this.Activity;

        if (activity == null)
        {
            return;
        }

        AndroidX.Fragment.App.FragmentManager? fragmentManager = activity.SupportFragmentManager;

        if (fragmentManager == null)
        {
            return;
        }

        fragmentManager.PopBackStackImmediate();
    }

    /// <summary>
    /// Ignores the item argument and reads the row by position from ViewModel.Treatments. That
    /// source can differ from the list copied into the adapter if Treatments changes later.
    /// </summary>
    private void BindTreatmentAt(ItemViewHolder2 holder, ClaimItem4 item, int position)
    {
        // ElementAtOrDefault gives null, not an exception, when position is past the end of the
        // sequence.
        ClaimItem4? treatment = System.Linq.Enumerable.ElementAtOrDefault<ClaimItem4>(this.ViewModel.Treatments!, position);

        this.BindTreatment(holder, treatment);
    }

    /// <summary>
    /// Same position-based lookup as BindTreatmentAt, reading from ViewModel.MedicalTreatments.
    /// </summary>
    private void BindMedicalTreatmentAt(ItemViewHolder2 holder, MedicalTreatmentItem item, int position)
    {
        MedicalTreatmentItem? treatment = System.Linq.Enumerable.ElementAtOrDefault<MedicalTreatmentItem>(this.ViewModel.MedicalTreatments!, position);

        this.BindMedicalTreatment(holder, treatment);
    }

    /// <summary>
    /// Fills one treatment row with a description line, a member-and-date line and a cost.
    /// </summary>
    private void BindTreatment(ItemViewHolder2 holder, ClaimItem4 treatment)
    {
        Android.Widget.TextView descriptionView = holder.FindView<Android.Widget.TextView>(2131362293);

        // A null ProcedureDescription clears the line, even if ProcedureCode is set. With code C,
        // description D and body part B the line is C, separator, D, separator, then B placed into
        // the body-part format string. Without B it stops after D.
        if (treatment.ProcedureDescription != null)
        {
            if (string.IsNullOrEmpty(treatment.BodyPart) == false)
            {
                descriptionView!.Text = treatment.ProcedureCode + ResourceStrings.GetString(23421) + treatment.ProcedureDescription + ResourceStrings.GetString(23421) + string.Format(this.GetString(2131953612), treatment.BodyPart);
            }
            else
            {
                descriptionView!.Text = treatment.ProcedureCode + ResourceStrings.GetString(23421) + treatment.ProcedureDescription;
            }
        }
        else
        {
            descriptionView!.Text = string.Empty;
        }

        // The member line puts the member's DisplayName and the short date into one format string.
        // A missing date leaves that slot empty, and a null Member blanks the whole line.
        string memberFormat = this.GetString(2131951964);

        Android.Widget.TextView memberView = holder.FindView<Android.Widget.TextView>(2131362292);

        memberView!.Text = treatment!.Member != null ? string.Format(memberFormat, treatment.Member.DisplayName, treatment.DateOfTreatment.HasValue == true ? treatment.DateOfTreatment!.Value.ToShortDateString() : string.Empty) : string.Empty;

        Android.Widget.TextView costView = holder.FindView<Android.Widget.TextView>(2131362291);

        // Cost is formatted with a format string from ResourceStrings and DisplayCulture, the same
        // way as the total cost.
        costView!.Text = treatment!.Cost.ToString(ResourceStrings.GetString(23427), DisplayCulture);
    }

    /// <summary>
    /// Fills a medical treatment row. It has the same three views as BindTreatment plus a benefit
    /// line.
    /// </summary>
    private void BindMedicalTreatment(ItemViewHolder2 holder, MedicalTreatmentItem treatment)
    {
        Android.Widget.TextView descriptionView = holder.FindView<Android.Widget.TextView>(2131362293);

        Android.Widget.TextView memberView = holder.FindView<Android.Widget.TextView>(2131362292);

        Android.Widget.TextView costView = holder.FindView<Android.Widget.TextView>(2131362291);

        Android.Widget.TextView benefitView = holder.FindView<Android.Widget.TextView>(2131362294);

        // The patient count is added only when NumberOfPatients is above zero. With code C and 2
        // patients the first part is C, separator, 2. With 0 it is just C.
        string procedure = treatment.NumberOfPatients > 0 ? (treatment.ProcedureCode + ResourceStrings.GetString(25624) + treatment.NumberOfPatients.ToString()) : treatment.ProcedureCode;

        // Unlike BindTreatment, the description is added even when ProcedureDescription is null.
        // String concatenation treats null as empty.
        descriptionView!.Text = procedure + ResourceStrings.GetString(25634) + treatment.ProcedureDescription;

        string memberFormat = this.GetString(2131951964);

        // DateOfService is a string parsed against an exact format from ResourceStrings, with a
        // null provider so the current culture is used. Text that does not match makes ParseExact
        // throw FormatException.
        DateTime serviceDate = System.DateTime.ParseExact(treatment.DateOfService, ResourceStrings.GetString(25638), null);

        string serviceDateText = serviceDate.ToShortDateString();

        // The member line uses the same format string as BindTreatment, with the parsed date shown
        // as a short date.
        memberView!.Text = treatment.Member != null ? string.Format(memberFormat, treatment.Member.DisplayName, serviceDateText) : string.Empty;

        // BilledAmount is formatted the same way as other costs, with a format string from
        // ResourceStrings and DisplayCulture.
        costView!.Text = treatment.BilledAmount.ToString(ResourceStrings.GetString(25645), DisplayCulture);

        // The benefit line is empty when MedicareBenefit is null. Otherwise the amount is written
        // as a dollar currency string inside a format string.
        benefitView!.Text = treatment.MedicareBenefit != null ? string.Format(this.GetString(2131952003), (object)CurrencyExtensions.ToCurrencyForUnit(treatment.MedicareBenefit.Value, Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType.Dollar)) : string.Empty;
    }

    /// <inheritdoc />
    protected override void ReleaseAndroidReferences()
    {

        // The base class releases its own references first. Each cached view is then disposed and
        // its field set to null, so a later call skips it through the null checks.
        base.ReleaseAndroidReferences();

        // Each list drops its adapter before the view is disposed, and the adapters are disposed
        // only after that, so a RecyclerView never holds a disposed adapter.
        if (this.treatmentsList != null)
        {
            this.treatmentsList.SetAdapter(null);

            this.treatmentsList.Dispose();

            this.treatmentsList = null;
        }

        if (this.treatmentsAdapter != null)
        {
            this.treatmentsAdapter.Dispose();

            this.treatmentsAdapter = null;
        }

        if (this.medicalTreatmentsAdapter != null)
        {
            this.medicalTreatmentsAdapter.Dispose();

            this.medicalTreatmentsAdapter = null;
        }

        if (this.attachmentsList != null)
        {
            this.attachmentsList.SetAdapter(null);

            this.attachmentsList.Dispose();

            this.attachmentsList = null;
        }

        if (this.attachmentsAdapter != null)
        {
            this.attachmentsAdapter.Dispose();

            this.attachmentsAdapter = null;
        }

        // Dispose releases the managed wrapper's reference to the Java view. The field is then
        // cleared so no code reaches a disposed wrapper.
        if (this.statusText != null)
        {
            this.statusText.Dispose();

            this.statusText = null;
        }

        if (this.addressText != null)
        {
            this.addressText.Dispose();

            this.addressText = null;
        }

        if (this.addressLabel != null)
        {
            this.addressLabel.Dispose();

            this.addressLabel = null;
        }

        if (this.phoneNumberText != null)
        {
            this.phoneNumberText.Dispose();

            this.phoneNumberText = null;
        }

        if (this.providerNameText != null)
        {
            this.providerNameText.Dispose();

            this.providerNameText = null;
        }

        if (this.providerAddressText != null)
        {
            this.providerAddressText.Dispose();

            this.providerAddressText = null;
        }

        if (this.totalCostText != null)
        {
            this.totalCostText.Dispose();

            this.totalCostText = null;
        }

        if (this.accountNameText != null)
        {
            this.accountNameText.Dispose();

            this.accountNameText = null;
        }

        if (this.accountNumberText != null)
        {
            this.accountNumberText.Dispose();

            this.accountNumberText = null;
        }

        if (this.accountBsbText != null)
        {
            this.accountBsbText.Dispose();

            this.accountBsbText = null;
        }

        if (this.emailAddressText != null)
        {
            this.emailAddressText.Dispose();

            this.emailAddressText = null;
        }

        if (this.inpatientText != null)
        {
            this.inpatientText.Dispose();

            this.inpatientText = null;
        }

        if (this.thirdPartyText != null)
        {
            this.thirdPartyText.Dispose();

            this.thirdPartyText = null;
        }

        if (this.accidentTypeLabel != null)
        {
            this.accidentTypeLabel.Dispose();

            this.accidentTypeLabel = null;
        }

        if (this.accidentTypeText != null)
        {
            this.accidentTypeText.Dispose();

            this.accidentTypeText = null;
        }

        if (this.managerDetailsLabel != null)
        {
            this.managerDetailsLabel.Dispose();

            this.managerDetailsLabel = null;
        }

        if (this.managerDetailsText != null)
        {
            this.managerDetailsText.Dispose();

            this.managerDetailsText = null;
        }

        if (this.fromDateText != null)
        {
            this.fromDateText.Dispose();

            this.fromDateText = null;
        }

        if (this.toDateText != null)
        {
            this.toDateText.Dispose();

            this.toDateText = null;
        }

        if (this.typeOfAccidentText != null)
        {
            this.typeOfAccidentText.Dispose();

            this.typeOfAccidentText = null;
        }

        if (this.accidentDescriptionText != null)
        {
            this.accidentDescriptionText.Dispose();

            this.accidentDescriptionText = null;
        }

        if (this.costRecoveryPossibleText != null)
        {
            this.costRecoveryPossibleText.Dispose();

            this.costRecoveryPossibleText = null;
        }

        if (this.costRecoveryDetailsText != null)
        {
            this.costRecoveryDetailsText.Dispose();

            this.costRecoveryDetailsText = null;
        }

        if (this.medicalConsultationText != null)
        {
            this.medicalConsultationText.Dispose();

            this.medicalConsultationText = null;
        }

        if (this.medicalConsultationDetailsText != null)
        {
            this.medicalConsultationDetailsText.Dispose();

            this.medicalConsultationDetailsText = null;
        }

        if (this.retryButton != null)
        {
            this.retryButton.Dispose();

            this.retryButton = null;
        }

        if (this.cancelButton != null)
        {
            this.cancelButton.Dispose();

            this.cancelButton = null;
        }

        if (this.accidentTypeDivider != null)
        {
            this.accidentTypeDivider.Dispose();

            this.accidentTypeDivider = null;
        }

        if (this.thirdPartyDivider != null)
        {
            this.thirdPartyDivider.Dispose();

            this.thirdPartyDivider = null;
        }

        if (this.claimDetailsDivider != null)
        {
            this.claimDetailsDivider.Dispose();

            this.claimDetailsDivider = null;
        }

        if (this.providerSection != null)
        {
            this.providerSection.Dispose();

            this.providerSection = null;
        }

        if (this.treatmentsSection != null)
        {
            this.treatmentsSection.Dispose();

            this.treatmentsSection = null;
        }

        if (this.claimDetailsSection != null)
        {
            this.claimDetailsSection.Dispose();

            this.claimDetailsSection = null;
        }

        if (this.attachmentsSection != null)
        {
            this.attachmentsSection.Dispose();

            this.attachmentsSection = null;
        }

        if (this.paymentSection != null)
        {
            this.paymentSection.Dispose();

            this.paymentSection = null;
        }

        if (this.inpatientContainer != null)
        {
            this.inpatientContainer.Dispose();

            this.inpatientContainer = null;
        }

        if (this.accidentSection != null)
        {
            this.accidentSection.Dispose();

            this.accidentSection = null;
        }

        if (this.bankAccountLayout != null)
        {
            this.bankAccountLayout.Dispose();

            this.bankAccountLayout = null;
        }

        if (this.chequePaymentLayout != null)
        {
            this.chequePaymentLayout.Dispose();

            this.chequePaymentLayout = null;
        }

        if (this.fromDateContainer != null)
        {
            this.fromDateContainer.Dispose();

            this.fromDateContainer = null;
        }

        if (this.toDateContainer != null)
        {
            this.toDateContainer.Dispose();

            this.toDateContainer = null;
        }

        if (this.accidentTypeContainer != null)
        {
            this.accidentTypeContainer.Dispose();

            this.accidentTypeContainer = null;
        }

        if (this.accidentDescriptionContainer != null)
        {
            this.accidentDescriptionContainer.Dispose();

            this.accidentDescriptionContainer = null;
        }

        if (this.costRecoveryPossibleContainer != null)
        {
            this.costRecoveryPossibleContainer.Dispose();

            this.costRecoveryPossibleContainer = null;
        }

        if (this.costRecoveryDetailsContainer != null)
        {
            this.costRecoveryDetailsContainer.Dispose();

            this.costRecoveryDetailsContainer = null;
        }

        if (this.medicalConsultationContainer != null)
        {
            this.medicalConsultationContainer.Dispose();

            this.medicalConsultationContainer = null;
        }

        if (this.medicalConsultationDetailsContainer != null)
        {
            this.medicalConsultationDetailsContainer.Dispose();

            this.medicalConsultationDetailsContainer = null;
        }

        // From here the field is set to null after the if block, not inside it. The effect is the
        // same, because a null field has nothing to dispose.
        if (this.questionsContainer != null)
        {
            this.questionsContainer.Dispose();
        }

        this.questionsContainer = null;

        if (this.toolbar != null)
        {
            this.toolbar.Dispose();
        }

        this.toolbar = null;

        if (this.orthodonticContainer != null)
        {
            this.orthodonticContainer.Dispose();
        }

        this.orthodonticContainer = null;

        if (this.paidInFullText != null)
        {
            this.paidInFullText.Dispose();
        }

        this.paidInFullText = null;

        if (this.paidInFullDivider != null)
        {
            this.paidInFullDivider.Dispose();
        }

        this.paidInFullDivider = null;

        if (this.finalClaimLabel != null)
        {
            this.finalClaimLabel.Dispose();
        }

        this.finalClaimLabel = null;

        if (this.finalClaimText != null)
        {
            this.finalClaimText.Dispose();
        }

        this.finalClaimText = null;

        if (this.finalClaimDivider != null)
        {
            this.finalClaimDivider.Dispose();
        }

        this.finalClaimDivider = null;

        if (this.finalCostLabel != null)
        {
            this.finalCostLabel.Dispose();
        }

        this.finalCostLabel = null;

        if (this.finalCostText != null)
        {
            this.finalCostText.Dispose();
        }

        this.finalCostText = null;

        if (this.prescriptionSourceLabel != null)
        {
            this.prescriptionSourceLabel.Dispose();
        }

        this.prescriptionSourceLabel = null;

        if (this.prescriptionSourceText != null)
        {
            this.prescriptionSourceText.Dispose();
        }

        this.prescriptionSourceText = null;

        if (this.prescriptionSourceDivider != null)
        {
            this.prescriptionSourceDivider.Dispose();
        }

        this.prescriptionSourceDivider = null;

        if (this.providerTitleText != null)
        {
            this.providerTitleText.Dispose();
        }

        this.providerTitleText = null;

        if (this.providerAddressLabel != null)
        {
            this.providerAddressLabel.Dispose();
        }

        this.providerAddressLabel = null;

        if (this.attachmentsHeaderText != null)
        {
            this.attachmentsHeaderText.Dispose();
        }

        this.attachmentsHeaderText = null;

        if (this.referralContainer != null)
        {
            this.referralContainer.Dispose();
        }

        this.referralContainer = null;

        if (this.referringProviderNameText != null)
        {
            this.referringProviderNameText.Dispose();
        }

        this.referringProviderNameText = null;

        if (this.referringProviderAddressText != null)
        {
            this.referringProviderAddressText.Dispose();
        }

        this.referringProviderAddressText = null;
    }

    /// <summary>
    /// Converter for nullable answers. Null gives an empty string, and true and false each pick one
    /// of two resource strings. FormatInpatient, FormatHasAccident, FormatNoAccident and
    /// FormatMedicalConsultation reuse the same pair of resource ids.
    /// </summary>
    private string FormatYesNo(bool? value)
    {
        if (value.HasValue == false)
        {
            return string.Empty;
        }

        return this.GetString(value.Value == true ? 2131953665 : 2131952897);
    }

    private void UpdatePaymentQuestions()
    {
        // A null HasPaidInFull counts as paid, so the follow-up rows stay hidden until the answer
        // is explicitly false.
        bool notPaidInFull = !this.ViewModel.HasPaidInFull.GetValueOrDefault(true);

        // Final-cost rows need both an unpaid claim and an explicit true for IsThisFinalClaim,
        // where null counts as false. With HasPaidInFull false: IsThisFinalClaim true shows all
        // six views, and null or false shows only the divider and final-claim rows. With
        // HasPaidInFull true or null, all six are Gone.
        bool showFinalCost = notPaidInFull == true ? this.ViewModel.IsThisFinalClaim.GetValueOrDefault() : false;

        // The divider and the final-claim label and text follow notPaidInFull.
        this.paidInFullDivider!.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(notPaidInFull);

        this.finalClaimLabel!.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(notPaidInFull);

        this.finalClaimText!.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(notPaidInFull);

        // The final-cost label, text and divider follow showFinalCost, so they never show without
        // the final-claim rows.
        this.finalCostLabel!.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(showFinalCost);

        this.finalCostText!.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(showFinalCost);

        this.finalClaimDivider!.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(showFinalCost);
    }

    /// <summary>
    /// Sets the attachments header's top margin to a dimension resource when orthodontic questions
    /// are shown, and to zero when they are not.
    /// </summary>
    private void UpdateAttachmentsMargin()
    {
        bool showOrthodontic = this.ViewModel.ShowOrthodonticQuestions;

        // If the header's layout params are not margin params, the method changes nothing.
        Android.Views.ViewGroup.MarginLayoutParams? layoutParams = this!.attachmentsHeaderText!.LayoutParameters as Android.Views.ViewGroup.MarginLayoutParams;

        if (layoutParams != null)
        {
            // Dimension sizes come through Activity here. BuildQuestions reads them from the
            // fragment's own Resources instead.
            int margin = this.Activity!.Resources!.GetDimensionPixelSize(2131166287);

            layoutParams.TopMargin = showOrthodontic == true ? margin : 0;
        }
    }

    /// <summary>
    /// Converter that ignores its input and always returns the same label string. The binding uses
    /// PrescriptionSource only as a trigger.
    /// </summary>
    private string FormatProviderAddressLabel(string? value)
    {
        return this.GetString(2131953264);
    }

    /// <summary>
    /// A null or empty prescription source gives the first title string, and any other value gives
    /// the second.
    /// </summary>
    private string FormatProviderTitle(string? value)
    {
        return this.GetString(string.IsNullOrEmpty(value) ? 2131951977 : 2131953269);
    }

    /// <summary>
    /// Non-nullable counterpart of FormatYesNo for TreatedAsInpatient, using the same two resource
    /// ids without an empty case.
    /// </summary>
    private string FormatInpatient(bool value)
    {
        return this.GetString(value == true ? 2131953665 : 2131952897);
    }

    /// <summary>
    /// Maps null to one answer string and any accident type to the other, whatever the type is.
    /// </summary>
    private string FormatHasAccident(System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType> value)
    {
        return this.GetString(value.HasValue == false ? 2131952897 : 2131953665);
    }

    /// <summary>
    /// Null gives an empty string. Each of the five named accident types has its own resource
    /// string, and any other enum value gets a shared fallback string.
    /// </summary>
    private string FormatAccidentType(System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType> value)
    {
        if (value.HasValue == false)
        {
            return string.Empty;
        }

        int resourceId;

        switch (value.GetValueOrDefault())
        {
            case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.CommonLaw:
                resourceId = 2131951649;

                break;

            case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.CompulsoryThirdParty:
                resourceId = 2131951648;

                break;

            case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.MedicalNegligence:
                resourceId = 2131951650;

                break;

            case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.PublicLiability:
                resourceId = 2131951652;

                break;

            case Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType.WorkCover:
                resourceId = 2131951654;

                break;

            default:
                resourceId = 2131951651;

                break;
        }

        return this.GetString(resourceId);
    }

    /// <summary>
    /// Mapping identical to FormatHasAccident. It is bound on the branch where AccidentType was
    /// null at binding time.
    /// </summary>
    private string FormatNoAccident(System.Nullable<Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.AccidentType> value)
    {
        return this.GetString(value.HasValue == false ? 2131952897 : 2131953665);
    }

    /// <summary>
    /// Reads Value directly, unlike FormatYesNo, so it relies on a non-null input. AttachBindings
    /// binds it only when IsMedicalConsultation had a value.
    /// </summary>
    private string FormatMedicalConsultation(System.Nullable<bool> value)
    {
        return this.GetString(value!.Value == true ? 2131953665 : 2131952897);
    }
}
