namespace App.Claims
{
    internal static class StorageFormats
    {
        /// <summary>
        /// Round-trip format of stored dates.
        /// </summary>
        public const string DateTimeFormat = "o";
    }
}
