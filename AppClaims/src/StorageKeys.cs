/*
 * Constant storage key names, all sharing one dotted prefix.
 */
namespace App.Claims
{
    internal static class StorageKeys
    {
        public const string ExtrasKey = "mybupa.extras";
        public const string ExtrasMetadataKey = "mybupa.extras.metadata";
        public const string InboxKey = "mybupa.inbox";
        /// <summary>
        /// A format string whose {0} string.Format fills with the item's identifier, so item 42
        /// gives a key ending in inbox.item.42.
        /// </summary>
        public const string InboxItemKeyFormat = "mybupa.inbox.item.{0}";
        public const string DocumentTypesKey = "mybupa.documenttypes";
        public const string InfoMessagesKey = "mybupa.infoMessages";
        public const string CommsPrefMetadataKey = "mybupa.metadata.commsPref";
        public const string PinningKeysKey = "mybupa.pinning.keys";
    }
}
