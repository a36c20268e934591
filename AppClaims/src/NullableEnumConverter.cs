using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace App.Claims
{
    /// <summary>
    /// A string enum converter for nullable enums, where a value that is missing, of the wrong
    /// token type or unknown reads as null.
    /// </summary>
    internal sealed class NullableEnumConverter : StringEnumConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Handles both T and T? so the serializer also routes plain enums here.
            var type = IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
            return type.GetTypeInfo().IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

            // Plain enums are accepted by CanConvert but rejected here, so they must not get this
            // converter.
            if (!isNullable)
            {
                throw new JsonException($"Invalid Enum type: {enumType.GetTypeInfo().Name}");
            }

            // Tokens such as null, booleans or objects become null without calling the base
            // converter.
            if (reader.TokenType != JsonToken.String && reader.TokenType != JsonToken.Integer)
            {
                return null;
            }

            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            base.WriteJson(writer, value, serializer);
        }

        private bool IsNullableType(Type t)
        {
            return t.GetTypeInfo().IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
