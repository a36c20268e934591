/*
 * Wraps membership, product, claim and configuration API calls, each keyed by the membership
 * number and suffix of an identifier. The lookup methods return null without calling when the
 * identifier or either part is missing, so null means the request was never made. LoadMembership
 * also checks the snapshot and notifies subscribers before failing. GetCoverTypeAsync ranks a
 * member's cover by age, high-value flag and organisation, caching the configured age limit across
 * calls.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims;

internal sealed partial class MembershipService2 : IDisposable
{
	public async Task<int?> LoadEnrolmentYear(IMembershipIdentifier membershipIdentifier, CancellationToken cancellationToken)
	{
		if (membershipIdentifier == null || !membershipIdentifier.MembershipNumber.HasValue || !membershipIdentifier.Suffix.HasValue)
		{
			return null;
		}
		long membershipNumber = membershipIdentifier.MembershipNumber.Value;
		int suffix = membershipIdentifier.Suffix.Value;
		return await membershipApi.Value.GetEnrolmentYearAsync(membershipNumber, suffix, cancellationToken);
	}

	public async Task<bool?> LoadComplexProduct(Tuple<IMembershipIdentifier, string> prodOptId, CancellationToken cancellationToken)
	{
		IMembershipIdentifier identifier = prodOptId.Item1;
		string ancillaryProdOptId = prodOptId.Item2;
		if (string.IsNullOrEmpty(ancillaryProdOptId) || identifier == null || !identifier.MembershipNumber.HasValue || !identifier.Suffix.HasValue)
		{
			return null;
		}
		long membershipNumber = identifier.MembershipNumber.Value;
		int suffix = identifier.Suffix.Value;
		return await productsApi.Value.IsComplexExtrasProductByAncillaryprodoptidAsync(membershipNumber, suffix, ancillaryProdOptId, cancellationToken);
	}

	public async Task<Membership2> LoadMembership(Tuple<IMembershipIdentifier, bool> identifierTuple, CancellationToken cancellationToken)
	{
		IMembershipIdentifier identifier = identifierTuple.Item1;
		bool strict = identifierTuple.Item2;
		if (identifier == null || !identifier.MembershipNumber.HasValue || !identifier.Suffix.HasValue)
		{
			return null;
		}
		long membershipNumber = identifier.MembershipNumber.Value;
		int suffix = identifier.Suffix.Value;
		Membership2 membership = await membershipApi.Value.GetMembershipSnapshotAsync(membershipNumber, suffix, cancellationToken);
		// Checked after the fetch so that a cancelled call throws cancellation, not the change
		// message and ArgumentException below.
		cancellationToken.ThrowIfCancellationRequested();
		// A missing snapshot and any status other than Covered are handled alike: subscribers get
		// the identifier and strict flag, then the caller gets a localized exception.
		if (membership == null || membership.MembershipStatus != MembershipStatus.Covered)
		{
			messenger.Value.Send(new MembershipChangedMessage(identifier, strict));
			throw new ArgumentException(ResourceStrings.GetString(35930));
		}
		return membership;
	}

	public async Task<PersonDetails[]?> GetPeopleByOnlineAuthority(IMembershipIdentifier membershipIdentifier, CancellationToken cancellationToken)
	{
		if (membershipIdentifier != null && membershipIdentifier.MembershipNumber.HasValue && membershipIdentifier.Suffix.HasValue)
		{
			long membershipNumber = membershipIdentifier.MembershipNumber.Value;
			int suffix = membershipIdentifier.Suffix.Value;
			return await claimApi.Value.GetPeopleByOnlineAuthorityAsync(membershipNumber, suffix, cancellationToken);
		}
		return null;
	}

	public async Task<CoverType> GetCoverTypeAsync(bool? isHighValue, int? birthYear, OrganisationDetails organisation)
	{
		if (!isHighValue.HasValue)
		{
			return CoverType.Unknown;
		}
		// Age is the current year minus the birth year, ignoring birthdays; a birth year 70 years
		// back gives 70. With no birth year memberAge is null, the lifted >= below is false, and
		// the age limit never applies.
		int? memberAge = birthYear.HasValue ? DateTime.Now.Year - birthYear.GetValueOrDefault() : null;
		// The limit is fetched once and cached in pendingYear; a null result is requested again on
		// the next call.
		if (!pendingYear.HasValue)
		{
			pendingYear = await contactApi.Value.GetIntAsync(ConfigurationKeys.HighValueCustomerCoverAge);
		}
		if (memberAge >= pendingYear)
		{
			return CoverType.AgeLimitReached;
		}
		// Age limit outranks high value, which outranks the exempt and organisation checks.
		if (isHighValue.GetValueOrDefault())
		{
			return CoverType.HighValue;
		}
		bool isEnhanced = await DelayBeforeSync();
		long? organisationId = organisation?.Id;
		// Exempt ids win over the general organisation case; a null organisation gives a null id.
		if (ExemptCodes.Any(code => code == organisationId))
		{
			return isEnhanced ? CoverType.ExemptEnhanced : CoverType.ExemptStandard;
		}
		if (organisation != null)
		{
			return isEnhanced ? CoverType.OrganisationEnhanced : CoverType.OrganisationStandard;
		}
		return isEnhanced ? CoverType.IndividualEnhanced : CoverType.IndividualStandard;
	}
}
