/*
 * ServiceSummary gives a ServiceBenefits a LastUpdatedOn timestamp that stays out of JSON, and can
 * be built from an existing ServiceBenefits. ClaimDetail is a mutable copy of a ClaimHeader. Its
 * constructor is private, so code outside the class gets one through CopyFrom, which copies the
 * header's values and takes a new list of its items. ApiEnvelope is a JSON shape holding a fee
 * schedule item under "data" or "error", plus a flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ServiceSummary : ServiceBenefits, ILastUpdated
    {
        /// <summary>
        /// Public parameterless constructor, next to the private copying one, so an empty summary
        /// can still be created without a source.
        /// </summary>
        public ServiceSummary()
        {
        }

        /// <summary>
        /// JsonIgnore keeps the timestamp out of serialization, so a summary read back from JSON
        /// has LastUpdatedOn null until it is set in code.
        /// </summary>
        [JsonIgnore]
        public DateTime? LastUpdatedOn { get; set; }

        public static ServiceSummary CreateFrom(ServiceBenefits services)
        {
            return new ServiceSummary(services);
        }

        /// <summary>
        /// Copies three members across and leaves LastUpdatedOn null; a null argument throws
        /// NullReferenceException on the first read.
        /// </summary>
        private ServiceSummary(ServiceBenefits services)
        {
            Services = services.Services;
            ServiceSelectionFeature = services.ServiceSelectionFeature;
            Bonus = services.Bonus;
        }
    }

    internal sealed class ClaimDetail
    {
        private string _claimNumber;

        private DateTime _submittedDate;

        private ClaimType _claimType;

        private ProviderDetails _provider;

        private int _claimantSuffix;

        private bool _isPending;

        private Status _status;

        private decimal? _totalBenefitPaid;

        private string _email;

        private decimal? _totalFeeCharged;

        private ConnectionSession _fileUploadDetail;

        private List<ClaimItem3> _claimedTreatmentItems;

        private bool _receiptsUploaded;

        /// <summary>
        /// Any object initializer runs after this body, so CopyFrom replaces this empty list with
        /// its own.
        /// </summary>
        private ClaimDetail()
        {
            ClaimedTreatmentItems = new List<ClaimItem3>();
        }

        public string ClaimNumber
        {
            get => _claimNumber;
            set => _claimNumber = value;
        }

        public DateTime SubmittedDate
        {
            get => _submittedDate;
            set => _submittedDate = value;
        }

        public ClaimType ClaimType
        {
            get => _claimType;
            set => _claimType = value;
        }

        public ProviderDetails Provider
        {
            get => _provider;
            set => _provider = value;
        }

        public int ClaimantSuffix
        {
            get => _claimantSuffix;
            set => _claimantSuffix = value;
        }

        public bool IsPending
        {
            get => _isPending;
            set => _isPending = value;
        }

        public Status Status
        {
            get => _status;
            set => _status = value;
        }

        public decimal? TotalBenefitPaid
        {
            get => _totalBenefitPaid;
            set => _totalBenefitPaid = value;
        }

        public string Email
        {
            get => _email;
            set => _email = value;
        }

        public decimal? TotalFeeCharged
        {
            get => _totalFeeCharged;
            set => _totalFeeCharged = value;
        }

        public ConnectionSession FileUploadDetail
        {
            get => _fileUploadDetail;
            set => _fileUploadDetail = value;
        }

        public List<ClaimItem3> ClaimedTreatmentItems
        {
            get => _claimedTreatmentItems;
            set => _claimedTreatmentItems = value;
        }

        public bool ReceiptsUploaded
        {
            get => _receiptsUploaded;
            set => _receiptsUploaded = value;
        }

        /// <summary>
        /// A null Items becomes an empty list, so ClaimedTreatmentItems is never null after this
        /// call. Otherwise ToList builds a new list, so adding or removing entries here does not
        /// change the header's collection. ReceiptsUploaded is not among the copied values, so a
        /// new detail starts with false.
        /// </summary>
        public static ClaimDetail CopyFrom(ClaimHeader service)
        {
            return new ClaimDetail
            {
                ClaimedTreatmentItems = (service.Items != null ? service.Items.ToList() : new List<ClaimItem3>()),
                ClaimNumber = service.ClaimNumber,
                ClaimType = service.ClaimType,
                ClaimantSuffix = service.ClaimantSuffix,
                Email = service.Email,
                IsPending = service.IsPending,
                Provider = service.Provider,
                Status = service.Status,
                TotalBenefitPaid = service.TotalBenefitPaid,
                TotalFeeCharged = service.TotalFeeCharged,
                SubmittedDate = service.SubmittedDate,
                FileUploadDetail = service.FileUploadDetail
            };
        }
    }

    /// <summary>
    /// Both "data" and "error" deserialize to FeeScheduleItem, and an absent "isInPatientHint"
    /// leaves the flag false.
    /// </summary>
    public sealed class ApiEnvelope
    {
        [JsonProperty(PropertyName = "data")]
        public FeeScheduleItem Data { get; set; }

        [JsonProperty(PropertyName = "error")]
        public FeeScheduleItem Error { get; set; }

        [JsonProperty(PropertyName = "isInPatientHint")]
        public bool IsInPatientHint { get; set; }
    }
}
