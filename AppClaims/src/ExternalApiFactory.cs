namespace App.Claims
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Autofac.Features.AttributeFilters;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using global::Refit;

    /// <summary>
    /// Service API Factory.
    /// </summary>
    internal sealed class ExternalApiFactory : BaseApiClient
    {
        // No file names the handler chain for outside APIs; the plain retry chain (no session or version headers) is used.
        public ExternalApiFactory(
            Lazy<IConfigurationService> configurationService,
            [KeyFilter(RetryOutcome.Cancelled)] HttpMessageHandler handler,
            ConfigurationKeys baseUrlKey)
            : base(() => configurationService.Value.GetUriAsync(baseUrlKey), handler)
        {
        }

        public ExternalApiFactory([KeyFilter(RetryOutcome.Cancelled)] HttpMessageHandler handler, Uri baseUrl)
            : base(() => Task.FromResult(baseUrl), handler)
        {
        }

        /// <summary>
        /// Creates an api interface proxy.
        /// </summary>
        /// <typeparam name="TInterface">The api interface type.</typeparam>
        /// <returns>The api proxy.</returns>
        public TInterface CreateApi<TInterface>()
            where TInterface : IExternalApiInterface
        {
            // Each call builds a new Refit proxy over the shared base client setup.
            var httpClient = GetHttpClient();
            // The constraint limits proxies to interfaces marked as external APIs.
            var proxy = RestService.For<TInterface>(httpClient, Settings);

            return proxy;
        }
    }
}
