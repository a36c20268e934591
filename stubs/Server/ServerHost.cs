// Starts the server (backend routes and sign-in stand-in) on a loopback address; Program.cs and tests use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Stubs.Server.Routes;
using Stubs.Server.SignIn;

namespace Stubs.Server
{
    public sealed class ServerHost : IAsyncDisposable, IDisposable
    {
        private readonly WebApplication app;
        private readonly TextWriter log;
        private readonly List<string> requests = new List<string>();

        private ServerHost(WebApplication app, TextWriter log)
        {
            this.app = app;
            this.log = log;
        }

        public string BaseUrl { get; private set; }

        public MemoryStore Store => app.Services.GetRequiredService<MemoryStore>();

        public TokenIssuer Tokens => app.Services.GetRequiredService<TokenIssuer>();

        // "METHOD /path STATUS" for each request served so far.
        public IReadOnlyList<string> Requests
        {
            get
            {
                lock (requests)
                {
                    return requests.ToArray();
                }
            }
        }

        // Port 0 takes a free port; BaseUrl then tells which.
        public static Task<ServerHost> StartAsync(int port, TextWriter log = null) => StartAsync("http://127.0.0.1:" + port, log);

        public static async Task<ServerHost> StartAsync(string url, TextWriter log = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(new MemoryStore());
            builder.Services.AddSingleton(new TokenIssuer());

            var host = new ServerHost(builder.Build(), log ?? Console.Out);
            host.app.Use(async (context, next) =>
            {
                try
                {
                    await next();
                }
                finally
                {
                    host.Record($"{context.Request.Method} {context.Request.Path} {context.Response.StatusCode}");
                }
            });

            SignInRoutes.Map(host.app);
            SystemRoutes.Map(host.app);
            UserRoutes.Map(host.app);
            MembershipRoutes.Map(host.app);
            ProfileRoutes.Map(host.app);
            AccessVerificationRoutes.Map(host.app);
            ProviderRoutes.Map(host.app);
            DocumentRoutes.Map(host.app);
            PushRoutes.Map(host.app);
            CoverRoutes.Map(host.app);
            ExtrasRoutes.Map(host.app);
            DigitalCardRoutes.Map(host.app);
            ClaimRoutes.Map(host.app);
            PaymentRoutes.Map(host.app);
            ChatRoutes.Map(host.app);

            await host.app.StartAsync();
            host.BaseUrl = host.app.Urls.First().TrimEnd('/');
            host.Store.PublishProductSheets(host.BaseUrl);
            host.Store.PublishConnectedCarePages(host.BaseUrl);
            return host;
        }

        public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

        private void Record(string line)
        {
            lock (requests)
            {
                requests.Add(line);
                log.WriteLine("[server] " + line);
                log.Flush();
            }
        }
    }
}
