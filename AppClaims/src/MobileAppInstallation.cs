/*
 * Installation record without JSON attributes; unlike the attributed installation class, its time
 * field is named CreatedDateTime.
 */
namespace App.Claims;

internal sealed class MobileAppInstallation
{
    public string MobileAppInstallationTag { get; set; }

    public int MobileAppId { get; set; }

    public string Platform { get; set; }

    public string PnsHandle { get; set; }

    public string PnsHandleHash { get; set; }

    public DateTime CreatedDateTime { get; set; }
}
