namespace App.Claims {
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Linq.Expressions;
	using Bravavel.Mobile.MyBravavel.Core.Resources;
	using Bravavel.Mobile.MyBravavel.Core.ViewModels;
	/// <summary>
	/// This class is part of OSHC Claim section.
	/// </summary>
	public sealed class OshcClaimViewModel : WizardStepBase<OshcClaimViewModel>, IClaimDetailsStep, IClaimFlowStep {
		/// <summary>
		/// <see cref="AdmissionDate"/> from OSHC Claim request. This field is optional if <see cref="IsInpatient"/> is false.
		/// </summary>
		private DateTime? admissionDate;

		/// <summary>
		/// <see cref="CanRecoverFromOtherSource"/> from OSHC Claim request. This field is mandatory so always set to false.
		/// </summary>
		private ThreeStateResponse canRecoverFromOtherSource = ThreeStateResponse.No;

		/// <summary>
		/// <see cref="ClaimIsFor"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		private CoveredPerson claimIsFor;

		/// <summary>
		/// <see cref="ConditionDescription"/> from OSHC Claim request. This field is optional if <see cref="IsMedicalConsultation"/> is false.
		/// </summary>
		private string conditionDescription;

		/// <summary>
		/// <see cref="DischargeDate"/> from OSHC Claim request. This field is optional if <see cref="IsInpatient"/> is false.
		/// </summary>
		private DateTime? dischargeDate;

		/// <summary>
		/// <see cref="IsAccident"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		private bool? isAccident;

		/// <summary>
		/// <see cref="IsInpatient"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		private bool? isInpatient;

		/// <summary>
		/// <see cref="IsMedicalConsultation"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		private bool? isMedicalConsultation;

		/// <summary>
		/// <see cref="CurrentUser"/> of the claim flow.
		/// </summary>
		private CoveredPerson currentUser;

		/// <summary>
		/// <see cref="AccidentDescription"/> from OSHC Claim request. This field is optional if <see cref="IsAccident"/> is false.
		/// </summary>
		private string accidentDescription;

		/// <summary>
		/// <see cref="HowToRecoverCostsDescription"/> from OSHC Claim request. This field is optional if <see cref="CanRecoverFromOtherSource"/> is false.
		/// </summary>
		private string howToRecoverCostsDescription;

		/// <summary>
		/// <see cref="AccidentType"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		private string accidentType;

		/// <summary>
		/// Gets the values for Type of Accident dropdown.
		/// </summary>
		private readonly ObservableCollection<string> accidentTypes = new();

		/// <summary>
		/// <see cref="MembersIncludedInTheCover"/> of the claim flow.
		/// </summary>
		private ObservableCollection<CoveredPerson> membersIncludedInTheCover = new();

		/// <summary>
		/// Initializes a new instance of the <see cref="OshcClaimViewModel"/> class.
		/// </summary>
		/// <param name="analyticsService"><see cref="IAnalyticsService">IAnalyticsService</see> depends on this parameter.</param>
		/// <param name="claimFlowService"><see cref="IClaimFlowService">IClaimFlowService</see> depends on this parameter.</param>
		public OshcClaimViewModel(
			Lazy<IAnalyticsService> analyticsService,
			Lazy<IClaimFlowService> claimFlowService)
			: base(analyticsService, claimFlowService) {
			// The accident types are filled once, into a readonly collection, so bindings keep the
			// same instance for the life of the model.
			this.InitializeAccidentTypes();

			this.AddValidationRule(
				this1 => this1.ClaimIsFor,
				this1 => this1.ClaimIsFor != null,
				AppResources.OshcClaimScreenClaimIsForErrorText);

			// When IsInpatient is null or false, the date is not required and this rule passes.
			this.AddValidationRule(
				this1 => this1.AdmissionDate,
				this1 => (this1.IsInpatient == true && this1.AdmissionDate.HasValue) || this1.IsInpatient != true,
				AppResources.OshcClaimScreenAdmissionDateErrorText);
			this.AddValidationRule(
				this1 => this1.AdmissionDate,
				this1 => {
					if ((this1.IsInpatient == true) && this1.AdmissionDate.HasValue) {
						// The date passes only while it is less than two years old, measured
						// against local time. For example, 10 Mar 2023 plus two years is 10 Mar
						// 2025, so it fails from that moment on. For 29 Feb, AddYears lands on 28
						// Feb.
						return this1.AdmissionDate.Value.AddYears(2) > DateTime.Now;
					}
					else {
						return true;
					}
				},
				AppResources.OshcClaimScreenAdmissionDateLessThan2YearsErrorText);

			this.AddValidationRule(
				this1 => this1.DischargeDate,
				this1 => (this1.IsInpatient == true && this1.DischargeDate.HasValue) || this1.IsInpatient != true,
				AppResources.OshcClaimScreenDischargeDateErrorText);
			this.AddValidationRule(
				this1 => this1.DischargeDate,
				this1 => {
					if ((this1.IsInpatient == true) && this1.DischargeDate.HasValue) {
						// Uses the same two-year window as the admission date, counted from the
						// discharge date.
						return this1.DischargeDate.Value.AddYears(2) > DateTime.Now;
					}
					else {
						return true;
					}
				},
				AppResources.OshcClaimScreenDischargeDateLessThan2YearsErrorText);
			this.AddValidationRule(
				this1 => this1.DischargeDate,
				this1 => {
					if (this1.IsInpatient == true && this1.DischargeDate.HasValue && this1.AdmissionDate.HasValue) {
						// Admission and discharge on the same day is allowed. The check only runs
						// once both dates are present.
						return this1.DischargeDate.Value >= this1.AdmissionDate.Value;
					}
					else {
						return true;
					}
				},
				AppResources.OshcClaimScreenDischargeGreaterthanAdmissionDateErrorText);

			// Only a Yes answer to the consultation question makes the description required. A
			// null or false answer passes.
			this.AddValidationRule(
				this1 => this1.ConditionDescription,
				this1 => this1.IsMedicalConsultation != true || !string.IsNullOrEmpty(this.ConditionDescription),
				AppResources.OshcClaimScreenConsultationDescriptionErrorText);
			this.AddValidationRule(
				this1 => this1.IsInpatient,
				this1 => this1.IsInpatient != null,
				AppResources.OshcIsInpatientErrorText);
			this.AddValidationRule(
				this1 => this1.IsAccident,
				this1 => this1.IsAccident != null,
				AppResources.OshcIsAccidentErrorText);
			this.AddValidationRule(
				this1 => this1.IsMedicalConsultation,
				this1 => this1.IsMedicalConsultation != null,
				AppResources.OshcIsMedicalConsultationErrorText);
			// The accident type is required only when IsAccident is true. An empty string counts
			// as missing.
			this.AddValidationRule(
				this1 => this1.AccidentType,
				this1 => this1.IsAccident != true || !string.IsNullOrEmpty(this.AccidentType),
				AppResources.OshcClaimScreenAccidentTypeErrorText);
			// Any answer other than No, not just Yes, requires a description of how costs will be
			// recovered.
			this.AddValidationRule(
				this1 => this1.HowToRecoverCostsDescription,
				this1 => this1.CanRecoverFromOtherSource == ThreeStateResponse.No || !string.IsNullOrEmpty(this1.HowToRecoverCostsDescription),
				AppResources.OshcClaimScreenHowToRecoverCostsText);
		}

		/// <summary>
		/// Gets <see cref="ClaimIsFor"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		public CoveredPerson ClaimIsFor {
			get {
				return this.claimIsFor;
			}

			set {
				this.SetProperty(ref this.claimIsFor, value);
				// Every setter mirrors its value into the claim flow only when the flow implements
				// IClaimDetailsStep. Otherwise the value lives only on this screen.
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.ClaimIsFor = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="IsInpatient"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		public bool? IsInpatient {
			get {
				return this.isInpatient;
			}

			set {
				this.SetProperty(ref this.isInpatient, value);
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.IsInpatient = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="AdmissionDate"/> from OSHC Claim request. This field is optional if <see cref="IsInpatient"/> is false.
		/// </summary>
		public DateTime? AdmissionDate {
			get {
				return this.admissionDate;
			}

			set {
				// SetProperty returns false when the value is unchanged. In that case there is no
				// revalidation and nothing is pushed to the claim flow.
				if (!this.SetProperty(ref this.admissionDate, value)) {
					return;
				}

				// The rule that discharge must not precede admission is registered on
				// DischargeDate. Revalidating it here makes a discharge error appear or clear as
				// soon as the admission date moves.
				this.ValidateProperty(model => this.DischargeDate);

				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.AdmissionDate = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="DischargeDate"/> from OSHC Claim request. This field is optional if <see cref="IsInpatient"/> is false.
		/// </summary>
		public DateTime? DischargeDate {
			get {
				return this.dischargeDate;
			}

			set {
				// An unchanged value returns early, like AdmissionDate, so nothing is revalidated
				// or pushed to the flow.
				if (!this.SetProperty(ref this.dischargeDate, value)) {
					return;
				}

				// Revalidates AdmissionDate so both date fields show their errors together after
				// either one changes.
				this.ValidateProperty(model => this.AdmissionDate);

				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.DischargeDate = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="IsAccident"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		public bool? IsAccident {
			get {
				return this.isAccident;
			}

			set {
				this.SetProperty(ref this.isAccident, value);
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.IsAccident = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="CanRecoverFromOtherSource"/> from OSHC Claim request. This field is mandatory so always set to false.
		/// </summary>
		public ThreeStateResponse CanRecoverFromOtherSource {
			get {
				return this.canRecoverFromOtherSource;
			}

			set {
				this.SetProperty(ref this.canRecoverFromOtherSource, value);
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.CanRecoverFromOtherSource = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="IsMedicalConsultation"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		public bool? IsMedicalConsultation {
			get {
				return this.isMedicalConsultation;
			}

			set {
				this.SetProperty(ref this.isMedicalConsultation, value);
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.IsMedicalConsultation = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="ConditionDescription"/> from OSHC Claim request. This field is optional if <see cref="IsMedicalConsultation"/> is false.
		/// </summary>
		public string ConditionDescription {
			get {
				return this.conditionDescription;
			}

			set {
				// The stored value has trailing whitespace removed before validation reads it.
				this.SetProperty(ref this.conditionDescription, StringExtensions.TrimTrailingWhitespace(value));
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.ConditionDescription = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="HowToRecoverCostsDescription"/> from OSHC Claim request. This field is optional if <see cref="CanRecoverFromOtherSource"/> is false.
		/// </summary>
		public string HowToRecoverCostsDescription {
			get {
				return this.howToRecoverCostsDescription;
			}

			set {
				// The stored value has trailing whitespace removed before the recovery-cost rule
				// checks it for emptiness.
				this.SetProperty(ref this.howToRecoverCostsDescription, StringExtensions.TrimTrailingWhitespace(value));
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.HowToRecoverCostsDescription = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="AccidentDescription"/> from OSHC Claim request. This field is optional if <see cref="IsAccident"/> is false.
		/// </summary>
		public string AccidentDescription {
			get {
				return this.accidentDescription;
			}

			set {
				this.SetProperty(ref this.accidentDescription, StringExtensions.TrimTrailingWhitespace(value));
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.AccidentDescription = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="AccidentType"/> from OSHC Claim request. This field is mandatory and must be selected by user.
		/// </summary>
		public string AccidentType {
			get {
				return this.accidentType;
			}

			set {
				this.SetProperty(ref this.accidentType, value);
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.AccidentType = value;
				}
			}
		}

		/// <summary>
		/// Gets <see cref="CurrentUser"/> of the claim flow.
		/// </summary>
		public CoveredPerson CurrentUser {
			get {
				return this.currentUser;
			}

			set {
				this.SetProperty(ref this.currentUser, value);
				if (this.ClaimFlow is IClaimDetailsStep claimFlow) {
					claimFlow.CurrentUser = value;
				}
			}
		}

		/// <summary>
		/// Gets the values for Type of Accident dropdown.
		/// </summary>
		public ObservableCollection<string> AccidentTypes {
			get {
				return this.accidentTypes;
			}
		}

		/// <summary>
		/// Gets or sets the members included in the cover.
		/// </summary>
		public ObservableCollection<CoveredPerson> MembersIncludedInTheCover {
			get => this.membersIncludedInTheCover;
			// Assigning here replaces the reference. LoadFromClaimFlow uses this to share the
			// flow's member collection.
			set => this.SetProperty(ref this.membersIncludedInTheCover, value);
		}

		/// <summary>
		/// Populate values in the current object that are propagated from last opened page.
		/// </summary>
		public void LoadFromClaimFlow() {
			// When the flow is not a claim details step, nothing is loaded and the fields keep
			// their defaults.
			if (this.ClaimFlow is not IClaimDetailsStep claimFlow) {
				return;
			}

			// Each setter below also writes its value back into the flow, which here is the value
			// just read from it.
			this.CurrentUser = claimFlow.CurrentUser;
			this.MembersIncludedInTheCover = claimFlow.MembersIncludedInTheCover;
			this.AdmissionDate = claimFlow.AdmissionDate;
			this.CanRecoverFromOtherSource = claimFlow.CanRecoverFromOtherSource;
			this.ConditionDescription = claimFlow.ConditionDescription;
			this.DischargeDate = claimFlow.DischargeDate;
			this.IsAccident = claimFlow.IsAccident;
			this.IsInpatient = claimFlow.IsInpatient;
			this.IsMedicalConsultation = claimFlow.IsMedicalConsultation;
			this.AccidentDescription = claimFlow.AccidentDescription;
			this.HowToRecoverCostsDescription = claimFlow.HowToRecoverCostsDescription;
			this.AccidentType = claimFlow.AccidentType;
			// CurrentUser and MembersIncludedInTheCover are loaded first, because
			// SelectDefaultClaimIsFor reads both. A claimant already chosen in the flow is kept
			// rather than replaced by the default.
			if (claimFlow.ClaimIsFor != null) {
				this.ClaimIsFor = claimFlow.ClaimIsFor;
			}
			else {
				this.SelectDefaultClaimIsFor();
			}
		}

		/// <summary>
		/// Selects the current user as the claim is for member, or else the first member in the cover.
		/// </summary>
		public void SelectDefaultClaimIsFor() {
			// Prefers the cover member whose PersonId matches the current user.
			if (this.CurrentUser != null) {
				this.ClaimIsFor = this.MembersIncludedInTheCover.FirstOrDefault(m => m.PersonId == this.CurrentUser.PersonId);
			}

			// Runs when there is no current user or no matching member. With an empty member list
			// FirstOrDefault gives null, so ClaimIsFor stays null and its validation rule fails.
			if (this.ClaimIsFor == null) {
				this.ClaimIsFor = this.MembersIncludedInTheCover.FirstOrDefault();
			}
		}

		/// <summary>
		/// This method populate the values needed for the dropdowns in the OSHC Question page.
		/// </summary>
		private void InitializeAccidentTypes() {
			// The dropdown entries come from one resource string, one entry per line. An empty
			// line in the resource becomes an empty entry.
			string[] accidentIds = AppResources.OshcClaimScreenAccidentTypes.Split('\n');

			for (int i = 0; i < accidentIds.Length; i++) {
				string accidentId = accidentIds[i];
				// Parentheses are removed from each entry before it is shown.
				this.AccidentTypes.Add(accidentId.Replace("(", string.Empty).Replace(")", string.Empty));
			}
		}
	}
}
