/*
 * Three cover levels with implicit values: Hospital 0, OverseasHospital 1, Comprehensive 2.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum NetworkLevelOfCover
    {
        Hospital,
        OverseasHospital,
        Comprehensive
    }
}
