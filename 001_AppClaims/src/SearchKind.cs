namespace App.Claims
{
    /// <summary>
    /// Pharmacy provider search mode.
    /// </summary>
    public enum SearchKind
    {
        RecentlyUsedProviders,
        PharmacyNameOrNumber,
        ConfirmExit,
        Pharmacy = RecentlyUsedProviders,
        ClaimResults = RecentlyUsedProviders,
        Map = PharmacyNameOrNumber,
        GP = ConfirmExit,
    }
}
