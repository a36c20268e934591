/*
 * Converts flag-style SecurityPermissions between the enum and a JSON array of member names.
 * Reading combines every name that parses and skips the rest, and any token other than an array
 * gives None. Writing lists each defined flag other than None that is set in the value.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace App.Claims
{
	/// <summary>
	/// Permissions Converter from Backend to Mobile.
	/// </summary>
	internal sealed class SecurityPermissionsConverter : JsonConverter
	{
		public override System.Boolean CanConvert(System.Type objectType)
		{
			return objectType == typeof (SecurityPermissions);
		}

		public override System.Object ReadJson(JsonReader reader, System.Type objectType, System.Object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType != JsonToken.StartArray)
				return SecurityPermissions.None;

			var items = serializer.Deserialize(reader, typeof (List<System.String>)) as List<System.String>;

			if (items == null)
				return SecurityPermissions.None;

			var permissions = SecurityPermissions.None;

			foreach (var item in items)
			{
				SecurityPermissions immun;

				// Enum.TryParse also accepts numeric text and comma-separated names, so entries
				// like "2" still add bits.
				if (Enum.TryParse(item, out immun) == false)
					continue;

				permissions |= immun;
			}

			return permissions;
		}

		public override void WriteJson(JsonWriter writer, System.Object value, JsonSerializer serializer)
		{
			writer.WriteStartArray();

			try
			{
				if (value == null)
					return;

				var permissions = (SecurityPermissions) value;

				if (permissions == SecurityPermissions.None)
					return;

				// If the enum defines combined members, HasFlag matches them too, so they are
				// written beside their parts.
				foreach (var security in Enum.GetValues(typeof (SecurityPermissions)))
				{
					if ((SecurityPermissions) security == SecurityPermissions.None)
						continue;

					if (permissions.HasFlag((SecurityPermissions) security) == true)
					{
						var permission = Enum.GetName(typeof(SecurityPermissions), security);
						writer.WriteValue(permission);
					}
				}
			}
			finally
			{
				// Runs even after an early return, so null or None is written as an empty array.
				writer.WriteEndArray();
			}
		}
	}
}
