/*
 * Builds, asynchronously, a Polly policy for HTTP response messages.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Polly;

namespace App.Claims
{
    internal interface IRetryPolicyFactory
    {
        Task<IAsyncPolicy<HttpResponseMessage>> CreateAsync();
    }
}
