namespace App.Claims
{
    using System.Threading.Tasks;

    /// <summary>
    /// The other version's call to open the card inside the app: the running service always shows
    /// the card inside the app, through <see cref="IDigitalCardService.OpenDigitalCardAsync"/>.
    /// </summary>
    internal static class DigitalCardServiceForms
    {
        public static Task OpenInAppDigitalCard(this IDigitalCardService digitalCardService)
            => digitalCardService.OpenDigitalCardAsync(false, false);
    }
}
