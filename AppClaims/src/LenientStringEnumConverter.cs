/*
 * Extends StringEnumConverter so a value that cannot be read becomes null when the target is
 * nullable, while a non-nullable target still gets the original exception.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace App.Claims
{
    internal sealed class LenientStringEnumConverter : StringEnumConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                if (TypeExtensions.IsNullableType(objectType))
                {
                    return null;
                }

                // A bare throw rethrows the base converter's exception with its stack trace
                // intact.
                throw;
            }
        }
    }
}
