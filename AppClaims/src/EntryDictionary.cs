/*
 * Provides a concurrent dictionary from MembershipKey to CacheEntry, with its own Json.NET
 * converter. Writing emits a JSON array holding one object per pair, with the key's member id and
 * suffix nested under one property. The entry's id and date sit beside that property. Reading
 * loads each object, rebuilds the key and the entry, and quietly drops any object missing or
 * failing either part. TryAdd keeps the first of duplicate keys.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Claims
{
    /// <summary>
    /// Makes Json.NET use the nested converter whenever this type is serialized or deserialized,
    /// with no converter passed at the call site.
    /// </summary>
    [JsonConverter(typeof(EntryDictionary.PolicyCacheJsonConverter))]
    internal sealed class EntryDictionary : ConcurrentDictionary<MembershipKey, CacheEntry>
    {
        public EntryDictionary()
        {
        }

        private sealed class PolicyCacheJsonConverter : JsonConverter<EntryDictionary>
        {
            private const string PolicyLookupKeyName = "PolicyLookupKey";

            public override void WriteJson(JsonWriter writer, EntryDictionary value, JsonSerializer serializer)
            {
                // Keys are composite objects, not strings, so pairs are written as array elements
                // rather than as JSON property names.
                writer.WriteStartArray();
                foreach (var kvp in value)
                {
                    WriteJsonKeyValuePair(writer, kvp.Key, kvp.Value);
                }

                writer.WriteEndArray();
            }

            public override EntryDictionary ReadJson(JsonReader reader, System.Type objectType, EntryDictionary existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                // Fills a fresh dictionary when the serializer supplies none.
                if (existingValue == null)
                {
                    existingValue = new EntryDictionary();
                }

                // Tokens other than StartObject are skipped. JObject.Load consumes a whole object,
                // nested key object included, so the inner StartObject is never seen on its own.
                while (reader.Read())
                {
                    if (reader.TokenType != JsonToken.StartObject)
                    {
                        continue;
                    }

                    var value = JObject.Load(reader);
                    var policyLookupKey = ReadPolicyLookupKey(value);
                    var context = ReadPolicySequentialId(value);
                    // An object missing either its key or its entry is dropped without an error.
                    if (policyLookupKey != null && context != null)
                    {
                        // TryAdd ignores a key already present, so the first object for a key
                        // wins.
                        existingValue.TryAdd(policyLookupKey, context);
                    }
                }

                return existingValue;
            }

            private static void WriteJsonKeyValuePair(JsonWriter writer, MembershipKey key, CacheEntry value)
            {
                // Each element has the shape {"PolicyLookupKey": {member id, suffix}, sequential
                // id, expiry date}, with the inner names taken from SecureStorageConstants.
                writer.WriteStartObject();

                writer.WritePropertyName(PolicyLookupKeyName);
                writer.WriteStartObject();

                writer.WritePropertyName(SecureStorageConstants.MemberIdKeyName);
                writer.WriteValue(key.MembershipId);

                writer.WritePropertyName(SecureStorageConstants.SuffixKeyName);
                writer.WriteValue(key.Suffix);

                writer.WriteEndObject();

                writer.WritePropertyName(SecureStorageConstants.SequentialIdKeyName);
                writer.WriteValue(value.PolicyId);

                writer.WritePropertyName(SecureStorageConstants.ExpiryDateKeyName);
                writer.WriteValue(value.LastSynced);

                writer.WriteEndObject();
            }

            /// <summary>
            /// Returns null when the key property is absent, is not an object, or lacks either the
            /// member id or the suffix.
            /// </summary>
            private static MembershipKey ReadPolicyLookupKey(JObject jObject)
            {
                if (jObject == null || !jObject.ContainsKey(PolicyLookupKeyName))
                {
                    return null;
                }

                var policyLookupKeyJObject = jObject[PolicyLookupKeyName] as JObject;
                if (policyLookupKeyJObject == null || !policyLookupKeyJObject.ContainsKey(SecureStorageConstants.MemberIdKeyName) || !policyLookupKeyJObject.ContainsKey(SecureStorageConstants.SuffixKeyName))
                {
                    return null;
                }

                // A conversion that raises JsonException yields null for this element instead of
                // aborting the whole read.
                try
                {
                    var memberId = policyLookupKeyJObject.Value<long>(SecureStorageConstants.MemberIdKeyName);
                    var suffix = policyLookupKeyJObject.Value<int>(SecureStorageConstants.SuffixKeyName);

                    return new MembershipKey(memberId, suffix);
                }
                catch (JsonException)
                {
                    return null;
                }
            }

            private static CacheEntry ReadPolicySequentialId(JObject jObject)
            {
                if (!jObject.ContainsKey(SecureStorageConstants.SequentialIdKeyName)
                    || !jObject.ContainsKey(SecureStorageConstants.ExpiryDateKeyName))
                {
                    return null;
                }

                // The id is read as a string and parsed, so a value that is not a valid Guid drops
                // the entry.
                var sequentialIdValue = jObject.Value<string>(SecureStorageConstants.SequentialIdKeyName);
                var expiryDateValue = jObject.Value<System.DateTime>(SecureStorageConstants.ExpiryDateKeyName);

                if (!System.Guid.TryParse(sequentialIdValue, out var guid))
                {
                    return null;
                }

                return new CacheEntry(guid, expiryDateValue);
            }
        }
    }
}
