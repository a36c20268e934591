/*
 * Adds a correlation id header to each outgoing request and sends it either straight to the inner
 * handler or through a Polly policy built asynchronously from the supplied factories. The
 * constructor only starts building the policy, and SendAsync awaits that task before every send,
 * so the policy field is set before it is read. A per-request Polly Context carries the
 * correlation id and an attempt counter. Each attempt disposes the previous attempt's response,
 * which is kept in the request properties. ApiException and HttpRequestException raised during
 * policy execution are rethrown as correlated exceptions that carry the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Polly;
using Refit;

namespace App.Claims
{
    /// <summary>
    ///     Delegating handler that adds a correlation id to requests and runs them through the configured policies.
    /// </summary>
    internal sealed class CorrelationHandler : DelegatingHandler
    {
        /// <summary>
        ///     The name of the correlation request header key within http requests.
        /// </summary>
        internal const string CorrelationHeader = "X-Correlation-Request";
        /// <summary>
        /// Key in request.Properties for the latest attempt's response, so the next attempt can
        /// dispose it.
        /// </summary>
        private const string CorrelationResponseKey = "PreviousResponse";
        /// <summary>
        /// Context key for the number of sends made so far. SendAsync sets it to 0 and
        /// ExecutePolicyAsync adds one after each send.
        /// </summary>
        private const string RetryAttemptKey = "RetryAttempt";

        /// <summary>
        ///     Completes once the policies have been configured.
        /// </summary>
        private readonly Task _multipleHttpStatusCodesPolicyTask;

        /// <summary>
        ///     A configured Polly policy for handling status codes.
        /// </summary>
        private IAsyncPolicy<HttpResponseMessage> _multipleHttpStatusCodesPolicy;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CorrelationHandler" /> class.
        /// </summary>
        /// <param name="policies">A collection of policies to determine what we retry and what to capture.</param>
        /// <param name="innerHandler">An inner handler to chain the retry handler.</param>
        public CorrelationHandler(IHttpPolicyFactory[] policies, HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            // The task is not awaited here. If a factory fails, the exception is rethrown each
            // time SendAsync awaits the faulted task, not in the constructor.
            _multipleHttpStatusCodesPolicyTask = ConfigurePoliciesAsync(policies);
        }

        /// <inheritdoc />
        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            await _multipleHttpStatusCodesPolicyTask;

            // A new Context per call gives each request its own generated CorrelationId and its
            // own counter. The "D" format writes the Guid as hyphen-separated hex digits.
            var traceContext = new Context { { RetryAttemptKey, 0 } };
            request.Headers.Add(CorrelationHeader, traceContext.CorrelationId.ToString("D"));

            HttpResponseMessage result;

            if (_multipleHttpStatusCodesPolicy is null)
            {
                JsonConvert.SerializeObject(request.Headers);

                result = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                try
                {
                    // The policy may call the lambda several times, and every call reuses the same
                    // request message.
                    result = await _multipleHttpStatusCodesPolicy.ExecuteAsync(
                        (context, token) => ExecutePolicy(request, context, token),
                        traceContext,
                        cancellationToken).ConfigureAwait(false);
                }
                catch (ApiException ex)
                {
                    // Wrapping the exception keeps the id that was sent in the header, so the
                    // failure can be matched to the request.
                    throw CorrelatedApiException.Create(ex, traceContext.CorrelationId);
                }
                catch (HttpRequestException ex)
                {
                    throw CorrelatedHttpRequestException.Create(ex, traceContext.CorrelationId);
                }
            }

            return result;
        }

        private Task<HttpResponseMessage> ExecutePolicy(
            HttpRequestMessage request,
            Context context,
            CancellationToken cancellationToken)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            return ExecutePolicyAsync(request, context, cancellationToken);
        }

        private async Task<HttpResponseMessage> ExecutePolicyAsync(
            HttpRequestMessage request,
            Context context,
            CancellationToken cancellationToken)
        {
            // Before a retry, the earlier response is removed and disposed so that only the
            // current attempt's response stays in the properties.
            if (request.Properties.TryGetValue(CorrelationResponseKey, out var previousResponse))
            {
                if (previousResponse is IDisposable disposable)
                {
                    request.Properties.Remove(CorrelationResponseKey);
                    disposable.Dispose();
                }
            }

            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

            // Kept so that a later retry can dispose it. After the last attempt, the response
            // stays here and is also returned.
            request.Properties[CorrelationResponseKey] = response;

            // Unboxes the int stored under the key. For example, after the second send the value
            // reads 2.
            var count = (int)context[RetryAttemptKey];
            context[RetryAttemptKey] = ++count;

            return response;
        }

        private async Task ConfigurePoliciesAsync(IHttpPolicyFactory[] policies)
        {
            var policyList = await BuildPoliciesAsync(policies).ConfigureAwait(false);

            // With no policies the field is null and SendAsync skips Polly. A single policy is
            // used as is. Several are wrapped, with the first array element outermost.
            switch (policyList.Count)
            {
                case 0:
                    _multipleHttpStatusCodesPolicy = null;
                    break;
                case 1:
                    _multipleHttpStatusCodesPolicy = policyList[0];
                    break;
                default:
                    _multipleHttpStatusCodesPolicy = Policy.WrapAsync(policyList.ToArray());
                    break;
            }
        }

        private async Task<IList<IAsyncPolicy<HttpResponseMessage>>> BuildPoliciesAsync(IHttpPolicyFactory[] policies)
        {
            if (policies is null || policies.Length == 0)
            {
                return new List<IAsyncPolicy<HttpResponseMessage>>();
            }

            // The factories run concurrently on the thread pool. Task.WhenAll returns their
            // results in input order, whatever order they complete in.
            var configuredPolicies = await Task.WhenAll(policies.Select(policy => Task.Run(() => policy.CreateAsync())));

            return configuredPolicies.ToList();
        }
    }
}
