/*
 * Holds one person's listing as a Newtonsoft.Json data record, built the same way as
 * FacilityRecord: each public property wraps a private field, and its JsonProperty attribute fixes
 * the JSON key. Many keys match FacilityRecord exactly, so the two classes read those fields the
 * same way. These include iphoneSequence, personKey, locationKey, searchableNames, the code and
 * label arrays, starRating, allowVisibleRating, gaveAuthority and contained. This record adds name
 * parts, a bio and person tags, and its contact keys lack the facility prefix. No member validates
 * or derives a value.
 */
namespace App.Claims
{
    /// <summary>
    /// Sealed and internal by default. The serializer creates it with the implicit parameterless
    /// constructor and then sets each property whose key is present.
    /// </summary>
    sealed class PersonRecord
    {
        string iphoneSequence; [Newtonsoft.Json.JsonProperty("iphoneSequence")] public string IphoneSequence {
            get { return iphoneSequence; } set { iphoneSequence = value; }
        }

        string personKey; [Newtonsoft.Json.JsonProperty("personKey")] public string PersonKey {
            get { return personKey; } set { personKey = value; }
        }

        string locationKey; [Newtonsoft.Json.JsonProperty("locationKey")] public string LocationKey {
            get { return locationKey; } set { locationKey = value; }
        }

        string searchableNames; [Newtonsoft.Json.JsonProperty("searchableNames")] public string SearchableNames {
            get { return searchableNames; } set { searchableNames = value; }
        }

        /// <summary>
        /// PersonName is stored next to PersonTitle, PersonFirstname and PersonLastname, and none
        /// of them is built from the others. The full name and its parts can therefore disagree if
        /// the JSON does.
        /// </summary>
        string personName; [Newtonsoft.Json.JsonProperty("personName")] public string PersonName {
            get { return personName; } set { personName = value; }
        }

        string personTitle; [Newtonsoft.Json.JsonProperty("personTitle")] public string PersonTitle {
            get { return personTitle; } set { personTitle = value; }
        }

        string personFirstname; [Newtonsoft.Json.JsonProperty("personFirstname")] public string PersonFirstname {
            get { return personFirstname; } set { personFirstname = value; }
        }

        string personLastname; [Newtonsoft.Json.JsonProperty("personLastname")] public string PersonLastname {
            get { return personLastname; } set { personLastname = value; }
        }

        /// <summary>
        /// The code arrays and label arrays are filled separately, so their lengths and order come
        /// from the JSON alone. Each setter keeps the caller's array reference rather than a copy.
        /// </summary>
        string[] typeCodes; [Newtonsoft.Json.JsonProperty("typeCodes")] public string[] TypeCodes {
            get { return typeCodes; } set { typeCodes = value; }
        }

        string[] types; [Newtonsoft.Json.JsonProperty("types")] public string[] Types {
            get { return types; } set { types = value; }
        }

        string[] subTypeCodes; [Newtonsoft.Json.JsonProperty("subTypeCodes")] public string[] SubTypeCodes {
            get { return subTypeCodes; } set { subTypeCodes = value; }
        }

        string[] subTypes; [Newtonsoft.Json.JsonProperty("subTypes")] public string[] SubTypes {
            get { return subTypes; } set { subTypes = value; }
        }

        string[] specialityTagCodes; [Newtonsoft.Json.JsonProperty("specialityTagCodes")] public string[] SpecialityTagCodes {
            get { return specialityTagCodes; } set { specialityTagCodes = value; }
        }

        string[] specialityTags; [Newtonsoft.Json.JsonProperty("specialityTags")] public string[] SpecialityTags {
            get { return specialityTags; } set { specialityTags = value; }
        }

        string[] agreementCodes; [Newtonsoft.Json.JsonProperty("agreementCodes")] public string[] AgreementCodes {
            get { return agreementCodes; } set { agreementCodes = value; }
        }

        string[] agreements; [Newtonsoft.Json.JsonProperty("agreements")] public string[] Agreements {
            get { return agreements; } set { agreements = value; }
        }

        /// <summary>
        /// personTagCodes and personTags take the place of the facility tag arrays and follow the
        /// same pairing pattern.
        /// </summary>
        string[] personTagCodes; [Newtonsoft.Json.JsonProperty("personTagCodes")] public string[] PersonTagCodes {
            get { return personTagCodes; } set { personTagCodes = value; }
        }

        string[] personTags; [Newtonsoft.Json.JsonProperty("personTags")] public string[] PersonTags {
            get { return personTags; } set { personTags = value; }
        }

        /// <summary>
        /// A missing starRating becomes 0 with no range check, and AllowVisibleRating is never
        /// consulted here.
        /// </summary>
        int starRating; [Newtonsoft.Json.JsonProperty("starRating")] public int StarRating {
            get { return starRating; } set { starRating = value; }
        }

        bool allowVisibleRating; [Newtonsoft.Json.JsonProperty("allowVisibleRating")] public bool AllowVisibleRating {
            get { return allowVisibleRating; } set { allowVisibleRating = value; }
        }

        /// <summary>
        /// These contact keys are phone, website, email and fax, without the facility prefix. A
        /// JSON object shaped for FacilityRecord will not fill them.
        /// </summary>
        string phone; [Newtonsoft.Json.JsonProperty("phone")] public string Phone {
            get { return phone; } set { phone = value; }
        }

        string website; [Newtonsoft.Json.JsonProperty("website")] public string Website {
            get { return website; } set { website = value; }
        }

        string email; [Newtonsoft.Json.JsonProperty("email")] public string Email {
            get { return email; } set { email = value; }
        }

        string fax; [Newtonsoft.Json.JsonProperty("fax")] public string Fax {
            get { return fax; } set { fax = value; }
        }

        string bio; [Newtonsoft.Json.JsonProperty("bio")] public string Bio {
            get { return bio; } set { bio = value; }
        }

        /// <summary>
        /// A single string here, mapped from personPictureURL, whereas the facility picture key
        /// holds an array.
        /// </summary>
        string personPictureUrl; [Newtonsoft.Json.JsonProperty("personPictureURL")] public string PersonPictureUrl {
            get { return personPictureUrl; } set { personPictureUrl = value; }
        }

        /// <summary>
        /// Both flags read as false when their key is missing, so an absent value cannot be told
        /// apart from an explicit false.
        /// </summary>
        bool gaveAuthority; [Newtonsoft.Json.JsonProperty("gaveAuthority")] public bool GaveAuthority {
            get { return gaveAuthority; } set { gaveAuthority = value; }
        }

        bool contained; [Newtonsoft.Json.JsonProperty("contained")] public bool Contained {
            get { return contained; } set { contained = value; }
        }
    }
}
