namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using global::Refit;

    /// <summary>
    /// Document download api factory.
    /// </summary>
    internal sealed class DocumentDownloadApiFactory : BaseApiClient
    {
        /// <summary>
        /// Creates the document download api.
        /// </summary>
        /// <returns>The document download api.</returns>
        public IDocumentDownloadApi CreateDocumentDownloadApi()
        {
            // The HTTP client and serializer settings both come from BaseApiClient.
            var httpClient = GetHttpClient();
            // Refit builds the proxy over the given HttpClient, so every call uses its base
            // address and handlers.
            var documentDownLoadApi = RestService.For<IDocumentDownloadApi>(httpClient, Settings);

            return documentDownLoadApi;
        }
    }
}
