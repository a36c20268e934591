/*
 * Models a routing reply as nested JSON: routes contain legs, and each leg's distance and duration
 * share one measure type.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class RouteResponse
    {
        [JsonProperty("routes")]
        public Route[] Routes { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }

    public sealed class Route
    {
        [JsonProperty("legs")]
        public RouteLeg[] Legs { get; set; }
    }

    public sealed class RouteLeg
    {
        [JsonProperty("distance")]
        public RouteMeasure Distance { get; set; }

        [JsonProperty("duration")]
        public RouteMeasure Duration { get; set; }
    }

    public sealed class RouteMeasure
    {
        /// <summary>
        /// Bound to "text", so it carries the display text of a distance as well as of a duration.
        /// </summary>
        [JsonProperty("text")]
        public string DurationText { get; set; }
    }
}
