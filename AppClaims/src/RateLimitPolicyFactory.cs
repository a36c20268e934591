/*
 * Builds a Polly rate-limit policy for HTTP calls and returns it as an already completed task,
 * since creating it needs no asynchronous work.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Polly;

namespace App.Claims;

internal sealed class RateLimitPolicyFactory : IHttpPolicyFactory
{
    private static readonly TimeSpan TenSecondedPerRequest = TimeSpan.FromSeconds(1);

    public Task<IAsyncPolicy<HttpResponseMessage>> CreateAsync()
    {
        // Allows 20 executions per one-second window, with bursts of at most 10.
        var policy = Policy.RateLimitAsync(20, TenSecondedPerRequest, 10);

        return Task.FromResult<IAsyncPolicy<HttpResponseMessage>>(policy.AsAsyncPolicy<HttpResponseMessage>());
    }
}
