/*
 * Adds nullable network level of cover, network funding level and membership class properties to
 * the covered person.
 */
namespace App.Claims;

using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

public sealed partial class CoveredPerson
{
    public NetworkLevelOfCover? NetworkLevelOfCover { get; set; }

    public string? NetworkOptionFundingLevel { get; set; }

    public string? MembershipClass { get; set; }
}
