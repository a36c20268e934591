/*
 * Refit client for the signed-in user's session: it logs out, creates a session tagged with a
 * correlation header, fetches memberships and several tokens, and starts and completes an access
 * verification.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using App.Claims;
using System;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  public interface IIdentityManagementApi : IBffApiClientInterface
  {
    /// <summary>
    /// A DELETE with no body; completion means a success status.
    /// </summary>
    [Delete("/api/user/logout")]
    Task LogoutAsync(CancellationToken token);

    /// <summary>
    /// sessionId goes in the X-Correlation-Session header, not the body.
    /// </summary>
    [Post("/api/user/session")]
    Task<MembershipResponse> CreateSessionAsync(
      [Body] ClientInfo request,
      [Header("X-Correlation-Session")] Guid sessionId,
      CancellationToken token);

    [Post("/api/user/blueKeySso")]
    Task<string> GetWebSsoTokenAsync(
      [Body] MembershipIdentity request,
      CancellationToken token);

    [Get("/api/user/getMemberships")]
    Task<MembershipRecord[]> GetMembershipsAsync(CancellationToken token);

    /// <summary>
    /// Serialized sends the string as JSON, so abc goes out as "abc" with the quotes.
    /// </summary>
    [Post("/api/user/initiateAccessVerification")]
    Task<AccessVerificationSession> InitiateAccessVerificationAsync(
      [Body(BodySerializationMethod.Serialized)] string returnUrl,
      CancellationToken token);

    [Post("/api/user/completeAccessVerification")]
    Task<AccessVerificationStatus> CompleteAccessVerificationAsync(
      [Body(BodySerializationMethod.Serialized)] string sessionId,
      CancellationToken token);

    /// <summary>
    /// Task&lt;string&gt; replies are returned as raw body text, with no JSON decoding.
    /// </summary>
    [Get("/api/user/getLoyaltyReferenceToken")]
    Task<string> GetLoyaltyReferenceTokenAsync(CancellationToken token);

    /// <summary>
    /// The token id hint the other version's SiblingTokenIssuer asks for (its legacy link token).
    /// </summary>
    [Post("/api/user/createTokenIdHint")]
    Task<string> CreateTokenIdHintAsync(CancellationToken token);
  }
}
