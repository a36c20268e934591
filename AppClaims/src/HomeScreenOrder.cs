namespace App.Claims
{
    /// <summary>
    /// Position of a home screen item; items sort by these values.
    /// </summary>
    public enum HomeScreenOrder
    {
        FirstPosition = 1,
        DigitalHealthCard = 2,
        Three = 3,
        Claims = 4,
        Extras = 5,
        ProviderSite = 6,
        FindUs = 7,
        EPharma = 8,
        GetHealthInsightsLoyalty = 9,
    }
}
