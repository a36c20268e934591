using System;
using System.Reflection;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace App.Claims
{
	/// <summary>
	/// Converts nullable enum values, returning null for values that cannot be read
	/// </summary>
	internal sealed class NullableEnumConverter : StringEnumConverter
	{
		public override System.Boolean CanConvert(System.Type objectType)
		{
			var type = IsNullable(objectType) == true ? System.Nullable.GetUnderlyingType(objectType) : objectType;

			// Only nullable enums: a plain enum, which ReadJson refuses, is left to the serializer.
			return IsNullable(objectType) && IntrospectionExtensions.GetTypeInfo(type).IsEnum;
		}

		/// <summary>
		/// Only nullable enum targets are accepted. A plain enum, which CanConvert leaves to the
		/// serializer, throws here when an attribute names this converter for it.
		/// </summary>
		public override System.Object ReadJson(JsonReader reader, System.Type objectType, System.Object existingValue, JsonSerializer serializer)
		{
			var nullable = IsNullable(objectType);
			var type = nullable == true ? System.Nullable.GetUnderlyingType(objectType) : objectType;

			if (nullable == false)
				throw new JsonException(ResourceStrings.GetString(86399) + IntrospectionExtensions.GetTypeInfo(type).Name);

			// Token types other than string and integer read as null instead of being passed to
			// the base converter.
			if (reader.TokenType != JsonToken.String && reader.TokenType != JsonToken.Integer)
				return null;

			try
			{
				return base.ReadJson(reader, objectType, existingValue, serializer);
			}
			catch(JsonException)
			{
				// Values the base converter rejects, such as unknown names, become null so one bad
				// field does not fail the whole payload.
				return null;
			}
		}

		public override void WriteJson(JsonWriter writer, System.Object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				// Null values are written as explicit JSON nulls.
				writer.WriteNull();
				return;
			}

			base.WriteJson(writer, value, serializer);
		}

		private System.Boolean IsNullable(Type type)
		{
			return IntrospectionExtensions.GetTypeInfo(type).IsGenericType && type.GetGenericTypeDefinition() == typeof (Nullable<>);
		}
	}
}
