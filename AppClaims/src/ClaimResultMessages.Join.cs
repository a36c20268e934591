namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

    // The result messages as the other generation's claim flows call them: message first, then title.
    internal static partial class ClaimResultMessages
    {
        public static void GetMessages(ClaimResult result, out string message, out string title) => HandleClaimRecordResultErrors(result, out message, out title);

        public static void GetTitleAndBody(ClaimResult result, out string message, out string title) => HandleClaimRecordResultErrors(result, out message, out title);
    }
}
