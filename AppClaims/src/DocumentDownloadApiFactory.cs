/*
 * Builds Refit proxies for the document download API. It gives the base class a deferred lookup of
 * the document streaming URL from configuration, plus the HTTP handler registered under the Failed
 * retry-outcome key.
 */
namespace App.Claims
{
    using System;
    using System.Net.Http;
    using Autofac.Features.AttributeFilters;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using global::Refit;
    using MyBravavelConfigurationKeys = Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys;

    /// <summary>
    /// Document download api factory.
    /// </summary>
    internal sealed class DocumentDownloadApiFactory : BaseApiClient
    {
        /// <summary>
        /// The configuration service is resolved only when the base invokes the URL delegate, not
        /// when this factory is constructed.
        /// </summary>
        public DocumentDownloadApiFactory(
            Lazy<IConfigurationService> configurationService,
            [KeyFilter(RetryOutcome.Failed)] HttpMessageHandler handler)
            : base(() => configurationService.Value.GetUriAsync(MyBravavelConfigurationKeys.DocumentStreamingUrl), handler)
        {
        }

        /// <summary>
        /// Creates the document download api.
        /// </summary>
        /// <returns>The document download api.</returns>
        public IDocumentDownloadApi CreateDocumentDownloadApi()
        {
            var httpClient = GetHttpClient();
            // Each call wraps the base client in a new proxy that uses the shared Refit settings.
            var documentDownLoadApi = RestService.For<IDocumentDownloadApi>(httpClient, Settings);

            return documentDownLoadApi;
        }
    }
}
