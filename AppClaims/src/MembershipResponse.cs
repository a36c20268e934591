namespace App.Claims;

using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

/// <summary>
/// Membership Response Class.
/// </summary>
public sealed class MembershipResponse
{
    /// <summary>
    /// Gets or sets Policy membership Snapshot.
    /// </summary>
    [JsonProperty("membershipSnapshot")]
    public MembershipInfo? Membership { get; set; }

    /// <summary>
    /// Gets or sets Overall Status.
    /// </summary>
    [JsonProperty("status")]
    [JsonConverter(typeof(NullableEnumConverter))]
    public Status? Status { get; set; }
}
