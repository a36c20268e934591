// Stand-in for the app's backend and its sign-in server: a local ASP.NET program on 127.0.0.1.
using Microsoft.AspNetCore.Builder;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
app.Run();
