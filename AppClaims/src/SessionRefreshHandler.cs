/*
 * An HTTP delegating handler that stamps outgoing requests with a session identifier header,
 * resends with a forced session refresh when the server reports an invalid session, and records
 * when calls succeed. SendAsync resolves the session through the lazily created session service
 * before the first attempt. A second invalid-session failure ends in InvalidSessionException.
 * Successful responses update a last-successful-network time keyed by a GUID read from a request
 * header.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Handlers;
using Refit;

namespace App.Claims
{
    internal sealed class SessionRefreshHandler : DelegatingHandler
    {
		internal const string SessionHeaderName = "X-Correlation-Session";
		private const string ResourceOwnerAuthInvalidSession = "invalid session";
		/// <summary>
		/// Lazy, so the session service is created only on first access.
		/// </summary>
		private readonly Lazy<ISessionService> sessionPortalManager;

		public SessionRefreshHandler(Lazy<ISessionService> sessionPortalManager, HttpMessageHandler innerHandler)
			: base(innerHandler)
		{
			this.sessionPortalManager = sessionPortalManager;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// With 2, a first invalid-session failure sets retry to 1, refreshes the header and
			// resends; a second sets retry to 2, skips the refresh and leaves the loop to throw.
			const int numRetries = 2;

			await this.AddCorrelationHeaderAsync(request).ConfigureAwait(false);

			var retry = 0;
			do
			{
				try
				{
					var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

					// The response is returned whatever its status; only successful ones trigger
					// the time update.
					await this.GetValueFromResponse(response, request).ConfigureAwait(false);

					return response;
				}
				catch (ApiException exception) when (this.IsInvalidSession(exception))
				{
					retry++;
					if (retry < numRetries)
					{
						await this.AddCorrelationHeaderAsync(request, true).ConfigureAwait(false);
					}
				}
			}
			while (retry < numRetries);

			throw new InvalidSessionException(StringTable3.Get(55334));
		}

		private async Task GetValueFromResponse(HttpResponseMessage response, HttpRequestMessage request)
		{
			if (response is null || !response.IsSuccessStatusCode)
			{
				return;
			}

			await this.NetworkLoggingForManager(request);
		}

		private bool IsInvalidSession(ApiException exception)
		{
			if (exception.StatusCode == HttpStatusCode.Forbidden)
			{
				var exceptionContent = exception.Content;
				// Lowercasing makes the match case-insensitive; null content yields false.
				return exceptionContent?.ToLowerInvariant() == StringTable3.Get(54980);
			}

			return false;
		}

		private async Task AddCorrelationHeaderAsync(HttpRequestMessage request, bool forceRefresh = false)
		{
			if (IsExcludedPath(request))
			{
				return;
			}

			var correlationProperties = this.AddTokenToSessionProperties(request);

			LookupResult session;
			if (correlationProperties != null)
			{
				session = await this.sessionPortalManager.Value
					.GetSessionAsync(correlationProperties.Item1, correlationProperties.Item2, forceRefresh).ConfigureAwait(false);
			}
			else
			{
				session = await this.sessionPortalManager.Value
					.GetSessionAsync(forceRefresh).ConfigureAwait(false);
			}

			// If any condition fails the request keeps whatever header it already had.
			if (session != null
				&& session.Context is PermissionStatus2.First or PermissionStatus2.Fifth
				&& session.Identifier.HasValue)
			{
				// Removing first makes a refresh replace the value instead of adding a second one.
				request.Headers.Remove(StringTable3.Get(55728));
				request.Headers.Add(
					StringTable3.Get(55728),
					session.Identifier.Value.ToString());
			}
		}

		private static bool IsExcludedPath(HttpRequestMessage request)
		{
			var path = request.RequestUri?.AbsolutePath ?? string.Empty;
			// A missing URI gives an empty path, which matches only if a listed endpoint is empty.
			return ApiEndpoints.AllPaths.Any(endpoint => path.EndsWith(endpoint));
		}

		private async Task NetworkLoggingForManager(HttpRequestMessage request)
		{
			var path = request.RequestUri?.AbsolutePath ?? string.Empty;
			if (path.EndsWith(StringTable3.Get(56025)))
			{
				return;
			}

			if (!request.Headers.TryGetValues(StringTable3.Get(55983), out var headers))
			{
				return;
			}

			// Only the first header value is used; a non-GUID value skips the update.
			if (!Guid.TryParse(headers.FirstOrDefault(), out var correlationId))
			{
				return;
			}

			await this.sessionPortalManager.Value.UpdateLastSuccessfulNetworkTimeAsync(
				correlationId,
				DateTime.UtcNow);
		}

		/// <summary>
		/// Returns null unless both properties exist and parse; for example id "42" with token
		/// "abc" gives null, so the parameterless session lookup is used.
		/// </summary>
		private Tuple<long, int> AddTokenToSessionProperties(HttpRequestMessage request)
		{
			long? id = default;
			int? token = default;

			if (request.Properties.TryGetValue(StringTable3.Get(54907), out var correlationIdValue))
			{
				if (long.TryParse(correlationIdValue.ToString(), out var parsedId))
				{
					id = parsedId;
				}
			}

			if (request.Properties.TryGetValue(StringTable3.Get(54847), out var correlationTokenValue))
			{
				if (int.TryParse(correlationTokenValue.ToString(), out var parsedToken))
				{
					token = parsedToken;
				}
			}

			if (id.HasValue && token.HasValue)
			{
				return new Tuple<long, int>(id.Value, token.Value);
			}

			return null;
		}
	}
}
