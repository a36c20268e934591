namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using global::Refit;

    /// <summary>
    /// Service API Factory.
    /// </summary>
    internal sealed class ExternalApiFactory : BaseApiClient
    {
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
