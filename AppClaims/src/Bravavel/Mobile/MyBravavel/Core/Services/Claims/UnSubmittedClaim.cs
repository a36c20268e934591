/*
 * Turns a queued claim that has not yet been sent into a display claim. It copies the ids,
 * modality and creation date, derives a status from cancellation and retry count, picks a provider
 * name and reads a fee total when one is available.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Services.Claims {
	internal sealed class UnSubmittedClaim : BaseClaim {
		public UnSubmittedClaim(App.Claims.ClaimQueue.QueuedClaim data) {
			Id = data.Id;
			ModalityId = data.BaseClaimRequest.ModalityId;
			ModalityTitle = data.BaseClaimRequest.ModalityTitle;
			ClaimType = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ClaimType.Unknown;
			// A retry count above 168 gives Failed, and 168 or less gives Pending; cancellation on
			// the next line overrides either.
			App.Claims.ClaimStage stage = data.RetryIntervalCount > 168 ? App.Claims.ClaimStage.Failed : App.Claims.ClaimStage.Pending;
			UnSubmittedStatus = data.IsCancelled ? App.Claims.ClaimStage.Cancelled : stage;
			DateSubmitted = data.CreatedAt;
			App.Claims.ClaimSubmissionPayload details = data.AdditionalClaimDetailsDto;
			string title = details?.Title;
			if (!string.IsNullOrEmpty(title)) {
				ProviderName = title;
			} else {
				string remarks = details?.Remarks;
				// Without a title, remarks that match the GP provider text select the unsubmitted
				// GP label; any other remarks, including null, give the pharmacy label.
				ProviderName = remarks == Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PharmacyGpProvider ? Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PharmacyGpProviderUnsubmitted : Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.PharmacyPharmacyProvider;
			}
			ReferringProviderName = details?.ReferringProviderName;
			IsUnSubmitted = true;
			App.Claims.IFeeSummary feeSummary = data.BaseClaimRequest as App.Claims.IFeeSummary;
			// Requests that do not implement IFeeSummary report a zero total.
			TotalFeeCharged = feeSummary != null ? feeSummary.TotalFeeCharged : decimal.Zero;
		}
		public string ModalityTitle { get; set; }
		public override bool Equals(BaseClaim other) {
			if (other is null) {
				return false;
			}
			if (ReferenceEquals(this, other)) {
				return true;
			}
			bool baseEquals = base.Equals(other);
			if (other is UnSubmittedClaim claim) {
				return baseEquals && ModalityTitle == claim.ModalityTitle;
			}
			return baseEquals;
		}
	}
}
