// The sign-in stand-in (OpenID Connect provider): discovery, authorize (signs in a seeded account), token
// (authorization code with PKCE, refresh token), keys and end-session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Stubs.Server.SignIn
{
    public static class SignInRoutes
    {
        public const string AuthorizePath = "/connect/authorize";
        public const string TokenPath = "/connect/token";
        public const string KeysPath = "/.well-known/jwks";
        public const string EndSessionPath = "/connect/endsession";
        private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(5);

        public static void Map(WebApplication app)
        {
            app.MapGet("/.well-known/openid-configuration", (HttpContext context) => Api.Json(Discovery(Issuer(context.Request))));
            app.MapGet(KeysPath, (TokenIssuer issuer) => Api.Json(issuer.Jwks()));
            app.MapMethods(AuthorizePath, new[] { "GET", "POST" }, AuthorizeAsync);
            app.MapPost(TokenPath, TokenAsync);
            app.MapGet(EndSessionPath, EndSession);
        }

        public static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}";

        private static JObject Discovery(string issuer) => new JObject
        {
            ["issuer"] = issuer,
            ["authorization_endpoint"] = issuer + AuthorizePath,
            ["token_endpoint"] = issuer + TokenPath,
            ["jwks_uri"] = issuer + KeysPath,
            ["end_session_endpoint"] = issuer + EndSessionPath,
            ["response_types_supported"] = new JArray("code"),
            ["response_modes_supported"] = new JArray("query"),
            ["grant_types_supported"] = new JArray("authorization_code", "refresh_token"),
            ["subject_types_supported"] = new JArray("public"),
            ["id_token_signing_alg_values_supported"] = new JArray("RS256"),
            ["code_challenge_methods_supported"] = new JArray("S256", "plain"),
            ["token_endpoint_auth_methods_supported"] = new JArray("none", "client_secret_post", "client_secret_basic"),
            ["scopes_supported"] = new JArray("openid", "offline_access", "mobileapi.readonly", "mobileapi.push"),
            ["claims_supported"] = new JArray("sub", "email", "memberNumber", "memberSuffix", "LPSIG", "sessionExpiry", "sessionIdentifier"),
        };

        private static async Task<IResult> AuthorizeAsync(HttpContext context, MemoryStore store)
        {
            var parameters = context.Request.Query.ToDictionary(p => p.Key, p => p.Value.ToString());
            if (context.Request.HasFormContentType)
            {
                foreach (var field in await context.Request.ReadFormAsync())
                {
                    parameters[field.Key] = field.Value.ToString();
                }
            }

            string Get(string name) => parameters.TryGetValue(name, out var value) && value.Length > 0 ? value : null;

            var clientId = Get("client_id");
            var redirectUri = Get("redirect_uri");
            var state = Get("state");
            // Any client_id and redirect_uri are accepted, because no client registrations are
            // kept here. An OpenID Connect provider checks both against the client's registration
            // and shows an error rather than redirecting to an address that is not registered.
            if (clientId == null || redirectUri == null)
            {
                return Html(StatusCodes.Status400BadRequest, "<h1>Sign-in error</h1><p>client_id and redirect_uri are required.</p>");
            }

            if (Get("response_type") != "code")
            {
                return Results.Redirect(WithQuery(redirectUri, ("error", "unsupported_response_type"), ("state", state)));
            }

            var username = Get("username");
            var password = Get("password");
            // The stub keeps no sign-in session of its own, so every authorize request without a
            // username or password shows the form. A provider with a live session could return a
            // code at once.
            if (username == null && password == null)
            {
                return Html(StatusCodes.Status200OK, LoginForm(parameters, Get("login_hint"), null));
            }

            string code;
            lock (store)
            {
                var account = store.FindAccount(username, password);
                if (account == null)
                {
                    code = null;
                }
                else
                {
                    code = TokenIssuer.NewHandle();
                    var now = DateTimeOffset.UtcNow;
                    store.AuthorizationCodes[code] = new SignInGrant
                    {
                        Oid = account.Oid,
                        ClientId = clientId,
                        RedirectUri = redirectUri,
                        Scope = Get("scope") ?? "openid",
                        Nonce = Get("nonce"),
                        CodeChallenge = Get("code_challenge"),
                        CodeChallengeMethod = Get("code_challenge_method") ?? "plain",
                        SessionIdentifier = Guid.NewGuid(),
                        AuthTime = now,
                        Expires = now + CodeLifetime,
                    };
                }
            }

            // Wrong details: the form again, with its error; nobody is signed in.
            return code == null
                ? Html(StatusCodes.Status200OK, LoginForm(parameters, username, "The login details are not correct."))
                : Results.Redirect(WithQuery(redirectUri, ("code", code), ("state", state)));
        }

        private static async Task<IResult> TokenAsync(HttpContext context, MemoryStore store, TokenIssuer issuer)
        {
            if (!context.Request.HasFormContentType)
            {
                return TokenError("invalid_request");
            }

            var form = await context.Request.ReadFormAsync();
            var clientId = form["client_id"].ToString();
            var authorization = context.Request.Headers.Authorization.ToString();
            // Only the client id is taken from a Basic header, and no client secret is checked
            // anywhere, although discovery lists client_secret_post and client_secret_basic. A
            // provider offering those methods verifies the secret.
            if (clientId.Length == 0 && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                var basic = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                clientId = WebUtility.UrlDecode(basic.Split(':')[0]);
            }

            SignInGrant grant;
            var grantType = form["grant_type"].ToString();
            lock (store)
            {
                if (grantType == "authorization_code")
                {
                    var code = form["code"].ToString();
                    if (!store.AuthorizationCodes.Remove(code, out grant)
                        || grant.Expires < DateTimeOffset.UtcNow
                        || grant.ClientId != clientId
                        || grant.RedirectUri != form["redirect_uri"].ToString()
                        || !VerifierMatches(grant, form["code_verifier"].ToString()))
                    {
                        return TokenError("invalid_grant");
                    }
                }
                else if (grantType == "refresh_token")
                {
                    if (!store.RefreshTokens.Remove(form["refresh_token"].ToString(), out grant) || grant.ClientId != clientId)
                    {
                        return TokenError("invalid_grant");
                    }
                }
                else
                {
                    return TokenError("unsupported_grant_type");
                }

                var account = store.FindAccount(grant.Oid);
                if (account == null)
                {
                    return TokenError("invalid_grant");
                }

                var refreshToken = TokenIssuer.NewHandle();
                store.RefreshTokens[refreshToken] = grant;
                var response = Tokens(issuer, Issuer(context.Request), account, grant, refreshToken, grantType == "authorization_code");
                context.Response.Headers.CacheControl = "no-store";
                return Api.Json(response);
            }
        }

        private static JObject Tokens(TokenIssuer issuer, string issuerName, Account account, SignInGrant grant, string refreshToken, bool withIdToken)
        {
            var now = DateTimeOffset.UtcNow;
            var expires = now + issuer.AccessTokenLifetime;
            var accessToken = issuer.Sign(new JObject
            {
                ["iss"] = issuerName,
                ["sub"] = account.Oid.ToString(),
                ["aud"] = new JArray("mobileapi", grant.ClientId),
                ["client_id"] = grant.ClientId,
                ["scope"] = grant.Scope,
                ["iat"] = now.ToUnixTimeSeconds(),
                ["nbf"] = now.ToUnixTimeSeconds(),
                ["exp"] = expires.ToUnixTimeSeconds(),
                ["email"] = account.Email,
                ["memberNumber"] = account.MembershipNumber.ToString(),
                ["memberSuffix"] = account.Suffix.ToString(),
                ["LPSIG"] = account.Oid.ToString(),
                // The app reads this as the time of the last sign-in.
                ["sessionExpiry"] = grant.AuthTime.ToUnixTimeSeconds().ToString(),
                ["sessionIdentifier"] = grant.SessionIdentifier.ToString(),
            });

            var response = new JObject
            {
                ["access_token"] = accessToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = (long)issuer.AccessTokenLifetime.TotalSeconds,
                ["refresh_token"] = refreshToken,
                ["scope"] = grant.Scope,
            };

            if (withIdToken)
            {
                var idToken = new JObject
                {
                    ["iss"] = issuerName,
                    ["sub"] = account.Oid.ToString(),
                    ["aud"] = grant.ClientId,
                    ["iat"] = now.ToUnixTimeSeconds(),
                    ["nbf"] = now.ToUnixTimeSeconds(),
                    ["exp"] = expires.ToUnixTimeSeconds(),
                    ["auth_time"] = grant.AuthTime.ToUnixTimeSeconds(),
                    ["at_hash"] = TokenIssuer.HalfHash(accessToken),
                    ["email"] = account.Email,
                };
                if (grant.Nonce != null)
                {
                    idToken["nonce"] = grant.Nonce;
                }

                response["id_token"] = issuer.Sign(idToken);
            }

            return response;
        }

        private static IResult EndSession(HttpContext context, MemoryStore store, TokenIssuer issuer)
        {
            var query = context.Request.Query;
            var hint = issuer.Read(query["id_token_hint"].ToString());
            if (hint != null && Guid.TryParse(hint.Value<string>("sub"), out var oid))
            {
                lock (store)
                {
                    foreach (var handle in store.RefreshTokens.Where(r => r.Value.Oid == oid).Select(r => r.Key).ToList())
                    {
                        store.RefreshTokens.Remove(handle);
                    }
                }
            }

            // Any post_logout_redirect_uri given is followed, with no check against a
            // registration. An OpenID Connect provider redirects only to one registered for the
            // client.
            var redirect = query["post_logout_redirect_uri"].ToString();
            return redirect.Length > 0
                ? Results.Redirect(WithQuery(redirect, ("state", query["state"].ToString())))
                : Html(StatusCodes.Status200OK, "<h1>Signed out</h1>");
        }

        private static bool VerifierMatches(SignInGrant grant, string verifier)
        {
            if (grant.CodeChallenge == null)
            {
                return true;
            }

            if (verifier.Length == 0)
            {
                return false;
            }

            var expected = grant.CodeChallengeMethod == "S256"
                ? TokenIssuer.Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)))
                : verifier;
            return expected == grant.CodeChallenge;
        }

        private static string LoginForm(Dictionary<string, string> parameters, string loginHint, string error)
        {
            var html = new StringBuilder("<!DOCTYPE html><html><head><title>Sign in</title></head><body><h1>Sign in</h1>");
            if (error != null)
            {
                html.Append("<p class=\"error\">").Append(WebUtility.HtmlEncode(error)).Append("</p>");
            }

            html.Append("<form id=\"login\" method=\"post\" action=\"").Append(AuthorizePath).Append("\">");
            foreach (var parameter in parameters.Where(p => p.Key != "username" && p.Key != "password"))
            {
                html.Append("<input type=\"hidden\" name=\"").Append(WebUtility.HtmlEncode(parameter.Key))
                    .Append("\" value=\"").Append(WebUtility.HtmlEncode(parameter.Value)).Append("\"/>");
            }

            html.Append("<label>Username <input type=\"text\" name=\"username\" value=\"").Append(WebUtility.HtmlEncode(loginHint ?? string.Empty)).Append("\"/></label>");
            html.Append("<label>Password <input type=\"password\" name=\"password\"/></label>");
            html.Append("<button type=\"submit\">Sign in</button></form></body></html>");
            return html.ToString();
        }

        private static string WithQuery(string uri, params (string Name, string Value)[] parameters)
        {
            var query = string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value)));
            return uri + (uri.Contains('?') ? "&" : "?") + query;
        }

        private static IResult TokenError(string error) =>
            Results.Content(new JObject { ["error"] = error }.ToString(), "application/json", Encoding.UTF8, StatusCodes.Status400BadRequest);

        private static IResult Html(int status, string body) => Results.Content(body, "text/html", Encoding.UTF8, status);
    }
}
