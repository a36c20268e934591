/*
 * Refit client for claim endpoints: GET methods fill route placeholders from same-named parameters
 * and send [Query] parameters in the query string, while the submit methods post multipart bodies
 * split on one fixed boundary. Reply bodies are deserialized into the declared types, and each
 * call takes a CancellationToken that aborts the request. Overloads share a route and differ only
 * in the extra query values they send.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using App.Claims;

using System;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  public interface IClaimApi : IBffApiClientInterface
  {
    [Get("/api/claim/opticalEntitlements")]
    Task<MemberDetails> GetEntitlementsForOpticalAsync(CancellationToken token);

    /// <summary>
    /// Both enums are sent as query-string values named customerClassification and productType.
    /// </summary>
    [Get("/api/claim/mobileModalities")]
    Task<ClaimForm[]> GetModalitiesAsync(
      [Query] CustomerClassification customerClassification,
      [Query] ProductType productType,
      CancellationToken token);

    [Get("/api/claim/provider/{providerNumber}/items")]
    Task<DentalProcedure[]> GetTreatmentItemsAsync(
      string providerNumber,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/suffix/{suffix}/modality/{modalityId}/previousProviders")]
    Task<HealthProvider[]> GetPastProvidersUsedByMemberAsync(
      long memberNumber,
      int suffix,
      long modalityId,
      CancellationToken token);

    /// <summary>
    /// The item code and date of service travel as strings the caller formats, and QueryUriFormat
    /// sets how the query values are escaped.
    /// </summary>
    [Get("/api/claim/provider/{providerNumber}/items/medicalDoctor")]
    [QueryUriFormat(UriFormat.UriEscaped)]
    Task<ApiEnvelope> GetClaimItemAsync(
      [Query] int modalityId,
      [Query] string providerNumber,
      [Query] string itemCode,
      [Query] string dateOfService,
      CancellationToken token);

    /// <summary>
    /// claimNumber fills the path as a string while memberNumber and personId go in the query,
    /// giving /api/claim/{claimNumber}?memberNumber=...&amp;personId=....
    /// </summary>
    [Get("/api/claim/{claimNumber}")]
    Task<ClaimHeader> GetClaimDetailAsync(
      [Query] long memberNumber,
      [Query] long personId,
      string claimNumber,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/person/{personId}/claimHistory")]
    Task<ClaimHeader[]> GetClaimHistoryAsync(
      long memberNumber,
      long personId,
      CancellationToken token);

    /// <summary>
    /// Same route as the overload above; the range goes out as fromData and toData, the names the
    /// AliasAs attributes set.
    /// </summary>
    [Get("/api/claim/membership/{memberNumber}/person/{personId}/claimHistory")]
    Task<ClaimHeader[]> GetClaimHistoryAsync(
      long memberNumber,
      long personId,
      [Query][AliasAs("fromData")] DateTime from,
      [Query][AliasAs("toData")] DateTime to,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/suffix/{suffix}/peopleByClaimsAuthority")]
    Task<PersonDetails[]> GetPeopleByClaimsAuthorityAsync(
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/suffix/{suffix}/peopleByOnlineAuthority")]
    Task<PersonDetails[]> GetPeopleByOnlineAuthorityAsync(
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      CancellationToken token);

    /// <summary>
    /// personId fills both placeholders, so person 42 gives
    /// .../person/42/estimatePerson/42/pendingClaimEstimate.
    /// </summary>
    [Get("/api/estimate/membership/{memberNumber}/person/{personId}/estimatePerson/{personId}/pendingClaimEstimate")]
    Task<ClaimSummary> GetClaimsStatisticsAsync(
      long memberNumber,
      long personId,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/pharmacyCoPaymentlist")]
    Task<CoPaymentSummary> RequestCoPaymentAsync(
      long memberNumber,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/suffix/{suffix}/limits")]
    Task<ClaimTier2Set> GetLimitsAsync(
      long memberNumber,
      int suffix,
      [Query] DateTime effectiveDate,
      CancellationToken token);

    /// <summary>
    /// Adds includeMetadata to the query; the shorter overload sends only effectiveDate.
    /// </summary>
    [Get("/api/claim/membership/{memberNumber}/suffix/{suffix}/limits")]
    Task<ClaimTier2Set> GetLimitsAsync(
      long memberNumber,
      int suffix,
      [Query] DateTime effectiveDate,
      [Query] bool includeMetadata,
      CancellationToken token);

    [Get("/api/claim/membership/{memberNumber}/suffix/{suffix}/entitlements")]
    Task<ServiceBenefits> GetEntitlementsAsync(
      long memberNumber,
      int suffix,
      CancellationToken token);

    [Get("/api/claim/LimitsMetadata")]
    Task<ClaimBenefit[]> GetLimitsMetadataAsync(CancellationToken token);

    /// <summary>
    /// cardNumber fills the path and claimDateTime goes in the query string.
    /// </summary>
    [Get("/api/claim/membership/{memberNumber}/digitalCard/{cardNumber}")]
    Task<ClaimTransaction> GetDigitalCardClaimsAsync(
      long memberNumber,
      [Query] DateTime claimDateTime,
      string cardNumber,
      CancellationToken token);

    /// <summary>
    /// Without AliasAs, the claim is sent as a part named after its parameter, claimRequest; the
    /// boundary string is the same for every submit method here.
    /// </summary>
    [Multipart("----MyBravavelBoundary")]
    [Post("/api/claim/membership/{memberNumber}/submitWithResponse")]
    Task<ClaimEnvelope> PostClaimAsync(
      RetailClaimRequest claimRequest,
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      CancellationToken token);

    /// <summary>
    /// These aliases include literal quote characters, so the part names are "jsonData" and
    /// "ReceiptImage" with the quotes, and each FileInfoPart in the array is sent as its own part
    /// under that name.
    /// </summary>
    [Multipart("----MyBravavelBoundary")]
    [Post("/api/claim/membership/{memberNumber}/submitWithReceipts")]
    Task<ClaimEnvelope> PostClaimWithReceiptsAsync(
      [AliasAs("\"jsonData\"")] RetailClaimRequestWithReceipts claimRequest,
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      [AliasAs("\"ReceiptImage\"")] FileInfoPart[] postedFiles,
      CancellationToken token);

    /// <summary>
    /// No aliases here, so the parts are named request and postedFiles.
    /// </summary>
    [Multipart("----MyBravavelBoundary")]
    [Post("/api/claim/membership/{memberNumber}/submitWithOrthoTreatment")]
    Task<ClaimEnvelope> PostOrthodonticClaimWithReceiptsAsync(
      RetailClaimRequestWithReceipts request,
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      FileInfoPart[] postedFiles,
      CancellationToken token);

    /// <summary>
    /// Plain jsonData alias without quotes, and receipt parts named receiptImages; part names must
    /// match what this endpoint reads.
    /// </summary>
    [Multipart("----MyBravavelBoundary")]
    [Post("/api/claim/membership/{memberNumber}/submitMedicalDoctor")]
    Task<ClaimEnvelope> PostMedicalDoctorClaimAsync(
      [AliasAs("jsonData")] MedicalDoctorClaimRequest request,
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      FileInfoPart[] receiptImages,
      CancellationToken token);

    [Multipart("----MyBravavelBoundary")]
    [Post("/api/claim/membership/{memberNumber}/submitOffline")]
    Task<ClaimEnvelope> PostGenericClaimAsync(
      [AliasAs("jsonData")] GenericClaimRequest request,
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      FileInfoPart[] receiptImages,
      CancellationToken token);

    /// <summary>
    /// claimNumber is a long here, unlike the string in GetClaimDetailAsync; receipts go as
    /// StreamPart parts named receiptImages, and the reply reports the upload status.
    /// </summary>
    [Multipart("----MyBravavelBoundary")]
    [Post("/api/claim/{claimNumber}/membership/{memberNumber}/receipts")]
    Task<UploadStatusReport> UploadReceiptsAsync(
      [MemberNumber] long memberNumber,
      [MemberSuffix] int suffix,
      long claimNumber,
      StreamPart[] receiptImages,
      CancellationToken token);

    /// <summary>
    /// Returns the bool reply; Refit throws ApiException on a non-success status, as for every
    /// method here.
    /// </summary>
    [Get("/api/claim/uploadavailability")]
    Task<bool> CheckUploadAvailabilityAsync(CancellationToken token);
  }
}
