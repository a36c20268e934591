/*
 * Displays one claim from a ClaimViewModel on a single screen, with treatments, attached files,
 * bank account, provider, referral, hospital, third-party and question sections. OnCreateView
 * inflates the layout and caches every view in a field. OnActivityCreated restores the claim flow
 * if needed, calls LoadData, then builds the treatment and attachment lists. AttachBindings links
 * view-model properties to those cached views and hides sections whose Has* flag is false.
 * RenderQuestions rebuilds the question rows in code each time Questions changes.
 * ReleaseAndroidReferences disposes and clears every cached view and adapter, so no field may be
 * used after it runs.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using System;
using System.Globalization;
using System.Linq;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class ClaimDetailFragment : ViewModelFragment3<ClaimViewModel>
    {
        /// <summary>
        /// Date formatter shared by the three treatment row binders. It is resolved from the
        /// Autofac container on its first use, not when the fragment is built, so a fragment that
        /// never formats a date never resolves it.
        /// </summary>
        readonly Lazy<IDateFormatter> localizationService;

        TextView txtPrescriptionSource;
        TextView txtPrescriptionSourceTitle;
        View vwPrescriptionLine;
        TextView txtProviderName;
        TextView txtProviderNameTitle;
        View vwProviderNameLine;
        TextView txtProviderAddress;
        TextView txtPharmacyName;
        ConstraintLayout llReferralDetails;
        TextView txtReferringProviderName;
        TextView txtReferringProviderAddress;
        RecyclerView lstAttachments;
        TextView txtAccountName;
        TextView txtBSB;
        TextView txtAccountNumber;
        RecyclerView lstTreatments;
        TextView txtTotalCost;
        ConstraintLayout llHospitalDetails;
        ConstraintLayout llThirdPartyDetails;
        View vwTreatmentLine;
        View vwHospitalLine;
        TextView lblTreatedAsInpatient;
        TextView lblTreatedAsInpatientTitle;
        TextView lblAccidentType;
        TextView lblAccidentTypeTitle;
        LinearLayout llQuestions;
        TextView lblQuestionsTitle;
        TextInputEditText txtInputEmail;
        TextInputLayout txtInputLayoutEmail;
        ConstraintLayout llProvider;
        RelativeLayout rlTreatments;
        RelativeLayout rlFiles;
        RelativeLayout rlAccount;
        ConstraintLayout clQuestions;
        ConstraintLayout llFinancialHardship;
        View vwAccount;
        View vwFilesRow;
        TextView txtPaidInFull;
        TextView txtPaidInFullValue;
        TextView txtFinalClaim;
        TextView txtFinalClaimValue;
        TextView lblManagerDetails;
        TextView lblManagerDetailsTitle;
        /// <summary>
        /// The two list adapters are kept in fields only so ReleaseAndroidReferences can detach and
        /// dispose them. They stay null when their section is hidden.
        /// </summary>
        BindingAdapter<TreatmentItem3, ItemViewHolder2> treatmentsTableAdapter ;
        BindingAdapter<AttachmentItem, ItemViewHolder2> documentsTableAdapter;

        /// <summary>
        /// Parameterless constructor for creating the fragment from managed code. It sets up the
        /// same lazy formatter as the JNI constructor below.
        /// </summary>
        public ClaimDetailFragment()
        {
            // Lazy<T> with the default mode runs this factory at most once and shares the result,
            // so every row binder gets the same formatter instance.
            localizationService = new Lazy<IDateFormatter>(() =>
                Autofac.ResolutionExtensions.Resolve<IDateFormatter>(
                              (Autofac.IComponentContext)ContainerSetup.Container ));
        }

        /// <summary>
        /// Constructor the Xamarin runtime calls when it must wrap an existing Java fragment object
        /// in a new managed peer. It repeats the lazy setup because the parameterless constructor
        /// does not run on this path.
        /// </summary>
        public ClaimDetailFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            localizationService = new Lazy<IDateFormatter>(() =>
                Autofac.ResolutionExtensions.Resolve<IDateFormatter>(
                              (Autofac.IComponentContext)ContainerSetup.Container ));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The screen name is set before the view exists, so it is already in place when the
            // view is created.
            this.ScreenName = StringTable.Text037;

            // Each lookup below goes through root?., so if the inflation result were null every
            // field would stay null rather than throwing here.
            var root = inflater.Inflate(2131558487, null);
            this.txtPrescriptionSource = root?.FindViewById<TextView>(2131363475);
            this.txtPrescriptionSourceTitle = root?.FindViewById<TextView>(2131363473);
            this.vwPrescriptionLine = root?.FindViewById<View>(2131363474);
            this.txtProviderName = root?.FindViewById<TextView>(2131363518);
            this.txtProviderNameTitle = root?.FindViewById<TextView>(2131363516);
            this.vwProviderNameLine = root?.FindViewById<View>(2131362825);
            this.txtProviderAddress = root?.FindViewById<TextView>(2131363502);
            this.txtPharmacyName = root?.FindViewById<TextView>(2131363501);
            this.llReferralDetails = root?.FindViewById<ConstraintLayout>(2131363565);
            this.txtReferringProviderName = root?.FindViewById<TextView>(2131363569);
            this.txtReferringProviderAddress = root?.FindViewById<TextView>(2131363564);
            this.txtAccountName = root?.FindViewById<TextView>(2131361901);
            this.txtAccountNumber = root?.FindViewById<TextView>(2131361905);
            this.txtBSB = root?.FindViewById<TextView>(2131362121);
            this.txtInputEmail = root?.FindViewById<TextInputEditText>(2131362346);
            this.txtInputLayoutEmail = root?.FindViewById<TextInputLayout>(2131362337);
            this.txtTotalCost = root?.FindViewById<TextView>(2131363939);
            this.lstTreatments = root?.FindViewById<RecyclerView>(2131363954);
            this.lstAttachments = root?.FindViewById<RecyclerView>(2131362038);
            this.lblTreatedAsInpatient = root?.FindViewById<TextView>(2131362780);
            this.llHospitalDetails = root?.FindViewById<ConstraintLayout>(2131362776);
            this.llThirdPartyDetails = root?.FindViewById<ConstraintLayout>(2131361875);
            this.clQuestions = root?.FindViewById<ConstraintLayout>(2131363538);
            this.lblTreatedAsInpatientTitle = root?.FindViewById<TextView>(2131363589);
            this.lblAccidentTypeTitle = root?.FindViewById<TextView>(2131363977);
            this.lblAccidentType = root?.FindViewById<TextView>(2131363979);
            this.lblManagerDetailsTitle = root?.FindViewById<TextView>(2131363903);
            this.lblManagerDetails = root?.FindViewById<TextView>(2131363905);
            this.vwTreatmentLine = root?.FindViewById<View>(2131363586);
            this.vwHospitalLine = root?.FindViewById<View>(2131363978);
            this.llProvider = root?.FindViewById<ConstraintLayout>(2131363504);
            this.rlTreatments = root?.FindViewById<RelativeLayout>(2131363958);
            this.llQuestions = root?.FindViewById<LinearLayout>(2131362240);
            this.rlFiles = root?.FindViewById<RelativeLayout>(2131362043);
            this.rlAccount = root?.FindViewById<RelativeLayout>(2131362072);
            this.llFinancialHardship = root?.FindViewById<ConstraintLayout>(2131363242);
            this.lblQuestionsTitle = root?.FindViewById<TextView>(2131362249);
            this.vwFilesRow = root?.FindViewById<View>(2131362247);
            this.txtPaidInFull = root?.FindViewById<TextView>(2131362576);
            this.txtPaidInFullValue = root?.FindViewById<TextView>(2131362580);
            this.vwAccount = root?.FindViewById<View>(2131362575);
            this.txtFinalClaimValue = root?.FindViewById<TextView>(2131363937);
            this.txtFinalClaim = root?.FindViewById<TextView>(2131363933);
            return root;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // When Android restores the fragment from saved state, ClaimFlow can be missing on the
            // view model. It is copied back from SavedClaimFlow before LoadData runs, because
            // everything after that line reads flags computed by LoadData.
            if (savedInstanceState != null && this.ViewModel.ClaimFlow == null)
                this.ViewModel.ClaimFlow = this.SavedClaimFlow;

            // HasTreatments, HasAttachments, Treatments and Attachments are read only after this
            // call. Moving it lower would make the sections below depend on data that has not been
            // loaded.
            this.ViewModel.LoadData();

            if (this.ViewModel.HasTreatments)
            {
                // A RecyclerView draws nothing until it has a layout manager. Here the rows stack
                // vertically, with a divider between them.
                this.lstTreatments.SetLayoutManager(new LinearLayoutManager(this.Activity));
                this.lstTreatments.AddItemDecoration(new ItemDivider(this.Activity));
                // Treatments is copied to a list before building the adapter. If Treatments is
                // null, the ?. makes the adapter null, and SetAdapter(null) leaves the list empty.
                // Each row is filled by TreatmentsTableBinder.
                this.treatmentsTableAdapter = this.ViewModel.Treatments?.ToList().ToDroidSmartRecyclerAdapter<TreatmentItem3, ItemViewHolder2>(2131558488, this.TreatmentsTableBinder, null);
                this.lstTreatments.SetAdapter(this.treatmentsTableAdapter);
            }
            else
            {
                // With no treatments, the whole treatments block is collapsed instead of showing
                // an empty list.
                this.rlTreatments.Visibility = ViewStates.Gone;
            }

            if (this.ViewModel.HasAttachments)
            {
                this.lstAttachments.SetLayoutManager(new LinearLayoutManager(this.Activity));

                var attachmentsViewmodel = this.ViewModel.Attachments;
                // Unlike the treatments list, Attachments is passed to the adapter without a null
                // check or a copy. Each row is filled by DocumentsTableBinder.
                this.documentsTableAdapter = attachmentsViewmodel.ToDroidSmartRecyclerAdapter<AttachmentItem, ItemViewHolder2>(2131558737, DocumentsTableBinder, null);
                this.lstAttachments.SetAdapter(this.documentsTableAdapter);
                this.lstAttachments.AddItemDecoration(new ItemDivider(this.Activity));
            }
            else
            {
                this.rlFiles.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Tears down in the reverse direction of OnCreateView and OnActivityCreated. Each cached
        /// view's managed peer is disposed and its field set to null, so later callbacks that use
        /// ?. or a null check (such as OnFieldValidated) do nothing.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            this.txtPrescriptionSource?.Dispose();
            this.txtPrescriptionSource = null;
            this.txtPrescriptionSourceTitle?.Dispose();
            this.txtPrescriptionSourceTitle = null;
            this.vwPrescriptionLine?.Dispose();
            this.vwPrescriptionLine = null;
            this.txtProviderName?.Dispose();
            this.txtProviderName = null;
            this.txtProviderNameTitle?.Dispose();
            this.txtProviderNameTitle = null;
            this.vwProviderNameLine?.Dispose();
            this.vwProviderNameLine = null;
            this.txtProviderAddress?.Dispose();
            this.txtProviderAddress = null;
            this.txtPharmacyName?.Dispose();
            this.txtPharmacyName = null;
            this.llReferralDetails?.Dispose();
            this.llReferralDetails = null;
            this.txtReferringProviderName?.Dispose();
            this.txtReferringProviderName = null;
            this.txtReferringProviderAddress?.Dispose();
            this.txtReferringProviderAddress = null;
            this.txtAccountName?.Dispose();
            this.txtAccountName = null;
            this.txtBSB?.Dispose();
            this.txtBSB = null;
            this.txtInputEmail?.Dispose();
            this.txtInputEmail = null;
            this.txtInputLayoutEmail?.Dispose();
            this.txtInputLayoutEmail = null;
            this.llProvider?.Dispose();
            this.llProvider = null;
            this.clQuestions?.Dispose();
            this.clQuestions = null;
            this.rlTreatments?.Dispose();
            this.rlTreatments = null;
            this.txtAccountNumber?.Dispose();
            this.txtAccountNumber = null;
            this.llQuestions?.Dispose();
            this.llQuestions = null;
            this.llHospitalDetails?.Dispose();
            this.llHospitalDetails = null;
            this.llThirdPartyDetails?.Dispose();
            this.llThirdPartyDetails = null;
            this.rlFiles?.Dispose();
            this.rlFiles = null;
            this.rlAccount?.Dispose();
            this.rlAccount = null;
            this.llFinancialHardship?.Dispose();
            this.llFinancialHardship = null;
            this.lblTreatedAsInpatient?.Dispose();
            this.lblTreatedAsInpatient = null;
            this.lblTreatedAsInpatientTitle?.Dispose();
            this.lblTreatedAsInpatientTitle = null;
            this.lblAccidentType?.Dispose();
            this.lblAccidentType = null;
            this.lblAccidentTypeTitle?.Dispose();
            this.lblAccidentTypeTitle = null;
            this.lblManagerDetails?.Dispose();
            this.lblManagerDetails = null;
            this.lblManagerDetailsTitle?.Dispose();
            this.lblManagerDetailsTitle = null;
            this.vwTreatmentLine?.Dispose();
            this.vwTreatmentLine = null;
            this.vwHospitalLine?.Dispose();
            this.vwHospitalLine = null;
            this.lblQuestionsTitle?.Dispose();
            this.lblQuestionsTitle = null;
            this.txtPaidInFull?.Dispose();
            this.txtPaidInFull = null;
            this.txtPaidInFullValue?.Dispose();
            this.txtPaidInFullValue = null;
            this.vwAccount?.Dispose();
            this.vwAccount = null;
            this.vwFilesRow?.Dispose();
            this.vwFilesRow = null;
            this.txtFinalClaimValue?.Dispose();
            this.txtFinalClaimValue = null;
            this.txtFinalClaim?.Dispose();
            this.txtFinalClaim = null;
            this.txtTotalCost?.Dispose();
            this.txtTotalCost = null;
            // The adapter is taken off each RecyclerView before the list and the adapters are
            // disposed. This way neither list still points at an adapter whose peer has already
            // been disposed.
            this.lstTreatments?.SetAdapter(null);
            this.lstTreatments?.Dispose();
            this.lstTreatments = null;
            this.lstAttachments?.SetAdapter(null);
            this.lstAttachments?.Dispose();
            this.lstAttachments = null;
            this.treatmentsTableAdapter?.Dispose();
            this.treatmentsTableAdapter = null;
            this.documentsTableAdapter?.Dispose();
            this.documentsTableAdapter = null;
        }

        /// <summary>
        /// Every Has* flag here is checked once, at the time of this call. A section is either
        /// bound or hidden for the life of these bindings and is not revisited if the flag changes
        /// later.
        /// </summary>
        protected override void AttachBindings()
        {
            if (this.ViewModel.HasProvider)
            {
                // The prescription-source title and value are both Gone whenever
                // PrescriptionSource is null or empty, and visible otherwise.
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtPrescriptionSourceTitle.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(source))));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtPrescriptionSource.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(source))));
                // The separator under the prescription source also hides when the source equals
                // one particular string resource. That is the same resource the provider-name
                // bindings below test for.
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.vwPrescriptionLine.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(source) || source.Equals(GetString(2131953271)))));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtPrescriptionSource.Text, BindingMode.OneWay, null, null));
                // The source value is ignored here. Any change to PrescriptionSource just sets the
                // pharmacy label to a fixed string resource.
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtPharmacyName.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => GetString(2131953264)));
                // The provider name title, value and separator show for a null source or any
                // source other than that particular resource. They hide only on an exact,
                // case-sensitive match with it. An empty string does not match, so it keeps them
                // visible.
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtProviderNameTitle.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => (source == null || !source.Equals(GetString(2131953271))) ? ViewStates.Visible : ViewStates.Gone));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtProviderName.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => (source == null || !source.Equals(GetString(2131953271))) ? ViewStates.Visible : ViewStates.Gone));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.vwProviderNameLine.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => (source == null || !source.Equals(GetString(2131953271))) ? ViewStates.Visible : ViewStates.Gone));
                // The provider-name title text switches between two string resources, one for a
                // null or empty source and the other for any non-empty source.
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.PrescriptionSource, () => this.txtProviderNameTitle.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(source => GetString(string.IsNullOrEmpty(source) ? 2131951977 : 2131953269)));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.ProviderName, () => this.txtProviderName.Text, BindingMode.OneWay, null, null));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.ProviderAddress, () => this.txtProviderAddress.Text, BindingMode.OneWay, null, null));
            }
            else
            {
                // With no provider, the whole provider block is collapsed and none of its bindings
                // are created.
                this.llProvider.Visibility = ViewStates.Gone;
            }

            // The false arguments are the fallback values for the bool source. The referral block
            // is visible only when IsReferralRequired is true and Gone otherwise.
            this.RegisterBinding(this.CreateBinding(() => this.ViewModel.IsReferralRequired, () => this.llReferralDetails.Visibility, BindingMode.OneWay, false, false).ConvertSourceToTarget(flag => flag ? ViewStates.Visible : ViewStates.Gone));
            // The referring provider's name and address are bound even when the referral block is
            // hidden, so the text is already current if the block becomes visible.
            this.RegisterBinding(this.CreateBinding(() => this.ViewModel.ReferringProviderName, () => this.txtReferringProviderName.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(this.CreateBinding(() => this.ViewModel.ReferringProviderAddress, () => this.txtReferringProviderAddress.Text, BindingMode.OneWay, null, null));

            if (this.ViewModel.HasBankAccount)
            {
                // The bank account fields are bound only when HasBankAccount was true when this
                // method ran. Otherwise the account block is collapsed.
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccountName, () => this.txtAccountName.Text, BindingMode.OneWay, null, null));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccountBsb, () => this.txtBSB.Text, BindingMode.OneWay, null, null));
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccountNumber, () => this.txtAccountNumber.Text, BindingMode.OneWay, null, null));
            }
            else
            {
                this.rlAccount.Visibility = ViewStates.Gone;
            }

            // This is the only two-way binding, so text typed into the email field is written back
            // to EmailAddress. Validation errors for that field reach the screen through
            // OnFieldValidated.
            this.RegisterBinding(this.CreateBinding(() => this.ViewModel.EmailAddress, () => this.txtInputEmail.Text, BindingMode.TwoWay, null, null));
            
            if (this.ViewModel.HasTreatments)
            {
                // TotalCost is formatted as en-AU currency using the static culture field at. For
                // example, 150m becomes "$150.00" and 1234.5m becomes "$1,234.50".
                this.RegisterBinding(this.CreateBinding(() => this.ViewModel.TotalCost, () => this.txtTotalCost.Text, BindingMode.OneWay, decimal.Zero, decimal.Zero).ConvertSourceToTarget(cost => cost.ToString("c", at)));
            }

            // The questions container collapses only when hospital, third-party and question data
            // are all absent. If any one exists, the two branches below decide each inner block
            // separately.
            if (!this.ViewModel.HasHospital && !this.ViewModel.HasThirdParty && !this.ViewModel.HasQuestions)
            {
                this.llQuestions.Visibility = ViewStates.Gone;
            }
            else
            {
                if (this.ViewModel.HasHospital)
                {
                    // TreatedAsInpatient picks one of two fixed string resources, with true and
                    // false each mapping to one of them.
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.TreatedAsInpatient, () => this.lblTreatedAsInpatient.Text, BindingMode.OneWay, false, false).ConvertSourceToTarget(inpatient => this.GetString(inpatient ? 2131953665 : 2131952897)));
                }
                else
                {
                    this.llHospitalDetails.Visibility = ViewStates.Gone;
                }

                if (this.ViewModel.HasThirdParty)
                {
                    // The label text depends only on whether AccidentType has a value, choosing
                    // between the same two string resources used above.
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.lblTreatedAsInpatientTitle.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => this.GetString((type.HasValue) ? 2131953665 : 2131952897)));
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.lblAccidentType.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(type =>
                    {
                        // A null accident type yields empty text. The visibility bindings that
                        // follow also hide this label in that case.
                        if (type == null)
                            return string.Empty;

                        // Each known AccidentType maps to its own string resource. Any value
                        // without a case of its own falls to the default branch.
                        switch (type)
                        {
                            case AccidentType.CommonLaw:
                                {
                                    return this.GetString(2131951649);
                                }

                            case AccidentType.PublicLiability:
                                {
                                    return this.GetString(2131951652);
                                }

                            case AccidentType.WorkCover:
                                {
                                    return this.GetString(2131951654);
                                }

                            case AccidentType.CompulsoryThirdParty:
                                {
                                    return this.GetString(2131951648);
                                }

                            case AccidentType.MedicalNegligence:
                                {
                                    return this.GetString(2131951650);
                                }

                            case AccidentType.ProductLiability:
                                {
                                    return this.GetString(2131951651);
                                }

                            default:
                                {
                                    return this.GetString(2131951651);
                                }
                        }
                    }));

                    // ManagerDetails is trimmed before display, and a null value stays null.
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.ManagerDetails, () => this.lblManagerDetails.Text, BindingMode.OneWay, null, null).ConvertSourceToTarget(details => details?.Trim()));
                    // The accident type label, its title, the manager details and both separators
                    // are all tied to one rule: Visible when AccidentType has a value, and Gone
                    // when it is null.
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.lblAccidentType.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => (type != null ? ViewStates.Visible : ViewStates.Gone)));
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.lblAccidentTypeTitle.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => (type != null ? ViewStates.Visible : ViewStates.Gone)));
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.lblManagerDetails.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => (type != null ? ViewStates.Visible : ViewStates.Gone)));
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.lblManagerDetailsTitle.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => (type != null ? ViewStates.Visible : ViewStates.Gone)));
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.vwTreatmentLine.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => (type != null ? ViewStates.Visible : ViewStates.Gone)));
                    this.RegisterBinding(this.CreateBinding(() => this.ViewModel.AccidentType, () => this.vwHospitalLine.Visibility, BindingMode.OneWay, null, null).ConvertSourceToTarget(type => (type != null ? ViewStates.Visible : ViewStates.Gone)));
                }
                else
                {
                    this.llThirdPartyDetails.Visibility = ViewStates.Gone;
                }
            }
                
            if (this.ViewModel.HasQuestions)
            {
                // The questions grid is rebuilt from scratch through AddQuestions each time the
                // binding reports a change to Questions, not only once at setup.
                this.RegisterBinding(this.SetBinding(() => this.ViewModel.Questions, BindingMode.Default, null, null).ChangesApplied(AddQuestions));
            }

            if (!this.ViewModel.HasProvider && !this.ViewModel.HasTreatments)
            {
                // The header is found through the fragment's current View rather than a cached
                // field. It is hidden only if that view exists and contains the header, so a null
                // View is skipped.
                var header = View?.FindViewById<TextView>(2131362664);
                if (header != null)
                    header.Visibility = ViewStates.Gone;
            }
                
            // GetQuestionString turns a nullable flag into text. Null gives empty text, and true
            // or false each picks one of two string resources.
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.HasPaidInFull, () => this.lblQuestionsTitle.Text, BindingMode.Default, null, null).ConvertSourceToTarget(this.GetQuestionString)); 
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.IsThisFinalClaim, () => this.txtPaidInFullValue.Text, BindingMode.Default, null, null).ConvertSourceToTarget(this.GetQuestionString)); 
            // A null FinalCost shows empty text. A value is formatted by
            // CurrencyExtensions.ToCurrencyString.
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.FinalCost, () => this.txtFinalClaimValue.Text, BindingMode.Default, null, null).ConvertSourceToTarget(finalCost => (finalCost.HasValue ? CurrencyExtensions.ToCurrencyString(finalCost.Value) : string.Empty)));
            // ShowOrthodonticQuestions shows or hides the financial hardship block, with false as
            // the fallback value.
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.ShowOrthodonticQuestions, () => this.llFinancialHardship.Visibility, BindingMode.Default, false, false).ConvertSourceToTarget(flag => flag ? ViewStates.Visible : ViewStates.Gone));
            // Both flags drive the same handler, so the visibility of the paid-in-full and
            // final-claim rows is recalculated whichever of the two changes.
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.HasPaidInFull, BindingMode.Default, null, null).ChangesApplied(HasPaidInFullOrFinalClaimChanged));
            this.RegisterBinding(this.SetBinding(() => this.ViewModel.IsThisFinalClaim, BindingMode.Default, null, null).ChangesApplied(HasPaidInFullOrFinalClaimChanged));
        }

        /// <summary>
        /// Builds one row per question in clQuestions. The first pass creates four views per
        /// question in a fixed order: a barrier, the question text, the answer text and a separator
        /// line. The second pass reads the children back four at a time in that same order and
        /// links them with a ConstraintSet, so the two loops must keep the same child order.
        /// </summary>
        void RenderQuestions()
        {
            // Clearing first makes each call replace the previous rows instead of adding to them.
            // It also guarantees the child indexes used in the second pass start at zero.
            this.clQuestions.RemoveAllViews();
            int margin20 = Resources.GetDimensionPixelSize(2131165450); 
            int margin28 = Resources.GetDimensionPixelSize(2131165451); 
            int margin16 = Resources.GetDimensionPixelSize(2131166216); 
            int margin08 = Resources.GetDimensionPixelSize(2131165428); 

            foreach (var question in ViewModel.Questions)
            {
                // Wrapping the context in ContextThemeWrapper applies a style resource to the new
                // TextView. Question and answer views use different styles.
                var questionTextView = new TextView(new ContextThemeWrapper(this.Context, 2132017570), null, 0)
                {
                    Id = View.GenerateViewId(),
                    Text = question.Key
                };
                questionTextView.SetPadding(margin20, 0, margin28, 0);
                questionTextView.Gravity = GravityFlags.Start;

                // A width of 0 in a ConstraintLayout means "match constraints", so the width comes
                // from the start and end connections set in the second pass.
                var questionTextViewParams = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent); 
                questionTextViewParams.TopMargin = margin16;
                questionTextView.LayoutParameters = questionTextViewParams;

                var answerTextView = new TextView(new ContextThemeWrapper(this.Context, 2132017586), null, 0)
                {
                    Id = View.GenerateViewId(),
                    Text = question.Value
                };

                var barrier = new Barrier(this.Activity)
                {
                    Id = View.GenerateViewId()
                };

                var barrierParams = new ConstraintLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent); 
                // Type 3 is Barrier.BOTTOM. The barrier sits below whichever of the question and
                // answer texts is taller, so the separator clears both even when the answer wraps
                // onto more lines.
                barrier.Type = 3;
                barrier.SetReferencedIds(new[] { answerTextView.Id, questionTextView.Id });

                answerTextView.SetPadding(margin20, 0, margin28, 0);
                answerTextView.Gravity = GravityFlags.Start;

                var answerTextViewParams = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                answerTextView.LayoutParameters = answerTextViewParams;

                var lineView = new View(new ContextThemeWrapper(this.Context, 2132017504), null, 0)
                {
                    Id = View.GenerateViewId()
                };
                // The separator colour is read from a colour resource. If Activity is null, the
                // application context is used so the lookup still has a context.
                var color = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this.Activity ?? Android.App.Application.Context, 2131099742)); 
                lineView.SetBackgroundColor(color);
                // The separator spans the width between its constraints and its height comes from
                // a dimension resource.
                var lineViewParams = new ConstraintLayout.LayoutParams(0, margin08);
                lineView.LayoutParameters = lineViewParams;

                // The add order must stay barrier, question, answer, separator, because the second
                // pass takes children at indexes 4n, 4n+1, 4n+2 and 4n+3 in exactly that order.
                this.clQuestions.AddView(barrier, barrierParams);
                this.clQuestions.AddView(questionTextView);
                this.clQuestions.AddView(answerTextView);
                this.clQuestions.AddView(lineView);
            }

            // Cloning copies the current children's layout parameters into the set. Connections
            // added below change only what they name, and ApplyTo writes everything back.
            var set = new ConstraintSet();
            var prevLineViewId = 0;
            set.Clone(this.clQuestions);
            var guideline = View.GenerateViewId();
            // Orientation 1 is ConstraintSet.VERTICAL. This vertical guideline sits at 40% of the
            // width, so questions fill the left 40% and answers the remaining 60%.
            set.Create(guideline, 1); 
            set.SetGuidelinePercent(guideline, 0.4f);

            var childIndex = 0;
            // Each pass of the loop consumes four children. For example, with 3 questions the
            // children are read at indexes 0–3, 4–7 and 8–11.
            for (var index = 0; index < ViewModel.Questions.Count; index++)
            {
                var barrierView = this.clQuestions.GetChildAt(childIndex++);
                var questionView = this.clQuestions.GetChildAt(childIndex++);
                var answerView = this.clQuestions.GetChildAt(childIndex++);
                var separatorView = this.clQuestions.GetChildAt(childIndex++);

                // If any of the four children is missing, that group is skipped without
                // connections rather than failing.
                if (barrierView == null || questionView == null || answerView == null || separatorView == null)
                    continue;

                set.Connect(questionView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
                set.Connect(questionView.Id, ConstraintSet.End, guideline, ConstraintSet.Start);
                // The answer's top is tied to the question's top, so both texts in a row start on
                // the same line.
                set.Connect(answerView.Id, ConstraintSet.Top, questionView.Id, ConstraintSet.Top);
                set.Connect(answerView.Id, ConstraintSet.Start, guideline, ConstraintSet.End);
                set.Connect(answerView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
                set.Connect(separatorView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, margin20);
                set.Connect(separatorView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, margin28);
                // The separator hangs below the row's barrier, which keeps it under the taller of
                // the two texts.
                set.Connect(separatorView.Id, ConstraintSet.Top, barrierView.Id, ConstraintSet.Bottom, margin20);

                // The first question is pinned to the top of the container. Every later question
                // is placed below the previous row's separator, which chains the rows down the
                // container.
                if (index == 0)
                    set.Connect(questionView.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
                else
                    set.Connect(questionView.Id, ConstraintSet.Top, prevLineViewId, ConstraintSet.Bottom, margin20);

                prevLineViewId = separatorView.Id;
            }
                                          
            // After the constraints are applied, the last row's separator is hidden, so the list
            // ends without a trailing line. With no questions the loops add nothing and
            // prevLineViewId stays 0.
            set.ApplyTo(this.clQuestions);
            var line = this.clQuestions?.FindViewById(prevLineViewId);
            if (line != null)
                line.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Chooses a row layout by the item's runtime type, and the first matching case wins. An
        /// item of any other type leaves the row's views unchanged.
        /// </summary>
        void TreatmentsTableBinder(ItemViewHolder2 viewHolder, TreatmentItem3 item, int index)
        {
            switch (item)
            {
                case BillableItem practiceTreatment:
                    ReviewOutpatientTreatment(viewHolder, practiceTreatment);
                    break;
                case ProcedureService hospitalTreatment:
                    ReviewHospitalTreatment(viewHolder, hospitalTreatment);
                    break;
                case ProcedureLine hospitalServiceTreatment:
                    ReviewInpatientTreatment(viewHolder, hospitalServiceTreatment);
                    break;
            }
        }

        /// <summary>
        /// Fills an outpatient row with three parts. The top line is the item number and name, the
        /// second line holds the member and date, and the price field shows the cost, with an extra
        /// benefit line shown only for domestic medical claims.
        /// </summary>
        void ReviewOutpatientTreatment(ItemViewHolder2 viewHolder, BillableItem practiceTreatment)
        {
            var itemTextView = viewHolder.FindView<TextView>(2131362293) as TextView;
            var itemMemberAndDateTextView = viewHolder.FindView<TextView>(2131362292) as TextView;
            var itemPriceTextView = viewHolder.FindView<TextView>(2131362291) as TextView;
            var itemMedicareBenefit = viewHolder.FindView<TextView>(2131362246) as TextView;

            // The item line is filled only when ClaimItem exists and has a non-empty ItemNumber.
            // Otherwise the text is cleared, so a reused row does not keep an earlier item's text.
            if (practiceTreatment.ClaimItem != null &&
                !string.IsNullOrEmpty(practiceTreatment.ClaimItem.ItemNumber))
            {
                // When NumberOfPatients is set, it is appended to DisplayText. For example,
                // DisplayText "A1" with 2 patients gives "A1 x 2", and without a count the result
                // is just "A1".
                var itemNumberText = practiceTreatment.NumberOfPatients != null ? practiceTreatment.DisplayText + " x " + practiceTreatment.NumberOfPatients.ToString() : practiceTreatment.DisplayText;
                itemTextView.Text = itemNumberText + ResourceStrings.GetString(25343) + practiceTreatment.ClaimItem.ItemName;
            }
            else
            {
                itemTextView.Text = string.Empty;
            }
                

            var memberName = practiceTreatment.Member?.DisplayName ?? string.Empty;
            // Without a treatment date the date part is empty, but the format string still runs
            // with the member name and an empty date.
            string treatmentDate = practiceTreatment.DateOfTreatment.HasValue ? this.localizationService.Value.FormatDate(practiceTreatment.DateOfTreatment.Value, DateFormat2.Default) : string.Empty;
            itemMemberAndDateTextView.Text = string.Format(GetString(2131951964), memberName, treatmentDate);
            // Cost is formatted as en-AU currency, so 85m shows as "$85.00".
            itemPriceTextView.Text = practiceTreatment.Cost.ToString("C", at);
            // The benefit line is visible only when ViewModel.IsDomesticMedical is true.
            itemMedicareBenefit.Visibility = ViewModel.IsDomesticMedical ? ViewStates.Visible : ViewStates.Gone;
            // With a null MedicareBenefit the ?. gives null, and the concatenation just drops it.
            itemMedicareBenefit.Text = GetString(2131951885) + "$" + practiceTreatment.MedicareBenefit?.ToString("C", at);
        }

        /// <summary>
        /// Fills a row for a ProcedureService item. It shows DisplayText only when Item is set, the
        /// member name and formatted date, and the cost in en-AU currency.
        /// </summary>
        void ReviewHospitalTreatment(ItemViewHolder2 viewHolder, ProcedureService hospitalTreatment)
        {
            var itemTextView = viewHolder.FindView<TextView>(2131362293) as TextView;
            var itemMemberAndDateTextView = viewHolder.FindView<TextView>(2131362292) as TextView;
            var itemPriceTextView = viewHolder.FindView<TextView>(2131362291) as TextView;

            itemTextView.Text = hospitalTreatment.Item != null ? hospitalTreatment.DisplayText : string.Empty;

            var memberName = hospitalTreatment.Member?.DisplayName ?? string.Empty;
            string treatmentDate = hospitalTreatment.DateOfTreatment.HasValue ? this.localizationService.Value.FormatDate(hospitalTreatment.DateOfTreatment.Value, DateFormat2.Default) : string.Empty;
            var caption = string.Format(GetString(2131951964), memberName, treatmentDate);
            // Only InvoiceItemModel items add an extra note. A non-empty ItemMessage is appended
            // after an em dash, so a caption "Name, Date" with the message "Day 2" becomes "Name,
            // Date — Day 2".
            switch (hospitalTreatment)
            {
                case InvoiceItemModel psychiatricDayTreatment:
                    if (!string.IsNullOrEmpty(psychiatricDayTreatment.ItemMessage))
                    {
                        caption += " — " + psychiatricDayTreatment.ItemMessage;
                    }

                    break;
            }
            
            itemMemberAndDateTextView.Text = caption;
            itemPriceTextView.Text = hospitalTreatment.Cost.ToString("C", at);
        }
        /// <summary>
        /// Fills a ProcedureLine row with the same three fields as the hospital row, but never adds
        /// a message.
        /// </summary>
        void ReviewInpatientTreatment(ItemViewHolder2 viewHolder, ProcedureLine hospitalServiceTreatment)
        {
            var itemTextView = viewHolder.FindView<TextView>(2131362293) as TextView;
            var itemMemberAndDateTextView = viewHolder.FindView<TextView>(2131362292) as TextView;
            var itemPriceTextView = viewHolder.FindView<TextView>(2131362291) as TextView;

            itemTextView.Text = hospitalServiceTreatment.Item != null ? hospitalServiceTreatment.DisplayText : string.Empty;

            var memberName = hospitalServiceTreatment.Member?.DisplayName ?? string.Empty;
            var treatmentDate = hospitalServiceTreatment.DateOfTreatment.HasValue ? this.localizationService.Value.FormatDate(hospitalServiceTreatment.DateOfTreatment.Value, DateFormat2.Default) : string.Empty;

            itemMemberAndDateTextView.Text = string.Format(GetString(2131951964), memberName, treatmentDate);
            itemPriceTextView.Text = hospitalServiceTreatment.Cost.ToString("C", at);
        }

        /// <summary>
        /// Binds one attachment row. A view holder that is not an ItemViewHolder2 is left unbound.
        /// </summary>
        void DocumentsTableBinder(RecyclerView.ViewHolder viewHolder, AttachmentItem item, int index)
        {
            var currentItem = viewHolder as ItemViewHolder2;
            if (currentItem == null) 
                return;
            var itemDescriptionText = currentItem.FindView<TextView>(2131362798);
            var itemIconCell = currentItem.FindView<ImageView>(2131364000);

            itemDescriptionText.Text = item.DisplayName;
            // A Path ending in ".pdf" gets one icon resource, and every other path gets a second
            // icon. The check compares the text exactly as given.
            var iconResId = item.Path.EndsWith(".pdf") ? 2131231165 : 2131231133;
            itemIconCell.SetImageResource(iconResId);
        }

        /// <summary>
        /// Turns a three-state answer into display text. Null gives empty text, and true or false
        /// each picks one of two string resources.
        /// </summary>
        string GetQuestionString(bool? flag)
        {
            return !flag.HasValue ? (string.Empty) : GetString(flag.Value ? 2131953665 : 2131952897);
        }

        /// <summary>
        /// Recalculates the visibility of the paid-in-full and final-claim rows. For example,
        /// HasPaidInFull=false with IsThisFinalClaim=true shows both rows. HasPaidInFull=false with
        /// IsThisFinalClaim null shows only the paid-in-full row. HasPaidInFull true or null hides
        /// all six views.
        /// </summary>
        void HasPaidInFullOrFinalClaimChanged()
        {
            // A nullable bool compared with == false is true only for an explicit false, so null
            // counts as not visible.
            bool isPaidInFullOrIsFinalClaimVisible = ViewModel.HasPaidInFull == false;
            // A null IsThisFinalClaim counts as false, so the final-claim row needs both an
            // explicit false for HasPaidInFull and an explicit true here.
            var isFinalClaimVisible = isPaidInFullOrIsFinalClaimVisible && (ViewModel.IsThisFinalClaim ?? false);
            this.txtPaidInFull.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isPaidInFullOrIsFinalClaimVisible);
            this.txtPaidInFullValue.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isPaidInFullOrIsFinalClaimVisible);
            this.txtFinalClaim.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isFinalClaimVisible);
            this.txtFinalClaimValue.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isFinalClaimVisible);
            this.vwFilesRow.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isPaidInFullOrIsFinalClaimVisible);
            this.vwAccount.Visibility = ViewStateExtensions.ToVisibilityGoneWhenFalse(isFinalClaimVisible);
        }

        /// <summary>
        /// A single en-AU culture is cached and shared by every currency format in this fragment.
        /// </summary>
        static readonly CultureInfo at = CultureInfo.GetCultureInfo("en-AU");

        /// <summary>
        /// Used as the change callback for the Questions binding, and delegates the rebuild to
        /// RenderQuestions.
        /// </summary>
        void AddQuestions()
        {
            RenderQuestions();
        }

        /// <summary>
        /// Shows validation results for the email field only, and ignores every other fieldName. If
        /// the views have already been released by ReleaseAndroidReferences, it returns at once.
        /// </summary>
        protected override void OnFieldValidated(string fieldName, string fieldError, bool isFieldValid, ref bool handled)
        {
            if (this.txtInputLayoutEmail == null)
                return;

            if (fieldName == "Email")
            {
                // When handled is already true the error text is cleared (set to null). Otherwise
                // fieldError is shown, and the border colour is updated using the same handled and
                // validity flags.
                this.txtInputLayoutEmail.Error = handled ? null : fieldError;
                this.ChangeBorderColor(handled, isFieldValid, this.txtInputEmail);
            }
        }
    }
}
