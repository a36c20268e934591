/*
 * Supplies a Polly rate-limit policy for HTTP calls, returned as an already completed task since
 * building it needs no awaiting.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Polly;

namespace App.Claims
{
    internal sealed class RateLimitPolicyProvider : IRetryPolicyFactory
    {
        private static readonly System.TimeSpan rateLimitingDuration =
            System.TimeSpan.FromSeconds(1);

        public Task<IAsyncPolicy<HttpResponseMessage>> CreateAsync()
        {
            // Allows 20 executions per second with bursts of up to 10. Polly rejects calls beyond
            // that instead of queuing them.
            return Task.FromResult(
                Policy.RateLimitAsync(
                    numberOfExecutions: 20,
                    perTimeSpan: rateLimitingDuration,
                    maxBurst: 10).AsAsyncPolicy<HttpResponseMessage>());
        }
    }
}
