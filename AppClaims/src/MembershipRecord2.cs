/*
 * Keeps a count, in one stored JSON file, of how many times a membership has been checked, and
 * derives a hashed membership number from that same file. Both public methods read the file
 * through the lazily created storage service and deserialize it into this record. IsEligibleAsync
 * then either writes a fresh record with a count of 1, raises the stored count, or returns true
 * once the count reaches three. The two private overloads are the only code that writes the file.
 */
namespace App.Claims;

using Newtonsoft.Json;

/// <summary>
/// Stored record of how often a membership has been seen.
/// </summary>
internal sealed class MembershipRecord2
{
    /// <summary>
    /// Newtonsoft.Json reads and writes these members only because of this attribute, since they
    /// are private; without it they would be left out of the saved file.
    /// </summary>
    [JsonProperty]
    private ContactMethodDetails Membership { get; set; }

    [JsonProperty]
    private int NumberOfTimes { get; set; }

    /// <summary>
    /// Set only when a fresh record is created; later increments keep the first value.
    /// </summary>
    [JsonProperty]
    private DateTime DateTime { get; set; }

    /// <summary>
    /// Get the Membership Number being used by app.
    /// </summary>
    /// <returns>Hashed Membership Number (string).</returns>
    public static async Task<string> LoadMembershipNumberAsync(Lazy<IStorageService> fileService)
    {
        var userDetails = await fileService.Value.GetStringAsync(Resources.UserDetailsFileName);

        if (string.IsNullOrEmpty(userDetails))
        {
            return null;
        }

        var whatsNewForMembership = JsonConvert.DeserializeObject<MembershipRecord2>(userDetails);

        if (whatsNewForMembership == null)
        {
            return null;
        }

        // A record with no membership gives a null long?, whose ToString returns an empty string,
        // so the check below returns null.
        long? membershipNumber = whatsNewForMembership.Membership?.MembershipNumber;

        if (string.IsNullOrEmpty(membershipNumber.ToString()))
        {
            return null;
        }

        // Hashes the decimal text of the number.
        return StringExtensions.ComputeSha256Base64(membershipNumber.ToString());
    }

    /// <summary>
    /// Returns whether the stored membership has already been counted three times; otherwise records this visit.
    /// </summary>
    /// <param name="membershipDetails">Membership details.</param>
    /// <param name="fileService">File service.</param>
    /// <returns>Bool.</returns>
    public static async Task<bool> IsEligibleAsync(ContactMethodDetails membershipDetails, Lazy<IStorageService> fileService)
    {
        var userDetails = await fileService.Value.GetStringAsync(Resources.UserDetailsFileName);

        if (string.IsNullOrEmpty(userDetails))
        {
            await SaveWhatsNewForMembership(membershipDetails, fileService);
            return false;
        }

        var whatsNewForMembership = JsonConvert.DeserializeObject<MembershipRecord2>(userDetails);

        if (whatsNewForMembership == null)
        {
            await SaveWhatsNewForMembership(membershipDetails, fileService);
            return false;
        }

        // A different membership replaces the record and restarts its count at 1. A stored record
        // with no membership skips this check and keeps its count.
        if (whatsNewForMembership.Membership != null && !whatsNewForMembership.Membership.Equals(membershipDetails))
        {
            await SaveWhatsNewForMembership(membershipDetails, fileService);
            return false;
        }

        // For example, the first call writes 1, the second and third raise it to 2 and 3, and the
        // fourth sees 3 and returns true without writing.
        if (whatsNewForMembership.NumberOfTimes >= 3)
        {
            return true;
        }
        else
        {
            await SaveWhatsNewForMembership(whatsNewForMembership, fileService);
            return false;
        }
    }

    private static async Task SaveWhatsNewForMembership(MembershipRecord2 whatsNewForMembership, Lazy<IStorageService> fileService)
    {
        // Changes the loaded record in place, so its membership and DateTime are saved unchanged.
        whatsNewForMembership.NumberOfTimes += 1;
        await fileService.Value.SaveStringAsync(Resources.UserDetailsFileName, JsonConvert.SerializeObject(whatsNewForMembership));
    }

    private static async Task SaveWhatsNewForMembership(ContactMethodDetails membershipDetails, Lazy<IStorageService> fileService)
    {
        var whatsNewForMembership = new MembershipRecord2() { NumberOfTimes = 1, Membership = membershipDetails, DateTime = DateTime.UtcNow };
        await fileService.Value.SaveStringAsync(Resources.UserDetailsFileName, JsonConvert.SerializeObject(whatsNewForMembership));
    }
}
