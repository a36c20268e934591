/*
 * Payment options numbered 0–4; Unknown is 0, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public enum PaymentOption
    {
        Unknown = 0,
        DirectDebit = 1,
        AgentBranch = 2,
        Pds = 3,
        OneOffPayment = 4
    }
}
