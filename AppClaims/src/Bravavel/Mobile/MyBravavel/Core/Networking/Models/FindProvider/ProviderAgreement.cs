/*
 * Provider agreement kinds numbered 0–7 explicitly; None is 0, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider
{
    internal enum ProviderAgreement
    {
        None = 0,
        FixedFee = 1,
        Network = 2,
        MembersFirst = 3,
        MembersFirstPlatinum = 4,
        Partners = 5,
        BravavelOwnedOpticalProvider = 6,
        MembersFirstUltimate = 7
    }
}
