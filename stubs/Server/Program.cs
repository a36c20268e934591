// Stand-in for the app's backend and its sign-in server: a local ASP.NET program on 127.0.0.1.
// Usage: --port N (default 5080) or --urls http://127.0.0.1:PORT
using System;
using Stubs.Server;

var url = "http://127.0.0.1:5080";
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--port" && i + 1 < args.Length)
    {
        url = "http://127.0.0.1:" + int.Parse(args[++i]);
    }
    else if (args[i] == "--urls" && i + 1 < args.Length)
    {
        url = args[++i];
    }
    else if (args[i].StartsWith("--urls="))
    {
        url = args[i].Substring("--urls=".Length);
    }
    else if (args[i].StartsWith("--port="))
    {
        url = "http://127.0.0.1:" + int.Parse(args[i].Substring("--port=".Length));
    }
}

await using var host = await ServerHost.StartAsync(url);
Console.WriteLine("Server listening on " + host.BaseUrl);
await host.WaitForShutdownAsync();
