/*
 * Serializes nullable enums as their names and reads them leniently. Any token other than a string
 * or an integer, and any text the base converter rejects, reads as null instead of throwing. A
 * null value is written as an explicit JSON null. The private nullable test drives both CanConvert
 * and ReadJson.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace App.Claims
{
    internal sealed class NullableEnumConverter : StringEnumConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Handles only T?: a plain enum, which ReadJson refuses, is left to the serializer.
            var type = IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
            return IsNullableType(objectType) && type.GetTypeInfo().IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

            // CanConvert leaves plain enums to the serializer; one given this converter by an
            // attribute is rejected here.
            if (!isNullable)
            {
                throw new JsonException($"Invalid Enum type: {enumType.GetTypeInfo().Name}");
            }

            // A JSON null, a boolean or a float such as 1.5 returns null before the base converter
            // sees it.
            if (reader.TokenType != JsonToken.String && reader.TokenType != JsonToken.Integer)
            {
                return null;
            }

            try
            {
                // Names and integers are resolved by StringEnumConverter; a string matching no
                // member, such as "Foo", throws a JsonException subtype that the catch turns into
                // null.
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Null is written out as JSON null rather than passed to the base writer.
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            base.WriteJson(writer, value, serializer);
        }

        /// <summary>
        /// True only for constructed Nullable&lt;T&gt;: int? passes, while int and string do not.
        /// </summary>
        private bool IsNullableType(Type t)
        {
            return t.GetTypeInfo().IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
