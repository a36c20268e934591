/*
 * Converts a LatLng to and from one JSON string of the form "latitude,longitude". Both directions
 * use the invariant culture, so the decimal point is never a comma that would clash with the
 * separator.
 */
using Android.Gms.Maps.Model;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace App.Claims
{
    public class LatLngJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Values that are not a LatLng write nothing.
            if (!(value is LatLng latLng))
            {
                return;
            }

            writer.WriteValue(FormattableString.Invariant($"{latLng.Latitude},{latLng.Longitude}"));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null or non-string token yields the default LatLng instead of an error.
            if (!(reader.Value is string value))
            {
                return default(LatLng);
            }

            // For example, "51.5,-0.12" gives latitude 51.5 and longitude -0.12. If either part
            // fails to parse, the default LatLng is returned.
            string[] values = value.Split(',');

            if (double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double latitude) && double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double longitude))
            {
                return new LatLng(latitude, longitude);
            }

            return default(LatLng);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(LatLng);
        }
    }
}
