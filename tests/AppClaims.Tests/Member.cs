using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Server;

namespace AppClaims.Tests
{
    // The seeded member's requests to the server, with the app's model types as their JSON (Newtonsoft, as the app).
    internal sealed class Member : IDisposable
    {
        private readonly HttpClient client;

        public Member(ServerHost server)
        {
            var account = server.Store.FindAccount(MemoryStore.TestUsername, MemoryStore.TestPassword);
            var token = server.Tokens.Sign(new JObject { ["sub"] = account.Oid.ToString(), ["exp"] = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() });
            client = new HttpClient { BaseAddress = new Uri(server.BaseUrl), Timeout = TimeSpan.FromSeconds(30) };
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public async Task<T> SendAsync<T>(HttpMethod method, string path, object body = null)
        {
            using var request = new HttpRequestMessage(method, path);
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            using var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public void Dispose() => client.Dispose();
    }
}
