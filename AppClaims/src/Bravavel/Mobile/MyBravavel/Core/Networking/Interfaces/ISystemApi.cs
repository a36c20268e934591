/*
 * Declares Refit calls for system-level data: liveness checks, app configuration for a version and
 * platform, the server's clock, and metadata sets. Three of these calls carry [AnonymousHeader];
 * the clock and metadata calls do not.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface ISystemApi : IBffApiClientInterface
    {
        [Head("/api/system/isAlive")]
        [AnonymousHeader]
        Task IsAliveAsync(CancellationToken token);

        [Get("/api/system/configuration")]
        [AnonymousHeader]
        Task<CardConfiguration> GetConfigurationAsync([Query] string version, [Query] string platform, CancellationToken token);

        /// <summary>
        /// A JSON null reply yields null here, so callers must handle a missing time.
        /// </summary>
        [Get("/api/system/serverDateTime")]
        Task<DateTime?> GetServerDateTimeAsync(CancellationToken token);

        [Get("/api/system/digitalCards/isAlive")]
        [AnonymousHeader]
        Task<bool?> IsDigitalCardsAliveAsync(CancellationToken token);

        [Get("/api/system/Metadata/CommsPref")]
        Task<CodeSet[]> GetCommsPrefMetadataAsync(CancellationToken token);

        [Get("/api/system/Metadata/System")]
        Task<PinningConfiguration> GetSystemMetadataAsync(CancellationToken token);
    }
}
