// Backend routes of IFindProviderApi (provider type codes; providers of a type within a radius of a point), and the search
// index queries of IAzureFindProviderApi that stand in for the outside search service under /search (localities by
// postcode or suburb prefix, the fund's branches nearest a point). The app is pointed at /search by its AzureSearchUrl
// setting.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class ProviderRoutes
    {
        private static readonly Regex PointLiteral = new Regex(@"POINT\(\s*(-?[\d.]+)\s+(-?[\d.]+)\s*\)");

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

        private static int Top(HttpContext context) => int.TryParse(context.Request.Query["$top"], out var top) && top > 0 ? top : 50;
    }
}
