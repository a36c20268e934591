using System.Collections.Generic;
using System.Linq;

namespace App.Claims
{
    /// <summary>
    /// The parts of a claim that are submitted as a multipart form.
    /// </summary>
    public sealed class ClaimSubmissionPayload
    {
        global::System.Collections.Generic.IList<UploadItem> files;
        global::System.Collections.Generic.IList<GenericQuestionSection> questionSections;
        global::System.Collections.Generic.IList<CoveredPerson> treatmentItems;

        /// <summary>
        /// Gets or sets the posted files.
        /// </summary>
        /// <value>
        /// The posted files.
        /// </value>
        public System.Collections.Generic.IList<UploadItem> Files
        {
            get
            {
                return files;
            }
            set
            {
                files = value;
            }
        }

        /// <summary>
        /// Gets or sets the question sections.
        /// </summary>
        /// <value>
        /// The question sections.
        /// </value>
        public System.Collections.Generic.IList<GenericQuestionSection> QuestionSections
        {
            get
            {
                return questionSections;
            }
            set
            {
                questionSections = value;
            }
        }

        /// <summary>
        /// Gets or sets the treatment items.
        /// </summary>
        /// <value>
        /// The treatment items.
        /// </value>
        public System.Collections.Generic.IList<CoveredPerson> TreatmentItems
        {
            get
            {
                return treatmentItems;
            }
            set
            {
                treatmentItems = value;
            }
        }
        string providerAddress;
        string address;
        string title;
        string remarks;
        string referringProviderAddress;
        string referringProviderName;
        /// <summary>
        /// Gets or sets the provider address.
        /// </summary>
        /// <value>
        /// The provider address.
        /// </value>
        public string ProviderAddress
        {
            get
            {
                return providerAddress;
            }
            set
            {
                providerAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Gets or sets the remarks.
        /// </summary>
        /// <value>
        /// The remarks.
        /// </value>
        public string Remarks
        {
            get
            {
                return remarks;
            }
            set
            {
                remarks = value;
            }
        }

        /// <summary>
        /// Gets or sets the referring provider address.
        /// </summary>
        /// <value>
        /// The referring provider address.
        /// </value>
        public string ReferringProviderAddress
        {
            get
            {
                return referringProviderAddress;
            }
            set
            {
                referringProviderAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the referring provider.
        /// </summary>
        /// <value>
        /// The name of the referring provider.
        /// </value>
        public string ReferringProviderName
        {
            get
            {
                return referringProviderName;
            }
            set
            {
                referringProviderName = value;
            }
        }

        /// <summary>
        /// Converts to fileinfoparts.
        /// </summary>
        /// <returns></returns>
        public global::Refit.FileInfoPart[] ToFileParts()
        {
            // A null list and an empty list both give an empty array, never null.
            var hasFiles = this.Files != null;
            if (!hasFiles || CollectionExtensions2.IsEmpty2(this.Files))
            {
                return new global::Refit.FileInfoPart[0];
            }

            var files = this.Files;
            // Each upload becomes one file part, in list order. The file at item.Path is only
            // opened when Refit sends the request.
            return files.Select(item => new global::Refit.FileInfoPart(
                new System.IO.FileInfo(item.Path),
                item.DisplayName,
                item.GetContentType(),
                null)).ToArray();
        }

        /// <summary>
        /// Creates from claim request.
        /// </summary>
        /// <param name="claimRequest">The claim request.</param>
        /// <returns></returns>
        public static ClaimSubmissionPayload FromClaimRequest(ModalityBase claimRequest)
        {
            // The Title set here is the default; the receipt case below replaces it with the
            // receipt number.
            var result = new ClaimSubmissionPayload
            {
                Title = claimRequest.Title,
            };
            // Cases are checked in order. A more derived request type must come before its base
            // type, or the base case will catch it first.
            switch (claimRequest)
            {
                case global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimRequest genericClaimRequest:
                    result.Files = genericClaimRequest.PostedFiles;
                    result.QuestionSections = genericClaimRequest.QuestionSections;
                    break;
                // For receipt claims the fields are packed into other slots: file name into
                // ProviderAddress, URL into Remarks, receipt number into Title.
                case ReceiptClaimRequest claim:
                    result.Title = claim.ReceiptNumber;
                    result.Files = claim.PostedFiles;
                    result.ProviderAddress = claim.ReceiptFileName;
                    result.Remarks = claim.ReceiptUrl;
                    // Only the member of each treatment item is sent. A null item list leaves
                    // TreatmentItems null, not empty.
                    result.TreatmentItems = claim.TreatmentItems?.Select(item => item.Member).ToList();
                    break;
                case global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts receiptRequest:
                    result.Files = receiptRequest.PostedFiles;
                    result.ProviderAddress = receiptRequest.ProviderAddress;
                    result.TreatmentItems = receiptRequest.TreatmentItems?.Select(item => item.Member).ToList();
                    break;
                // Retail claims without receipts send no files, so Files stays null and
                // ToFileParts returns an empty array.
                case global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequest retailClaimRequest:
                    result.ProviderAddress = retailClaimRequest.ProviderAddress;
                    result.TreatmentItems = retailClaimRequest.TreatmentItems?.Select(item => item.Member).ToList();
                    break;
                // OSHC claims send Address rather than ProviderAddress and have no treatment
                // items.
                case global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.OshcClaimRequest oshcClaimRequest:
                    result.Files = oshcClaimRequest.PostedFiles;
                    result.Address = oshcClaimRequest.Address;
                    break;
                case global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.MedicalDoctorClaimRequest medicalDocClaim:
                    result.Files = medicalDocClaim.PostedFiles;
                    result.ProviderAddress = medicalDocClaim.ProviderAddress;
                    result.ReferringProviderAddress = medicalDocClaim.ReferringProviderAddress;
                    result.ReferringProviderName = medicalDocClaim.ReferringProviderName;
                    result.TreatmentItems = medicalDocClaim.TreatmentItems?.Select(item => item.Member).ToList();
                    break;
            }

            // Requests that match no case carry only the Title.
            return result;
        }
    }
}
