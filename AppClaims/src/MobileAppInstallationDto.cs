/*
 * JSON form of an installation record that adds a hashed membership identifier.
 */
using Newtonsoft.Json;

namespace App.Claims;

internal sealed class MobileAppInstallationDto
{
    /// <summary>
    /// The property name carries an extra s; Newtonsoft.Json matches on the attribute key, so the
    /// wire name stays mobileAppInstallationTag.
    /// </summary>
    [JsonProperty("mobileAppInstallationTag")]
    public string MobileAppInstallationsTag { get; set; }

    [JsonProperty("mobileAppId")]
    public int MobileAppId { get; set; }

    [JsonProperty("platform")]
    public string Platform { get; set; }

    [JsonProperty("pnsHandle")]
    public string PnsHandle { get; set; }

    [JsonProperty("pnsHandleHash")]
    public string PnsHandleHash { get; set; }

    [JsonProperty("hashedMembershipIdentifier")]
    public string HashedMembershipIdentifier { get; set; }

    [JsonProperty("createdDate")]
    public DateTime CreatedDate { get; set; }
}
