/*
 * Customer classes numbered 0–2; Retail is 0, the default.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum CustomerClassification
    {
        Retail = 0,
        OverseasVisitor = 1,
        OverseasStudent = 2
    }
}
