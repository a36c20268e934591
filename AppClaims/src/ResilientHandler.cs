/*
 * Sends HTTP requests through a chain of Polly policies built once from retry policy factories.
 * Every send tags the request with a correlation id taken from a fresh Polly context. Every
 * attempt also counts itself in that context and disposes the response from the attempt before it.
 * Before the first send completes, it waits for the policies to be built.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Polly;
    using Polly.Wrap;
    using Refit;

    internal sealed class ResilientHandler : DelegatingHandler
    {
        internal const string CorrelationHeader = "X-Correlation-Request";
        private const string PreviousResponse = "PreviousResponse";
        private const string RetryAttempt = "RetryAttempt";
        /// <summary>
        /// Started in the constructor and awaited by every send. If a factory fails, each later
        /// send rethrows that failure.
        /// </summary>
        private readonly Task initialization;
        /// <summary>
        /// Null when no policies were produced; set once by the initialization task.
        /// </summary>
        private IAsyncPolicy<HttpResponseMessage> policy;

        public ResilientHandler(IRetryPolicyFactory[] factories, HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            initialization = InitializePoliciesAsync(factories);
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            // Ensures that policy has its final value before it is read.
            await initialization;

            // A new context per request, with the attempt counter starting at 0 under the key read
            // through StringTable3.
            var context = new Context { { StringTable3.Get(55050), 0 } };

            request.Headers.Add(
                StringTable3.Get(53816),
                context.CorrelationId.ToString());

            // Without policies the request is sent once and exceptions pass through unwrapped.
            if (policy is null)
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }

            try
            {
                // Each attempt reuses the same request object.
                return await policy
                    .ExecuteAsync(
                        (ctx, ct) => SendAttemptAsync(request, ctx, ct),
                        context,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (ApiException exception)
            {
                // Attaches the context's correlation id, the value sent in the header, to the
                // failure.
                throw ApiExceptionWithCorrelationId.Create(exception, context.CorrelationId);
            }
            catch (HttpRequestException exception)
            {
                throw RequestExceptionWithCorrelationId.Create(exception, context.CorrelationId);
            }
        }

        /// <summary>
        /// The checks throw before any await, so a bad argument fails the attempt immediately.
        /// </summary>
        private Task<HttpResponseMessage> SendAttemptAsync(HttpRequestMessage request, Context context, CancellationToken cancellationToken)
        {
            if (request is null)
            {
                throw new ArgumentNullException(StringTable3.Get(73862));
            }

            if (context is null)
            {
                throw new ArgumentNullException(StringTable3.Get(73796));
            }

            return SendAttemptCoreAsync(request, context, cancellationToken);
        }

        private async Task InitializePoliciesAsync(IRetryPolicyFactory[] factories)
        {
            var policies = await CreatePoliciesAsync(factories).ConfigureAwait(false);

            switch (policies.Count)
            {
                case 0:
                    policy = null;
                    break;
                case 1:
                    policy = policies[0];
                    break;
                default:
                    // The policies keep the order of the factories, so the first one is
                    // outermost in the wrap.
                    policy = Policy.WrapAsync(policies.ToArray());
                    break;
            }
        }

        private async Task<IList<IAsyncPolicy<HttpResponseMessage>>> CreatePoliciesAsync(IRetryPolicyFactory[] factories)
        {
            {
                // Null or empty input gives an empty list, which leaves policy null.
                if (factories is null || factories.Length == 0)
                {
                    return new List<IAsyncPolicy<HttpResponseMessage>>();
                }

                // The factories run concurrently on the thread pool; Task.WhenAll returns the
                // results in the order of the factories.
                var policies = await Task.WhenAll(factories.Select(factory => Task.Run(() => factory.CreateAsync())));

                return policies.ToList();
            }
        }

        private async Task<HttpResponseMessage> SendAttemptCoreAsync(
            HttpRequestMessage request,
            Context context,
            CancellationToken cancellationToken)
        {
            {
                // A response kept from an earlier attempt is removed and disposed before the
                // retry, so only the newest response stays open.
                if (request.Properties.TryGetValue(StringTable3.Get(54495), out var previous)
                    && previous is IDisposable disposable)
                {
                    request.Properties.Remove(StringTable3.Get(54495));
                    disposable.Dispose();
                }

                // If this send throws, nothing is stored and the counter does not advance.
                var httpResponseMessage = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                // Kept so the next attempt can dispose it; the response returned after the last
                // attempt stays in the properties.
                request.Properties[StringTable3.Get(54495)] = httpResponseMessage;

                // Counts completed sends: after the third successful send the value is 3.
                var attempt = (int)context[StringTable3.Get(55050)];
                attempt++;
                context[StringTable3.Get(55050)] = attempt;

                return httpResponseMessage;
            }
        }
    }
}
