/*
 * A settings key whose value equals the constant's own name.
 */
namespace App.Claims
{
    internal static class ApplicationSettings
    {
        public const string ServiceSelection4NaturalTherapiesSeen = "ServiceSelection4NaturalTherapiesSeen";
    }
}
