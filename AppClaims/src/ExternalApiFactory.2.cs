using System;
using Bravavel.Mobile.MyBravavel.Core.Networking;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    /// <summary>
    /// Creates Refit clients for outside services through the shared handler chain and settings.
    /// </summary>
    internal sealed class ExternalApiFactory : ApiFactoryBase
    {
        /// <summary>
        /// Builds a dynamic API client.
        /// </summary>
        /// <typeparam name="TApi">Type of API interface.</typeparam>
        /// <returns>API client.</returns>
        public TApi CreateApi<TApi>()
                            where TApi : IExternalApiInterface => Refit.RestService.For<TApi>(this.GetNetworkHandlerChain(), this.RefitSettings);
    }
}
