/*
 * Declares Refit calls that read and change one person's settings, each keyed by personId in the
 * route. They cover the full communication preferences, the SMS preference through GET, PUT and
 * DELETE on one sub-route, the card preference, and a do-not-track consent.
 */
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface IPersonApi : IBffApiClientInterface
    {
        [Get("/api/person/{personId}/commPrefs")]
        Task<CommunicationPreferences> GetAllCommsPrefForPersonAsync(long personId, CancellationToken token);

        [Post("/api/person/{personId}/commPrefs")]
        Task<CommunicationPreferences> SubmitCommsPrefForPersonAsync(long personId, CommunicationPreferences request, CancellationToken token);

        [Get("/api/person/{personId}/commPrefs/sms")]
        Task<bool?> GetSmsCommsPrefForPersonAsync(long personId, CancellationToken token);

        /// <summary>
        /// The PUT and the DELETE on this route send no body, so the route alone carries the
        /// change. Both read back a nullable bool.
        /// </summary>
        [Put("/api/person/{personId}/commPrefs/sms")]
        Task<bool?> SetSmsCommsPrefForPersonAsync(long personId, CancellationToken token);

        [Delete("/api/person/{personId}/commPrefs/sms")]
        Task<bool?> RemoveSmsCommsPrefForPersonAsync(long personId, CancellationToken token);

        [Get("/api/person/{personId}/cardPreference")]
        Task<CardPreference?> GetCardPreferencesAsync(long personId, CancellationToken token);

        /// <summary>
        /// The CardPreference value fills the {cardType} segment, so the enum's text form ends up
        /// in the URL.
        /// </summary>
        [Put("/api/person/{personId}/cardPreference/{cardType}")]
        Task UpdateCardPreferencesAsync(long personId, CardPreference cardType, CancellationToken token);

        [Put("/api/person/{personId}/mobileDoNotTrack")]
        Task SetMobileDoNotTrackAsync(long personId, [Body] MarketingConsent request, CancellationToken token);
    }
}
