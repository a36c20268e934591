/*
 * Contact locator kinds numbered 0–9. This enum is not Flags, so ResidentialPostalAddressSame (3)
 * is its own value and not PostalAddress combined with ResidentialAddress.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact
{
    public enum LocatorType
    {
        Unknown = 0,
        ResidentialAddress = 1,
        PostalAddress = 2,
        ResidentialPostalAddressSame = 3,
        AlternateAddress = 4,
        PrimaryEmail = 5,
        AlternateEmail = 6,
        LandlineNumber = 7,
        MobileNumber = 8,
        AlternateNumber = 9,
    }
}
