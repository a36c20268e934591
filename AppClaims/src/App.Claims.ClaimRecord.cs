/*
 * Builds an internal claim record from a ClaimDetail received from the backend, copying its fields
 * across one by one. Instances come only from FromSource, because the constructor is private. The
 * treatment item list is a fresh list made by ToList, not the source's own collection.
 * ReceiptsUploaded is not set by FromSource, so it keeps its default of false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims
{
	/// <summary>
	/// Represents the claim information from the backend
	/// </summary>
	internal sealed class ClaimRecord
	{
		/// <summary>
		/// The empty list set here is replaced by the object initializer in FromSource, which runs
		/// after the constructor.
		/// </summary>
		private ClaimRecord()
		{
			ClaimedTreatmentItems = new List<BenefitItem>();
		}

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public String                                            ClaimNumber          { get; set; }
		public DateTime                                          SubmittedDate        { get; set; }
		public ClaimType                                         ClaimType            { get; set; }
		public ClaimProvider                                     Provider             { get; set; }
		public Int32                                             ClaimantSuffix       { get; set; }
		public Boolean                                           IsPending            { get; set; }
		public Status                                            Status               { get; set; }
		public Decimal?                                          TotalBenefitPaid     { get; set; }
		public String                                            Email                { get; set; }
		public Decimal?                                          TotalFeeCharged      { get; set; }
		public FileUpload                                        FileUploadDetail     { get; set; }
		public List<BenefitItem> ClaimedTreatmentItems { get; set; }
		public Boolean                                           ReceiptsUploaded     { get; set; }

		/// <summary>
		/// The source must not be null. A null Items becomes an empty list, so
		/// ClaimedTreatmentItems is never null right after this call. Provider is converted through
		/// ClaimProvider.FromSource rather than copied as it is.
		/// </summary>
		public static ClaimRecord FromSource(ClaimDetail source)
		{
			return new ClaimRecord
			{
				ClaimedTreatmentItems = source.Items != null ? source.Items.ToList() : new List<BenefitItem>(),
				ClaimNumber           = source.ClaimNumber,
				ClaimType             = source.ClaimType,
				ClaimantSuffix        = source.ClaimantSuffix,
				Email					= source.Email,
				IsPending             = source.IsPending,
				Provider              = ClaimProvider.FromSource(source.Provider),
				Status                = source.Status,
				TotalBenefitPaid      = source.TotalBenefitPaid,
				TotalFeeCharged       = source.TotalFeeCharged,
				SubmittedDate         = source.SubmittedDate,
				FileUploadDetail      = source.FileUploadDetail
			};
		}
	}
}
