/*
 * Lets derived loaders decide whether page content exists by checking for stored credentials
 * through a lazily created storage service.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;

    internal class PageLoaderBase
    {
        private readonly Lazy<IStorageService> client;

        protected PageLoaderBase(Lazy<IStorageService> client)
        {
            this.client = client;
        }

        protected async Task<bool> HasPageContentAsync()
        {
            string credentials = await this.client.Value.GetStringAsync(StorageConstant.Credentials);
            // A null or empty credential string both mean no content.
            return !string.IsNullOrEmpty(credentials);
        }
    }
}
