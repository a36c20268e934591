/*
 * Maps numeric document codes in JSON to DocumentType values and back. Code 1 is TaxStatement and
 * 2 is RateReview; every other number, a null and any value that can't be unboxed read as Other.
 * Writing reverses the mapping and emits 0 for anything else, so an unknown code such as 7 comes
 * back out as 0.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class DocumentTypeConverter : JsonConverter
    {
        /// <summary>
        /// CanConvert matches long, not DocumentType.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(long);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var documentType = DocumentType.Other;

            // A JSON null gives Other without any cast.
            if (reader.Value == null)
            {
                return documentType;
            }

            try
            {
                // Unboxing works only when the reader holds a boxed long, which is how integer
                // tokens arrive; a string "1" or a float 1.0 throws InvalidCastException, which
                // the catch turns into Other.
                var value = (long)reader.Value;

                switch (value)
                {
                    case 1:
                        documentType = DocumentType.TaxStatement;
                        break;
                    case 2:
                        documentType = DocumentType.RateReview;
                        break;
                    default:
                        documentType = DocumentType.Other;
                        break;
                }
            }
            catch (Exception)
            {
                return documentType;
            }

            return documentType;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Unboxing to DocumentType throws on null or on a value of another type; nothing here
            // catches it.
            var documentType = (DocumentType)value;

            if (documentType.Equals(DocumentType.TaxStatement))
            {
                writer.WriteValue(1);
                return;
            }

            if (documentType.Equals(DocumentType.RateReview))
            {
                writer.WriteValue(2);
                return;
            }

            // Other and any member without its own code are written as 0, which reads back as
            // Other.
            writer.WriteValue(0);
        }
    }
}
