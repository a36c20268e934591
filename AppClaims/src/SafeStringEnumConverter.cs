/*
 * Reads enums the same way StringEnumConverter does, but turns a serialization failure into null
 * when the target type is nullable. For a plain enum the original exception is rethrown with its
 * stack trace intact.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace App.Claims
{
	internal sealed class SafeStringEnumConverter : StringEnumConverter
	{
		public override System.Object ReadJson(JsonReader reader, Type objectType, System.Object existingValue, JsonSerializer serializer)
		{
			try
			{
				return base.ReadJson(reader, objectType, existingValue,  serializer);
			}
			catch (JsonSerializationException)
			{
				if (TypeExtensions.IsNullableType(objectType) == true)
					return null;

				throw;
			}
		}
	}
}
