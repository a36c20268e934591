/*
 * Service kinds numbered 0–6; Hospital is 0, so an unset field reads as Hospital.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ServiceType
    {
        Hospital = 0,
        Hospitaloverseas = 1,
        Extras = 2,
        Pharmacy = 3,
        Ambulance = 4,
        Servicegroup = 5,
        ServiceSelectionCode = 6
    }
}
