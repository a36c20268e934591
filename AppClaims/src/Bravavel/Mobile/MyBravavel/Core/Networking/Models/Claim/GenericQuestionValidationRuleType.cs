/*
 * Validation rule kinds: Unknown is 0, Mandatory 1, Regex 2.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum GenericQuestionValidationRuleType
    {
        Unknown = 0,
        Mandatory = 1,
        Regex = 2,
    }
}
