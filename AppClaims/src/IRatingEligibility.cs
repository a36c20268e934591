namespace App.Claims
{
    /// <summary>
    /// In-App Rating Service Interface 
    /// </summary>
    internal interface IRatingEligibility
    {
        /// <summary>
        /// Gets a value indicating whether it's a time to show in-app rating pop up.
        /// </summary>
        bool CanShowRating { get; }
    }
}
