/*
 * Maps DocumentType to and from its numeric JSON form: 1 means TaxStatement, 2 means RateReview,
 * and any other value means Other, which is written as 0.
 */
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using System;

namespace App.Claims
{
	internal sealed class DocumentTypeConverter : JsonConverter
	{
		public override Boolean CanConvert(Type objectType)
		{
			return objectType == typeof(Int64);
		}

		public override System.Object ReadJson(JsonReader reader, Type objectType, System.Object existingValue, JsonSerializer serializer)
		{
			DocumentType documentType = DocumentType.Other;
			// A JSON null reads as Other, never as null.
			if(reader.Value == null)
				return documentType;

			try
			{
				// The cast works only when the reader has boxed an Int64, as it does for JSON
				// integers. A string or float token throws, and the catch returns Other.
				var value = (Int64)reader.Value;

				if (value == 1L)
					documentType = DocumentType.TaxStatement;
				else if (value == 2L)
					documentType = DocumentType.RateReview;
				else
					documentType = DocumentType.Other;

				return documentType;
			}
			catch(Exception)
			{
				return documentType;
			}
		}

		public override void WriteJson(JsonWriter writer, System.Object value, JsonSerializer serializer)
		{
			var documentType = (DocumentType)value;

			if (documentType == DocumentType.TaxStatement)
			{
				writer.WriteValue(1);
				return;
			}

			if (documentType == DocumentType.RateReview)
			{
				writer.WriteValue(2);
				return;
			}

			writer.WriteValue(0);
		}

		public DocumentTypeConverter()
		{
		}
	}
}
