/*
 * Turns a JSON object into a ClaimCheck, choosing its kind by which of two property names, fetched
 * from StringTable3, the object contains. The converter is attached to the class by attribute, so
 * Newtonsoft.Json routes every ClaimCheck read through ReadJson. Conversion only goes one way,
 * because writing a ClaimCheck throws NotSupportedException.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Claims
{
    [JsonConverter(typeof(ClaimCheck.CheckTypeConverter))]
    sealed class ClaimCheck
    {
        private CheckKind checkType;
        private string id;

        public CheckKind CheckType
        {
            get { return checkType; }
            set { checkType = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public class CheckTypeConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(
                JsonReader reader,
                Type objectType,
                object existingValue,
                JsonSerializer serializer)
            {
                // A JSON null gives a null ClaimCheck straight away, before any token is loaded.
                if (reader.TokenType == JsonToken.Null)
                    return null;

                try
                {
                    // The whole token is loaded, and the cast yields null for anything other than
                    // an object, such as an array or a string, which then falls through to the
                    // final null.
                    JObject json = JToken.Load(reader) as JObject;
                    if (json != null)
                    {
                        // The primary name is checked first, so an object that has both properties
                        // becomes Primary. The Id is the value's ToString, so a number or a nested
                        // object ends up as its text form.
                        JProperty primaryProperty = json.Property(StringTable3.Get(93220));
                        if (primaryProperty != null)
                        {
                            return new ClaimCheck()
                            {
                                CheckType = CheckKind.Primary,
                                Id = primaryProperty.Value.ToString()
                            };
                        }

                        JProperty secondaryProperty = json.Property(StringTable3.Get(93234));
                        if (secondaryProperty != null)
                        {
                            return new ClaimCheck()
                            {
                                CheckType = CheckKind.Secondary,
                                Id = secondaryProperty.Value.ToString()
                            };
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while loading or reading the properties is swallowed, so
                    // malformed input returns null instead of raising an error.
                    return null;
                }

                return null;
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(ClaimCheck);
            }
        }

        public enum CheckKind
        {
            /// <summary>
            /// Secondary is 0, the default of CheckKind, so a new ClaimCheck whose kind is never
            /// set reports Secondary.
            /// </summary>
            Secondary = 0,
            Primary,
        }
    }
}
