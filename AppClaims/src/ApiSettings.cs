/*
 * Holds fixed service identifiers; ScopeNames lists a literal identifier first, then ClientCode
 * and ClientGuid, in that order.
 */
namespace App.Claims;

/// <summary>
/// Fixed service settings
/// </summary>
internal static class ApiSettings
{
    internal const string ClientCode = "<live-chat-account-id>";
    internal const string ClientGuid = "<app-install-id>";

    internal static readonly string[] ScopeNames = new[]
    {
        "8d02183f-227d-43de-bb5c-2f99015722b3",
        ClientCode,
        ClientGuid
    };
}
