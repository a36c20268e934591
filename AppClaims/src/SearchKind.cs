namespace App.Claims
{
    /// <summary>
    /// Pharmacy provider search mode; the values match PharmacySearchScope's.
    /// </summary>
    public enum SearchKind
    {
        PharmacyNameOrNumber,
        ConfirmExit,
        RecentlyUsedProviders,
        Map = PharmacyNameOrNumber,
        GP = ConfirmExit,
        Pharmacy = RecentlyUsedProviders,
        ClaimResults = RecentlyUsedProviders,
    }
}
