/*
 * Claim form kinds numbered 0–8 explicitly; Offline is 0, so an unset field reads as Offline.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ClaimFormType
    {
        Offline = 0,
        Basic = 1,
        BasicNoReceipt = 2,
        Web = 3,
        OshcMedical = 4,
        DomesticMedical = 5,
        Pharmacy = 6,
        Other = 7,
        Generic = 8
    }
}
