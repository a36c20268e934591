/*
 * Refit client for a person's contact data: one GET reads it, PUTs replace the phone, email and
 * addresses with JSON bodies, and separate calls delete a contact and post feedback.
 */
using App.Claims;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
  public interface IContactApi : IBffApiClientInterface
  {
    /// <summary>
    /// Reads from /api/contact, while the updates below write under /api/person.
    /// </summary>
    [Get("/api/contact/{personId}")]
    Task<ContactInfo> GetAllInfoForPersonAsync(long personId, CancellationToken token);

    [Put("/api/person/{personId}/phone")]
    Task<ContactResponse> SubmitPhoneNumberRequestAsync(
      long personId,
      [Body] PhoneNumber2 request,
      CancellationToken token);

    [Put("/api/person/{personId}/email")]
    Task<ContactResponse> SubmitEmailAddressRequestAsync(
      long personId,
      [Body] EmailAddress2 request,
      CancellationToken token);

    [Put("/api/person/{personId}/addresses")]
    Task<ContactConfirmations> ChangeAddressesByPersonidAndAddressesAsync(
      long personId,
      [Body] AddressDetails addresses,
      CancellationToken token);

    /// <summary>
    /// Returns no value: success is the task completing, and a non-success status surfaces as
    /// Refit's ApiException.
    /// </summary>
    [Delete("/api/contact/{contactId}")]
    Task DeleteContactAsync(long contactId, CancellationToken token);

    [Post("/api/contact/setRating")]
    Task<OperationResult3> CreateFeedbackAsync(
      [Body] FeedbackReport request,
      CancellationToken token);
  }
}
