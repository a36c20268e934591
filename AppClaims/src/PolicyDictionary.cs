/*
 * Stores cache entries per MembershipKey in a thread-safe dictionary with a custom JSON form. The
 * nested converter writes an array of objects, each nesting the key's membership id and suffix in
 * an inner object beside the entry's session id and timestamp. Reading builds each key and entry
 * separately and drops any item where either cannot be built.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Claims
{
    /// <summary>
    /// The attribute makes Json.NET use the converter wherever this type is serialized or
    /// deserialized, including through JsonConvert.
    /// </summary>
    [JsonConverter(typeof(PolicyDictionary.PolicyDictionaryConverter))]
    internal sealed class PolicyDictionary : ConcurrentDictionary<MembershipKey, CacheEntry>
    {
        public PolicyDictionary()
            : base()
        { }

        private sealed class PolicyDictionaryConverter : JsonConverter<PolicyDictionary>
        {
            private const string PolicyLookupKeyPropertyName = "PolicyLookupKey";

            public override void WriteJson(JsonWriter jsonWriter, PolicyDictionary value, JsonSerializer serializer)
            {
                jsonWriter.WriteStartArray();
                // Enumerating a ConcurrentDictionary is allowed while other threads change it, but
                // the written array may include some of those changes and not others.
                foreach (var keyValuePair in value)
                {
                    WriteItem(jsonWriter, keyValuePair.Key, keyValuePair.Value);
                }

                jsonWriter.WriteEndArray();
            }

            public override PolicyDictionary ReadJson(JsonReader jsonReader, System.Type objectType, PolicyDictionary existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                // A null existing value is replaced by a new dictionary. Otherwise, items are
                // added to the instance passed in, keeping what it already holds.
                if (existingValue == null)
                {
                    existingValue = new PolicyDictionary();
                }

                // Reads until the end of the array. Items with missing or unreadable parts are skipped
                // rather than failing the whole load.
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == JsonToken.EndArray)
                    {
                        break;
                    }

                    // Tokens that do not start an object are passed over. JObject.Load consumes a
                    // whole object and leaves the reader on its closing token.
                    if (jsonReader.TokenType == JsonToken.StartObject)
                    {
                        JObject item = JObject.Load(jsonReader);
                        MembershipKey policyLookupKey = ReadPolicyLookupKey(item);
                        CacheEntry policySession = ReadSession(item);
                        if (policyLookupKey != null && policySession != null)
                        {
                            // TryAdd keeps the entry already present for a key, so a later item
                            // with an equal key is ignored.
                            existingValue.TryAdd(policyLookupKey, policySession);
                        }
                    }
                }

                return existingValue;
            }

            private static void WriteItem(JsonWriter jsonWriter, MembershipKey policyLookupKey, CacheEntry policySession)
            {
                jsonWriter.WriteStartObject();
                jsonWriter.WritePropertyName(ResourceStrings.GetString(59771));
                jsonWriter.WriteStartObject();
                jsonWriter.WritePropertyName(ResourceStrings.GetString(59613));
                jsonWriter.WriteValue(policyLookupKey.MembershipId);
                jsonWriter.WritePropertyName(ResourceStrings.GetString(59751));
                jsonWriter.WriteValue(policyLookupKey.Suffix);
                jsonWriter.WriteEndObject();
                jsonWriter.WritePropertyName(ResourceStrings.GetString(59651));
                jsonWriter.WriteValue(policySession.PolicyId);
                jsonWriter.WritePropertyName(ResourceStrings.GetString(59758));
                jsonWriter.WriteValue(policySession.LastSynced);
                jsonWriter.WriteEndObject();
            }

            private static MembershipKey ReadPolicyLookupKey(JObject jObject)
            {
                // Returns null when the outer property is absent, is not an object, or lacks
                // either field. For example, an inner object with only a membership id gives null.
                if (jObject == null || !jObject.ContainsKey(ResourceStrings.GetString(59890)))
                {
                    return null;
                }

                JObject token = jObject[ResourceStrings.GetString(59890)] as JObject;
                if (token == null || !token.ContainsKey(ResourceStrings.GetString(59914)) || !token.ContainsKey(ResourceStrings.GetString(59939)))
                {
                    return null;
                }

                // A value that Json.NET cannot convert and reports with a JsonException also
                // yields null instead of failing the load.
                try
                {
                    long membershipId = token.Value<long>(ResourceStrings.GetString(59914));
                    int suffix = token.Value<int>(ResourceStrings.GetString(59939));
                    return new MembershipKey(membershipId, suffix);
                }
                catch (JsonException)
                {
                    return null;
                }
            }

            private static CacheEntry ReadSession(JObject jObject)
            {
                if (!jObject.ContainsKey(ResourceStrings.GetString(59976)) || !jObject.ContainsKey(ResourceStrings.GetString(60193)))
                {
                    return null;
                }

                // Both properties must be present. A session id that Guid.TryParse rejects, such
                // as the text abc, makes the whole item be skipped.
                string guidStr = jObject.Value<string>(ResourceStrings.GetString(59976));
                System.DateTime validatedTimestamp = jObject.Value<System.DateTime>(ResourceStrings.GetString(60193));

                System.Guid guid;
                if (!System.Guid.TryParse(guidStr, out guid))
                {
                    return null;
                }

                return new CacheEntry(guid, validatedTimestamp);
            }
        }
    }
}
