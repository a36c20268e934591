using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// ClaimSubmission
    /// </summary>
    public sealed class ClaimSubmission
    {
        /// <summary>
        /// Gets or sets the posted files.
        /// </summary>
        public IList<AttachmentItem> PostedFiles { get; set; }

        /// <summary>
        /// Gets or sets the question sections.
        /// </summary>
        public IList<PageDefinition> QuestionSections { get; set; }

        /// <summary>
        /// Gets or sets the members.
        /// </summary>
        public IList<CoveredPerson> Members { get; set; }

        /// <summary>
        /// Gets or sets the provider address.
        /// </summary>
        public string ProviderAddress { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the referring provider address.
        /// </summary>
        public string ReferringProviderAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the referring provider.
        /// </summary>
        public string ReferringProviderName { get; set; }

        /// <summary>
        /// Converts the posted files to file parts.
        /// </summary>
        /// <returns>The file parts.</returns>
        public FileInfoPart[] ToFileParts()
        {
            // An empty array is returned, never null, so callers can pass the result straight to
            // the multipart call.
            if (PostedFiles == null || ArrayHelper.IsNullOrEmpty(PostedFiles))
            {
                return new FileInfoPart[0];
            }

            // One part per attached file, in the same order as PostedFiles; the file is read from
            // its local path when the request is sent.
            return PostedFiles
                .Select(file => new FileInfoPart(new FileInfo(file.Path), file.DisplayName, file.GetContentType(), null))
                .ToArray();
        }

        /// <summary>
        /// Creates a submission from the specified claim request.
        /// </summary>
        /// <param name="request">The claim request.</param>
        /// <returns>The submission.</returns>
        public static ClaimSubmission FromClaimRequest(BaseClaimRequest request)
        {
            // The request title is the default; only the receipt branch replaces it.
            var submission = new ClaimSubmission { Title = request.Title };

            // Only the first matching type is used, so a subtype has to be tested before its base
            // type; a request of any other type keeps just the title.
            if (request is GenericClaimRequest generic)
            {
                submission.PostedFiles = generic.PostedFiles;
                submission.QuestionSections = generic.QuestionSections;
            }
            else if (request is ReceiptClaimRequest receipt)
            {
                // For receipt claims the receipt values take the place of title, provider address
                // and notes.
                submission.Title = receipt.ReceiptValueOne;
                submission.PostedFiles = receipt.PostedFiles;
                submission.ProviderAddress = receipt.ReceiptValueTwo;
                submission.Notes = receipt.ReceiptValueThree;
                // One member per treatment item, in item order, so a member with several items
                // appears more than once; no treatment items leaves Members null.
                submission.Members = receipt.TreatmentItems?.Select(item => item.Member).ToList();
            }
            else if (request is RetailClaimRequestWithReceipts retailWithReceipts)
            {
                submission.PostedFiles = retailWithReceipts.PostedFiles;
                submission.ProviderAddress = retailWithReceipts.ProviderAddress;
                submission.Members = retailWithReceipts.TreatmentItems?.Select(item => item.Member).ToList();
            }
            else if (request is RetailClaimRequest retail)
            {
                // No-receipt retail claims carry no files, so PostedFiles stays null and
                // ToFileParts returns an empty array.
                submission.ProviderAddress = retail.ProviderAddress;
                submission.Members = retail.TreatmentItems?.Select(item => item.Member).ToList();
            }
            else if (request is OshcClaimRequest oshc)
            {
                submission.PostedFiles = oshc.PostedFiles;
                // OSHC claims fill Address rather than ProviderAddress, and Members stays null.
                submission.Address = oshc.Address;
            }
            else if (request is MedicalDoctorClaimRequest medical)
            {
                submission.PostedFiles = medical.PostedFiles;
                submission.ProviderAddress = medical.ProviderAddress;
                submission.ReferringProviderName = medical.ReferringProviderName;
                submission.ReferringProviderAddress = medical.ReferringProviderAddress;
                submission.Members = medical.TreatmentItems?.Select(item => item.Member).ToList();
            }

            return submission;
        }
    }
}
