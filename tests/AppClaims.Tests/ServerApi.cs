using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Refit;
using Stubs.Server;

namespace AppClaims.Tests
{
    // The app's Refit interfaces against the in-process server, signed in as an account (by default the seeded member),
    // with the app's serializer: for the routes whose app callers wait at the membership gate (README, hidden strings).
    internal static class ServerApi
    {
        public static HttpClient Client(AppFixture app, Account account = null)
        {
            account ??= app.Server.Store.FindAccount(MemoryStore.TestUsername, MemoryStore.TestPassword);
            var token = app.Server.Tokens.Sign(new JObject { ["sub"] = account.Oid.ToString(), ["exp"] = DateTimeOffset.UtcNow.AddMinutes(10).ToUnixTimeSeconds() });
            var client = new HttpClient { BaseAddress = new Uri(app.Server.BaseUrl) };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client;
        }

        public static T For<T>(AppFixture app, Account account = null) => RestService.For<T>(Client(app, account), new RefitSettings { ContentSerializer = new NewtonsoftJsonContentSerializer() });
    }
}
