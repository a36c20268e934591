/*
 * Provides static helpers that restore claim view-model state from serialized strings, plus text,
 * validation, address and collection utilities. Each JSON setter skips an empty input,
 * deserializes with Newtonsoft.Json and assigns the result to a step interface the flow or step
 * implements. Most setters swallow JsonException, so malformed input leaves the earlier value in
 * place. The two treatment-step setters use reflection to find the flow's ITreatmentStep<T> and
 * call a generic private helper. Looked-up strings all come from StringTable3 by numeric key.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
using Newtonsoft.Json;

namespace App.Claims
{
    internal static partial class TextFormatter
    {
        /// <summary>
        /// Picks a unit by the base-1024 logarithm of the absolute size and rounds to one decimal
        /// place. For example, 1536 gives floor(log1024 1536) = 1, so 1536 / 1024 = 1.5 with
        /// units[1]; -2048 gives index 1, size 2 and sign -1, so the number is -2. The number is
        /// turned into text with the current culture's format.
        /// </summary>
        public static string FormatByteSize(long bytes)
        {
            var units = new[]
            {
                StringTable3.Get(96578),
                StringTable3.Get(96557),
                StringTable3.Get(96546),
                StringTable3.Get(96551),
                StringTable3.Get(96357),
                StringTable3.Get(96378),
                StringTable3.Get(96383),
            };

            // Handled on its own because Math.Log(0, 1024) is negative infinity, which cannot
            // become a unit index.
            if (bytes == 0)
            {
                return StringTable3.Get(96380) + units[0];
            }

            var absoluteBytes = Math.Abs(bytes);
            var unitIndex = Convert.ToInt32(Math.Floor(Math.Log(absoluteBytes, 1024)));
            var size = Math.Round(absoluteBytes / Math.Pow(1024, unitIndex), 1);

            return (Math.Sign(bytes) * size) + StringTable3.Get(96369) +
                   units[unitIndex];
        }

        /// <summary>
        /// Returns the whitespace-free text before the first '(' only when that bracket is not the
        /// first character. With no bracket, or a bracket at position 0, the original value is
        /// returned with its whitespace kept.
        /// </summary>
        public static string GetTextBeforeParenthesis(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var stripped = StringExtensions.RemoveWhitespace(value);
            var index = stripped.IndexOf('(');

            if (index > 0)
            {
                return stripped.Substring(0, index);
            }

            return value;
        }
        /// <summary>
        /// Lowercases the first character and removes whitespace from the rest only; leading
        /// whitespace stays. The value needs at least one character, because value[0] is read
        /// directly.
        /// </summary>
        public static string ToCamelCase(string value) =>
            value[0].ToString().ToLower() + StringExtensions.RemoveWhitespace(value[1..]);

        /// <summary>
        /// Picks vowelArticle when the lowercased first character equals one of the five entries in
        /// vowels, otherwise consonantArticle. The capitalize flag only chooses between the two
        /// forms of each article. A null or empty value is returned unchanged, with no article
        /// added.
        /// </summary>
        public static string PrefixWithArticle(string value, bool capitalize)
        {
            var vowels = new[]
            {
                StringTable3.Get(96375),
                StringTable3.Get(96373),
                StringTable3.Get(96300),
                StringTable3.Get(96290),
                StringTable3.Get(97181),
            };

            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var vowelArticle = capitalize ? StringTable3.Get(97168) : StringTable3.Get(97171);
            var consonantArticle = capitalize ? StringTable3.Get(96832) : StringTable3.Get(96375);
            var firstLetter = value[..1].ToLower();

            return (vowels.Contains(firstLetter) ? vowelArticle : consonantArticle) + StringTable3.Get(96838) + value;
        }

        /// <summary>
        /// The limit is strict: a 15-character value is not long and a 16-character value is.
        /// </summary>
        public static bool IsLongText(string value) =>
            !string.IsNullOrEmpty(value) && value.Length > 15;
    }
    internal static partial class ValidationExtensions
    {
        /// <summary>
        /// Lazy builds the Regex once, on the first MatchesPattern call, and every later call
        /// reuses it. By default Lazy also makes that first build thread-safe.
        /// </summary>
        private static readonly Lazy<Regex> PatternRegex = new(() => new Regex(StringTable3.Get(97329)));

        public static bool MatchesPattern(string value)
        {
            return string.IsNullOrEmpty(value) ? false : PatternRegex.Value.IsMatch(value);
        }
        public static bool ContainsDelimiter(this string value)
        {
            return string.IsNullOrEmpty(value) ? false : value.Contains(StringTable3.Get(96836));
        }

        /// <summary>
        /// If the looked-up delimiter is absent, IndexOf returns -1, so the slice starts at 0 and
        /// the whole value is kept before the replacement is removed.
        /// </summary>
        public static string GetTextAfterDelimiter(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            var index = value.IndexOf(StringTable3.Get(97566));

            return value[(index + 1)..].Replace(StringTable3.Get(97564), "");
        }

        public static bool ContainsKeyword(string value)
        {
            return string.IsNullOrEmpty(value) ? false : value.Contains(StringTable3.Get(97554));
        }

        /// <summary>
        /// Requires ContainsDelimiter to pass. It then takes the text starting at the IndexOf
        /// result, trims '*' and '/' from both ends, and accepts it only if it parses as an int
        /// from 1 to 99. For example, a parsed 0 or 100 returns false. If that IndexOf finds
        /// nothing, the whole value is parsed.
        /// </summary>
        public static bool IsValidNumberSuffix(string value)
        {
            return string.IsNullOrEmpty(value) || !ContainsDelimiter(value) ? false : int.TryParse(
                value[
                    value.IndexOf(StringTable3.Get(97552))..]
                .Trim('*', '/'),
                out var number) &&
                   number is <= 99 and > 0;
        }
    }
    internal static class AddressExtensions
    {
        public static string FormatAddress(this Address2 address)
        {
            if (address == null)
            {
                return null;
            }

            return
                $"{StringExtensions.ToPascalCase(address.AddressLine1, false)}{(string.IsNullOrWhiteSpace(address.AddressLine2) ? string.Empty : StringTable3.Get(98263) + StringExtensions.ToPascalCase(address.AddressLine2, false))}{(string.IsNullOrWhiteSpace(address.AddressLine3) ? string.Empty : StringTable3.Get(98263) + StringExtensions.ToPascalCase(address.AddressLine3, false))}{(string.IsNullOrWhiteSpace(address.Suburb) ? string.Empty : StringTable3.Get(98263) + StringExtensions.ToPascalCase(address.Suburb, false))}{(string.IsNullOrWhiteSpace(address.State) ? string.Empty : StringTable3.Get(98263) + address.State.ToUpper())}{(string.IsNullOrWhiteSpace(address.PostCode) ? string.Empty : StringTable3.Get(97801) + address.PostCode)}";
        }
    }
    internal static partial class ViewModelJsonExtensions
    {
        /// <summary>
        /// Flows that do not implement IAttachmentsStep are left unchanged.
        /// </summary>
        public static void ApplyAttachments(this IClaimFlow flow, string json)
        {
            if (flow is IAttachmentsStep attachmentsStep)
            {
                attachmentsStep.MergeAttachments(json);
            }
        }

        /// <summary>
        /// The pages are deserialized before QuestionPages is cleared, so a deserialization
        /// exception leaves the existing pages untouched. JSON that yields null leaves the
        /// collection empty. No JsonException is caught here.
        /// </summary>
        public static void SetQuestionPages(this IQuestionnaire questionnaire, string json)
        {
            var pages = JsonConvert.DeserializeObject<ObservableCollection<GenericQuestionSection>>(json);

            questionnaire.QuestionPages.Clear();

            if (pages == null)
            {
                return;
            }

            foreach (var page in pages)
            {
                questionnaire.QuestionPages.Add(page);
            }
        }

        /// <summary>
        /// Unlike SetQuestionPages, this clears first, so a deserialization exception leaves
        /// QuestionAnswers empty. Each key/value pair is added in the order the dictionary
        /// enumerates it.
        /// </summary>
        public static void SetQuestionAnswers(this IQuestionnaire questionnaire, string json)
        {
            questionnaire.QuestionAnswers.Clear();

            var answers = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);

            if (answers == null)
            {
                return;
            }

            foreach (var answer in answers)
            {
                questionnaire.QuestionAnswers.Add(answer);
            }
        }

        /// <summary>
        /// Text that bool.TryParse rejects is ignored and IsAccident keeps its value.
        /// </summary>
        public static void SetIsAccident(this IAccidentStep step, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (bool.TryParse(value, out var isAccident))
            {
                step.IsAccident = isAccident;
            }
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive and also accepts numeric text. Unparsable text
        /// leaves AccidentType unchanged.
        /// </summary>
        public static void SetAccidentType(this IAccidentStep step, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (Enum.TryParse(value, out AccidentType accidentType))
            {
                step.AccidentType = accidentType;
            }
        }

        /// <summary>
        /// The same guard-and-swallow shape repeats in the setters below: empty input or a
        /// JsonException both leave the target property as it was.
        /// </summary>
        public static void SetCurrentModality(this IClaimFlow flow, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                flow.CurrentModality = JsonConvert.DeserializeObject<ClaimForm>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetSearchMode(this IProviderSearchStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SearchMode = JsonConvert.DeserializeObject<ProviderSearchKind>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetListSearchMode(this IPharmacySearchStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SearchMode = JsonConvert.DeserializeObject<PharmacySearchScope>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetSelectedProvider(this IProviderSearchStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SelectedProvider = JsonConvert.DeserializeObject<HealthProvider>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetSearchReferringResults(this IReferringProviderStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SearchReferringResults =
                    JsonConvert.DeserializeObject<ObservableCollection<HealthProvider>>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetSearchReferringMode(this IReferringProviderStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SearchReferringMode = JsonConvert.DeserializeObject<ProviderSearchKind>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetSelectedReferringProvider(this IReferringProviderStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SelectedReferringProvider = JsonConvert.DeserializeObject<HealthProvider>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetListSelectedProvider(this IPharmacySearchStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SelectedProvider = JsonConvert.DeserializeObject<HealthProvider>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetSearchResults(this IProviderSearchStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SearchResults =
                    JsonConvert.DeserializeObject<ObservableCollection<HealthProvider>>(json);
            }
            catch (JsonException)
            {
            }
        }

        public static void SetListSearchResults(this IPharmacySearchStep step, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.SearchResults =
                    JsonConvert.DeserializeObject<ObservableCollection<HealthProvider>>(json);
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// T is the treatment type of the step, so the list is deserialized into that concrete type
        /// instead of into TreatmentBase.
        /// </summary>
        public static void SetTreatmentList<T>(this ITreatmentStep<T> step, string json)
            where T : TreatmentBase
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.TreatmentList = JsonConvert.DeserializeObject<ObservableCollection<T>>(json);
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// The JSON must hold a number or a numeric string that Newtonsoft.Json can read as a
        /// decimal.
        /// </summary>
        public static void SetTotalCost<T>(this ITreatmentStep<T> step, string json)
            where T : TreatmentBase
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.TotalCost = JsonConvert.DeserializeObject<decimal>(json);
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// The flow is passed as IClaimFlow, so the generic treatment type must be found at runtime
        /// before the helper can be called.
        /// </summary>
        public static void SetPreSelectedMember(this IClaimFlow flow, string json)
        {
            ApplyToTreatmentStep(flow, nameof(ApplyPreSelectedMemberId), json);
        }

        public static void SetPreSelectedTreatmentDate(this IClaimFlow flow, string json)
        {
            ApplyToTreatmentStep(flow, nameof(ApplyPreSelectedTreatmentDate), json);
        }

        private static void ApplyToTreatmentStep(IClaimFlow flow, string helperName, string json)
        {
            // ITreatmentStep<T> is invariant, so the helper is called with the treatment type of the
            // ITreatmentStep the flow implements. A flow with no treatment step is left as it is.
            var stepType = flow?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ITreatmentStep<>));
            // When a flow implements several closed ITreatmentStep<> interfaces, only the first
            // one returned by GetInterfaces is used.
            if (stepType != null)
            {
                // The helper is found by its name and must stay private static to match these
                // binding flags. It is closed over the step's generic argument, so the invocation
                // binds the flow to ITreatmentStep<T>.
                typeof(ViewModelJsonExtensions).GetMethod(helperName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                    .MakeGenericMethod(stepType.GetGenericArguments()).Invoke(null, new object[] { flow, json });
            }
        }

        /// <summary>
        /// Looks up the property on the static type T, not on the runtime type of target. A
        /// property declared only on a derived type is therefore not found, and the call does
        /// nothing. The property must accept a string value.
        /// </summary>
        public static void SetPropertyValue<T>(this T target, string propertyName, string value)
        {
            var property = typeof(T).GetProperty(propertyName);
            if (property == null)
            {
                return;
            }

            property.SetValue(target, value);
        }

        /// <summary>
        /// The JSON literal null sets PreSelectedMemberId to null, while empty input leaves it
        /// untouched.
        /// </summary>
        private static void ApplyPreSelectedMemberId<T>(this ITreatmentStep<T> step, string json) where T :
            TreatmentBase
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.PreSelectedMemberId = string.IsNullOrEmpty(json)
                    ? null
                    : JsonConvert.DeserializeObject<long?>(json);
            }
            catch (JsonException)
            {
            }
        }

        private static void ApplyPreSelectedTreatmentDate<T>(this ITreatmentStep<T> step, string json)
            where T : TreatmentBase
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                step.PreSelectedTreatmentDate = string.IsNullOrEmpty(json)
                    ? null
                    : JsonConvert.DeserializeObject<DateTime?>(json);
            }
            catch (JsonException)
            {
            }
        }

        /// <summary>
        /// Adds incoming items whose Id is not already in Attachments, at the position each has in
        /// the incoming list. Example: existing [B], incoming [A, B, C]. A goes in at 0, giving [A,
        /// B]; B is skipped; C goes in at 2, giving [A, B, C]. Existing items are never removed or
        /// replaced.
        /// </summary>
        private static void MergeAttachments(this IAttachmentsStep step, string json)
        {
            var items = JsonConvert.DeserializeObject<ObservableCollection<UploadItem>>(json);

            if (items == null)
            {
                return;
            }

            for (var index = 0; index < items.Count; index++)
            {
                // Compares against the live collection, so items added earlier in this loop also
                // count as existing.
                if (step.Attachments.Any(existing => existing.Id == items[index].Id))
                {
                    continue;
                }

                step.Attachments.Insert(index, items[index]);
            }
        }
    }
    internal static class CollectionExtensions2
    {
        public static bool IsEmpty(this IList list) =>
            list.Count == 0;
        public static bool IsEmpty2<T>(this IList<T> list) =>
            list.Count == 0;
        public static bool IsEmpty(this Array array) =>
            array.Length == 0;
        public static bool IsEmpty<T>(this T[] array) =>
            array.Length == 0;
        /// <summary>
        /// All items are enumerated even when action is null; in that case nothing is invoked.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action?.Invoke(item);
            }
        }
    }
    internal static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// A null value removes the key and returns the removed value, or default if the key was
        /// absent. Any other value is added or overwrites the entry and is returned. When TValue is
        /// a non-nullable value type, value is never null, so this path always adds or updates.
        /// </summary>
        public static TValue AddOrUpdateOrRemove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, TValue value) => value != null ? dictionary.AddOrUpdate(key, _ => value, (_, _) => value) : dictionary.TryRemove(key, out var removed) ? removed : default;
    }
}
