/*
 * Claim kinds numbered 0–3, with Unknown as the zero default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ClaimType
    {
        Unknown = 0,
        Extras = 1,
        Medical = 2,
        Hospital = 3
    }
}
