// JSON shapes of the app's membership snapshot (MembershipInfo and the models it holds), by their JSON names.
// Enum values are written as the app's converters write them (EnumMember values, else names).
using System;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    /// <summary>
    /// Enum-valued fields are plain strings here, so this stub accepts and sends any text, not only
    /// the values the app's enums define.
    /// </summary>
    public sealed class MembershipInfo
    {
        [JsonProperty("membershipId")]
        public long? MembershipId { get; set; }

        [JsonProperty("membershiSuffix")]
        public int? MembershipSuffix { get; set; }

        [JsonProperty("hashedMembershipIdentifier")]
        public string HashedMembershipIdentifier { get; set; }

        [JsonProperty("loggedInPersonId")]
        public long? LoggedInPersonId { get; set; }

        [JsonProperty("contributorPersonId")]
        public long? ContributorPersonId { get; set; }

        [JsonProperty("contactInformation")]
        public ContactDetails ContactInformation { get; set; }

        [JsonProperty("personsCovered")]
        public CoveredPerson[] PersonsCovered { get; set; }

        [JsonProperty("cover")]
        public PolicyDetails Cover { get; set; }

        // COVERED, SUSPENDED or CEASED.
        [JsonProperty("membershipStatus")]
        public string MembershipStatus { get; set; }

        [JsonProperty("organisation", NullValueHandling = NullValueHandling.Ignore)]
        public object Organisation { get; set; }

        [JsonProperty("isCorporatePayrollDeduction")]
        public bool? IsCorporatePayrollDeduction { get; set; }

        [JsonProperty("isOverseasMembership")]
        public bool? IsOverseasMembership { get; set; }

        [JsonProperty("loggedInPerson")]
        public CoveredPerson LoggedInPerson { get; set; }

        // Names of SecurityPermissions flags.
        [JsonProperty("loggedInPermissions")]
        public string[] Permissions { get; set; }

        [JsonProperty("financials")]
        public PaymentDetails Financials { get; set; }

        [JsonProperty("membershipPaymentDetails")]
        public CoverPremiumDetails MembershipPaymentDetails { get; set; }

        [JsonProperty("cutOffDate")]
        public DateTime? CutOffDate { get; set; }

        [JsonProperty("isInArrears")]
        public bool? IsInArrears { get; set; }

        [JsonProperty("isPackagedProduct")]
        public bool? IsPackagedProduct { get; set; }

        [JsonProperty("connectedCareItems")]
        public ConnectedCare[] ConnectedCareItems { get; set; }
    }

    public sealed class CoveredPerson
    {
        [JsonProperty("personId")]
        public long? PersonId { get; set; }

        [JsonProperty("dateOfBirth")]
        public DateTime? DateOfBirth { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("loggedIn")]
        public bool? LoggedIn { get; set; }

        [JsonProperty("suffix")]
        public int? Suffix { get; set; }

        // A RelationType value: CONTRIBUTOR, PARTNER, DAUGHTER, SON, ...
        [JsonProperty("relation")]
        public string Relation { get; set; }

        [JsonProperty("onlineAuthority")]
        public bool? OnlineAuthority { get; set; }

        // Whole years on today's date.
        [JsonProperty("age")]
        public int Age
        {
            get
            {
                var today = DateTime.UtcNow.Date;
                var born = DateOfBirth.GetValueOrDefault(today).Date;
                return today.Year - born.Year - (born > today.AddYears(born.Year - today.Year) ? 1 : 0);
            }
        }

        // Female, Male or Unknown.
        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonIgnore]
        public string FullName => (FirstName + " " + LastName).Trim();
    }

    public sealed class ContactDetails
    {
        [JsonProperty("addresses")]
        public Address[] Addresses { get; set; }

        [JsonProperty("contacts")]
        public PersonContact[] Contacts { get; set; }
    }

    public sealed class Address
    {
        [JsonProperty("addressLine1")]
        public string AddressLine1 { get; set; }

        [JsonProperty("addressLine2")]
        public string AddressLine2 { get; set; }

        [JsonProperty("addressLine3")]
        public string AddressLine3 { get; set; }

        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        [JsonProperty("isOverseas")]
        public bool IsOverseas { get; set; }

        [JsonProperty("isMembershipLevel")]
        public bool IsMembershipLevel { get; set; }

        [JsonProperty("isPersonLevel")]
        public bool IsPersonLevel { get; set; }

        [JsonProperty("addressType")]
        public string AddressType { get; set; }

        [JsonProperty("contactId")]
        public long ContactId { get; set; }

        [JsonProperty("personId")]
        public long PersonId { get; set; }

        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("isInUse")]
        public bool IsInUse { get; set; }

        [JsonProperty("isPreferred")]
        public bool IsPreferred { get; set; }

        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("isLoggedInUsers")]
        public bool IsLoggedInUsers { get; set; }
    }

    public sealed class PersonContact
    {
        // A PersonContactType name: Post, Email, LandlineHome, LandlineWork, Mobile, ...
        [JsonProperty("contactType")]
        public string ContactType { get; set; }

        [JsonProperty("detail")]
        public string Detail { get; set; }

        [JsonProperty("countryIsdCode")]
        public string CountryIsdCode { get; set; }

        [JsonProperty("contactId")]
        public long ContactId { get; set; }

        [JsonProperty("personId")]
        public long PersonId { get; set; }

        [JsonProperty("isUnknown")]
        public bool IsUnknown { get; set; }

        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("isInUse")]
        public bool IsInUse { get; set; }

        [JsonProperty("isPreferred")]
        public bool IsPreferred { get; set; }

        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("isLoggedInUsers")]
        public bool IsLoggedInUsers { get; set; }
    }

    public sealed class PolicyDetails
    {
        [JsonProperty("membershipStartDate")]
        public DateTime MembershipStartDate { get; set; }

        [JsonProperty("fundId")]
        public long FundId { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("isReInsurance")]
        public bool IsReInsurance { get; set; }

        [JsonProperty("packageCode")]
        public string PackageCode { get; set; }

        [JsonProperty("packageName")]
        public string PackageName { get; set; }

        // SINGLE, COUPLE, FAMILY, SINGLE_PARENT, ...
        [JsonProperty("familyType")]
        public string FamilyType { get; set; }

        [JsonProperty("totalAmount")]
        public double TotalAmount { get; set; }

        [JsonProperty("monthlyAmount")]
        public double MonthlyAmount { get; set; }

        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("lifeTimeHealthCover")]
        public double LifeTimeHealthCover { get; set; }

        [JsonProperty("rateRebate")]
        public double RateRebate { get; set; }

        [JsonProperty("rebate")]
        public double Rebate { get; set; }

        [JsonProperty("rebateAsString")]
        public string RebateAsString { get; set; }

        [JsonProperty("datePaidFrom")]
        public DateTime DatePaidFrom { get; set; }

        [JsonProperty("datePaidTo")]
        public DateTime DatePaidTo { get; set; }

        // A PremiumPaymentFrequency value: Weekly, Fortnightly, Monthly, ...
        [JsonProperty("paymentFrequency")]
        public string PaymentFrequency { get; set; }

        [JsonProperty("productDetailsForCover")]
        public ProductSelection ProductDetailsForCover { get; set; }

        [JsonProperty("isOverseasVisitor")]
        public bool IsOverseasVisitor { get; set; }

        [JsonProperty("isOverseasStudent")]
        public bool IsOverseasStudent { get; set; }

        [JsonProperty("accessibleToEstimates")]
        public bool AccessibleToEstimates { get; set; }

        [JsonProperty("accessibleToLimits")]
        public bool AccessibleToLimits { get; set; }

        [JsonProperty("accessibleToTaxStatement")]
        public bool AccessibleToTaxStatement { get; set; }

        [JsonProperty("accessibleToPregnancyHub")]
        public bool AccessibleToPregnancyHub { get; set; }

        [JsonProperty("simpleStart")]
        public bool SimpleStart { get; set; }

        [JsonProperty("ancillaryEstimateRestrictionType")]
        public string AncillaryEstimateRestrictionType { get; set; }

        [JsonProperty("rebateIsRegistered")]
        public bool RebateIsRegistered { get; set; }

        [JsonProperty("rebateFormExpected")]
        public bool RebateFormExpected { get; set; }

        [JsonProperty("totalAbdRate")]
        public double TotalAgeBasedDiscountRate { get; set; }

        [JsonProperty("selectedServicesAvailable")]
        public bool SelectedServicesAvailable { get; set; }
    }

    public sealed class ProductSelection
    {
        [JsonProperty("hospitalProduct")]
        public ProductOption HospitalProduct { get; set; }

        [JsonProperty("ancillaryProduct")]
        public ProductOption AncillaryProduct { get; set; }

        [JsonProperty("pharmacyProduct")]
        public ProductOption PharmacyProduct { get; set; }

        [JsonProperty("hasCopayment")]
        public string HasCoPayment { get; set; }

        [JsonProperty("excess")]
        public decimal? Excess { get; set; }

        [JsonProperty("packageOnSale")]
        public bool? PackageOnSale { get; set; }

        [JsonProperty("hospitalOptId")]
        public string HospitalOptId { get; set; }

        [JsonProperty("ancillaryOptId")]
        public string AncillaryOptId { get; set; }

        [JsonProperty("hasHospitalAndExtras")]
        public bool? HasHospitalAndExtras { get; set; }

        [JsonProperty("ancillaryProductExists")]
        public bool? AncillaryProductExists { get; set; }
    }

    public sealed class ProductOption
    {
        [JsonProperty("optId")]
        public string OptId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        [JsonProperty("excess")]
        public double Excess { get; set; }

        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("productSheetPDF")]
        public string UrlToPdf { get; set; }

        [JsonProperty("sisPDF")]
        public string SisPdf { get; set; }

        [JsonProperty("isOffSale")]
        public bool IsOffSale { get; set; }

        [JsonProperty("reverseLookUpOptId")]
        public string ReverseLookUpOptId { get; set; }

        [JsonProperty("coverDescription")]
        public string CoverDescription { get; set; }

        // A CoverLevel name: Top, Medium, Budget, Low, Basic, ...
        [JsonProperty("coverLevel")]
        public string CoverLevel { get; set; }

        [JsonProperty("extraBack")]
        public string ExtraBack { get; set; }

        [JsonProperty("refId")]
        public string RefId { get; set; }

        [JsonProperty("extraPaidBack", NullValueHandling = NullValueHandling.Ignore)]
        public string ExtraPaidBack { get; set; }
    }

    public sealed class PaymentDetails
    {
        [JsonProperty("directDebit")]
        public PaymentAccount DirectDebit { get; set; }

        [JsonProperty("directCredit")]
        public PaymentAccount DirectCredit { get; set; }

        [JsonProperty("premiumAmount")]
        public decimal PremiumAmount { get; set; }

        [JsonProperty("datePaidFrom")]
        public DateTime? DatePaidFrom { get; set; }

        [JsonProperty("datePaidTo")]
        public DateTime? DatePaidTo { get; set; }

        [JsonProperty("premiumDateTo")]
        public DateTime? PremiumDateTo { get; set; }

        // A PaymentFrequencyType name: Weekly, Fortnightly, Monthly, Quarterly, Semiannually, Annually.
        [JsonProperty("frequency")]
        public string Frequency { get; set; }

        [JsonProperty("paymentSchedule")]
        public DateTime? PaymentSchedule { get; set; }

        // DIRECT_DEBIT, INVOICE, SALARY, MANUAL or SUPER_GROUP.
        [JsonProperty("paymentType")]
        public string PaymentType { get; set; }
    }

    public sealed class PaymentAccount
    {
        [JsonProperty("accountType")]
        public string AccountType { get; set; }

        // BANK, CREDIT_CARD, MONEY_ORDER or BANK_CHEQUE.
        [JsonProperty("financialAccountType")]
        public string FinancialAccountType { get; set; }

        [JsonProperty("cardType")]
        public string CardType { get; set; }

        [JsonProperty("bsb")]
        public string Bsb { get; set; }

        [JsonProperty("accountName")]
        public string AccountName { get; set; }

        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }

        [JsonProperty("expiryMonth")]
        public int ExpiryMonth { get; set; }

        [JsonProperty("expiryYear")]
        public int ExpiryYear { get; set; }

        [JsonProperty("institute")]
        public BankInstitute Institute { get; set; }

        [JsonProperty("scheduleProcessDate")]
        public DateTime ScheduleProcessDate { get; set; }

        [JsonProperty("maskedCreditCardNumber")]
        public string MaskedCreditCardNumber { get; set; }

        [JsonProperty("tokenisationRefId")]
        public string TokenisationRefId { get; set; }

        [JsonProperty("tokenisationLog")]
        public object TokenisationLog { get; set; }

        [JsonProperty("oneOffPayment")]
        public bool OneOffPayment { get; set; }

        [JsonProperty("authorityProvided")]
        public bool AuthorityProvided { get; set; }

        [JsonProperty("accountEmail")]
        public string AccountEmail { get; set; }
    }

    public sealed class BankInstitute
    {
        [JsonProperty("bsb")]
        public string Bsb { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }
    }

    public sealed class CoverPremiumDetails
    {
        [JsonProperty("currrentCoverEffectiveDate")]
        public DateTime CurrentCoverEffectiveDate { get; set; }

        [JsonProperty("coveredUntilDate")]
        public DateTime CoveredUntilDate { get; set; }

        [JsonProperty("lastPaymentReceivedDate")]
        public DateTime LastPaymentReceivedDate { get; set; }

        [JsonProperty("isRenewal")]
        public bool IsRenewal { get; set; }

        [JsonProperty("paymentFrequency")]
        public string PaymentFrequency { get; set; }

        [JsonProperty("certifiedEntryAgeOfContributor")]
        public string CertifiedEntryAgeOfContributor { get; set; }

        [JsonProperty("certifiedEntryAgeofPartner")]
        public string CertifiedEntryAgeOfPartner { get; set; }

        [JsonProperty("premium")]
        public decimal? Premium { get; set; }
    }

    public sealed class ConnectedCare
    {
        // DomesticGp or InternationalGp.
        [JsonProperty("connectedCareType")]
        public string ConnectedCareType { get; set; }

        [JsonProperty("eligibility")]
        public bool IsConnectedCareEligible { get; set; }

        [JsonProperty("connectedCareUrl")]
        public string ConnectedCareUrl { get; set; }
    }
}
