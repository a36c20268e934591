/*
 * Creates a Refit client for the document download endpoints, built on the base class's network
 * handler chain and Refit settings.
 */
using Android.App;
using Android.Content;
using Bravavel.Mobile.MyBravavel.Core.Networking;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    internal sealed class DocumentDownloadApiFactory : ApiFactoryBase
    {
        public IDocumentDownloadApi CreateDocumentDownloadApi()
        {
            // A new client is built on every call, and nothing is cached between calls.
            return Refit.RestService.For<IDocumentDownloadApi>(this.GetNetworkHandlerChain(), this.RefitSettings);
        }
    }
}
