// Backend routes of IFindProviderApi (provider type codes; providers of a type within a radius of a point) and IProviderApi
// (the claim flow's provider types, a provider by number, providers by name, postcode and claim type), and the search
// index queries of IAzureFindProviderApi that stand in for the outside search service under /search (localities by
// postcode or suburb prefix, OSHC doctors and the fund's branches nearest a point, a locality's boundary). The app is
// pointed at /search by its AzureSearchUrl setting.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class ProviderRoutes
    {
        private static readonly Regex PointLiteral = new Regex(@"POINT\(\s*(-?[\d.]+)\s+(-?[\d.]+)\s*\)");
        private static readonly Regex DistanceAtMost = new Regex(@"\)\s+le\s+([\d.]+)");
        private static readonly Regex AnyIdEquals = new Regex(@"^PostcodeIds/any\((\w+):\1 eq '([^']*)'\)$");

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/FindProvider/TypeCodes", (MemoryStore store) =>
            {
                lock (store)
                {
                    return Api.Json(store.ProviderTypes);
                }
            });
            app.MapPost("/api/FindProvider/Location", (HttpContext context, MemoryStore store) => SearchAsync(context, store, false));
            app.MapPost("/api/FindProvider/PersonAtLocation", (HttpContext context, MemoryStore store) => SearchAsync(context, store, true));
            app.MapGet("/search/postalcode/docs", FindLocalities);
            app.MapGet("/search/branches/docs", FindBranches);
            app.MapGet("/search/oshc/docs", FindOshcDoctors);
            app.MapGet("/search/suburbboundary/docs", FindBoundaries);

            app.MapGet("/api/provider/providerTypes", (HttpContext context, MemoryStore store) => SignedIn(context, store, () =>
                Api.Json(store.ClaimTypes.Where(c => store.ClaimTypeBenefits.ContainsKey(c.ModalityId)).OrderBy(c => c.DisplayOrder)
                    .Select(c => new App.Claims.CatalogItem { ItemNumber = c.ModalityId.ToString(CultureInfo.InvariantCulture), ItemDescription = c.Name }).ToArray())));
            app.MapGet("/api/provider/search", SearchByName);

            // An unknown number: no content (the app reads a null provider as none found).
            app.MapGet("/api/provider/{providerNumber}", (string providerNumber, HttpContext context, MemoryStore store) => SignedIn(context, store, () =>
                store.FindProvider(providerNumber) is App.Claims.HealthProvider provider ? Api.Json(provider) : Results.NoContent()));
        }

        /// <summary>Great-circle distance in kilometres.</summary>
        public static double DistanceKm(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
                + (Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2));
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        // Providers of the type (and sub-type, when given) within the radius (metres) of the point, nearest first, at most
        // MaxResults; the location search gives facilities only, the person search practitioners and facilities.
        private static async Task<IResult> SearchAsync(HttpContext context, MemoryStore store, bool withPeople)
        {
            var search = await Api.ReadJsonAsync<ProviderSearch>(context.Request);
            if (search?.SearchPoint == null || string.IsNullOrEmpty(search.Type) || search.Radius <= 0)
            {
                return Results.BadRequest();
            }

            var point = search.SearchPoint;
            lock (store)
            {
                var found = store.Providers
                    .Where(p => p.Category == search.Type && (string.IsNullOrEmpty(search.SubType) || p.SubType == search.SubType))
                    .Where(p => withPeople || string.IsNullOrEmpty(p.PersonName))
                    .Select(p => (Provider: p, Km: DistanceKm(point.Latitude, point.Longitude, p.Location.Latitude, p.Location.Longitude)))
                    .Where(p => p.Km * 1000 <= search.Radius)
                    .OrderBy(p => p.Km)
                    .Take(search.MaxResults > 0 ? search.MaxResults : int.MaxValue)
                    .Select(p => p.Provider);
                return Api.Json(new FacilityResponse { Results = found.ToArray() });
            }
        }

        // search=TERM* on searchFields (Postcode or LocalityName): a match of the start of a word, ignoring case; ordered by
        // LocalityName, or by score first (a match at the start of the field first) when $orderby asks for search.score();
        // at most $top.
        private static IResult FindLocalities(HttpContext context, MemoryStore store)
        {
            var query = context.Request.Query;
            var term = query["search"].ToString().TrimEnd('*').Trim();
            var field = query["searchFields"].ToString();
            if (field != "Postcode" && field != "LocalityName")
            {
                return Results.BadRequest();
            }

            lock (store)
            {
                Func<Locality, string> value = field == "Postcode" ? l => l.Postcode : l => l.LocalityName;
                var found = store.Localities.Where(l => value(l).Split(' ').Any(word => word.StartsWith(term, StringComparison.OrdinalIgnoreCase)));
                found = query["$orderby"].ToString().Contains("search.score()")
                    ? found.OrderByDescending(l => value(l).StartsWith(term, StringComparison.OrdinalIgnoreCase)).ThenBy(l => l.LocalityName)
                    : found.OrderBy(l => l.LocalityName);
                return Api.Json(new SearchIndexResponse<Locality> { Results = found.Take(Top(context)).ToList() });
            }
        }

        // $orderby=geo.distance(LocationPoint, geography'POINT(LONGITUDE LATITUDE)'): nearest first; at most $top.
        private static IResult FindBranches(HttpContext context, MemoryStore store)
        {
            var match = PointLiteral.Match(context.Request.Query["$orderby"].ToString());
            if (!match.Success)
            {
                return Results.BadRequest();
            }

            var longitude = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            var latitude = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            lock (store)
            {
                var found = store.Branches
                    .OrderBy(b => DistanceKm(latitude, longitude, b.LocationPoint.Coordinates[1], b.LocationPoint.Coordinates[0]))
                    .Take(Top(context));
                return Api.Json(new SearchIndexResponse<Branch> { Results = found.ToList() });
            }
        }

        // Providers whose name holds the name (ignoring case), at the postcode, that take claims of the type (modality).
        private static IResult SearchByName(HttpContext context, MemoryStore store)
        {
            var query = context.Request.Query;
            string name = query["name"], postcode = query["postcode"];
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(postcode) || !long.TryParse(query["modality"], out var modality))
            {
                return Results.BadRequest();
            }

            return SignedIn(context, store, () => Api.Json(store.ClaimProviders
                .Where(p => p.ProviderName.Contains(name.Trim(), StringComparison.OrdinalIgnoreCase) && p.Postcode == postcode.Trim() && p.ModalityIds?.Contains(modality) == true)
                .ToArray()));
        }

        // The doctors (the medical providers) nearest the point of $orderby=geo.distance(...); with $filter=geo.distance(...)
        // le RADIUS, only those within RADIUS kilometres (the search service's unit). At most $top.
        private static IResult FindOshcDoctors(HttpContext context, MemoryStore store)
        {
            var query = context.Request.Query;
            var point = PointLiteral.Match(query["$orderby"].ToString());
            var radius = DistanceAtMost.Match(query["$filter"].ToString());
            if (!point.Success || (query.ContainsKey("$filter") && !radius.Success))
            {
                return Results.BadRequest();
            }

            var longitude = double.Parse(point.Groups[1].Value, CultureInfo.InvariantCulture);
            var latitude = double.Parse(point.Groups[2].Value, CultureInfo.InvariantCulture);
            var within = radius.Success ? double.Parse(radius.Groups[1].Value, CultureInfo.InvariantCulture) : double.MaxValue;
            lock (store)
            {
                var found = store.Providers.Where(p => p.Category == "MedicalProvider")
                    .Select(p => (Provider: p, Km: DistanceKm(latitude, longitude, p.Location.Latitude, p.Location.Longitude)))
                    .Where(p => p.Km <= within)
                    .OrderBy(p => p.Km)
                    .Take(Top(context))
                    .Select(p => new OshcDoctor
                    {
                        Id = p.Provider.ProviderNumber, OrgName = p.Provider.FacilityName, Address1 = p.Provider.StreetAddress1, Suburb = p.Provider.Suburb,
                        StateAbbr = p.Provider.State, PostCode = p.Provider.Postcode, Phone = p.Provider.FacilityPhone, Web = p.Provider.FacilityWebsite,
                        LocationPoint = new IndexPoint { Coordinates = new[] { p.Provider.Location.Longitude, p.Provider.Location.Latitude } },
                    });
                return Api.Json(new SearchIndexResponse<OshcDoctor> { Results = found.ToList() });
            }
        }

        // $filter=PostcodeIds/any(t:t eq 'ID'): the boundary of the locality ID, a square of about 2 km around its point,
        // as base64 WKB (a polygon of one ring, longitude then latitude).
        private static IResult FindBoundaries(HttpContext context, MemoryStore store)
        {
            var match = AnyIdEquals.Match(context.Request.Query["$filter"].ToString());
            if (!match.Success)
            {
                return Results.BadRequest();
            }

            lock (store)
            {
                var found = store.Localities.Where(l => l.Id == match.Groups[2].Value).Select(l =>
                {
                    var square = new GeometryFactory().CreatePolygon(new[] { (-1, -1), (1, -1), (1, 1), (-1, 1), (-1, -1) }
                        .Select(c => new Coordinate(l.LocationPoint.Coordinates[0] + (c.Item1 * 0.01), l.LocationPoint.Coordinates[1] + (c.Item2 * 0.01))).ToArray());
                    return new SuburbBoundary { PostcodeIds = new[] { l.Id }, Shape = Convert.ToBase64String(new WKBWriter().Write(square)) };
                });
                return Api.Json(new SearchIndexResponse<SuburbBoundary> { Results = found.ToList() });
            }
        }

        private static IResult SignedIn(HttpContext context, MemoryStore store, Func<IResult> route)
        {
            if (Api.SignedIn(context) == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                return route();
            }
        }

        private static int Top(HttpContext context) => int.TryParse(context.Request.Query["$top"], out var top) && top > 0 ? top : 50;
    }
}
