/*
 * Rule that passes only when the question's response is neither null nor empty.
 */
namespace App.Claims;

internal sealed class MandatoryRule : ValidationRule
{
    public MandatoryRule(string message) : base(message)
    {
    }

    public override bool Validate(Question question) =>
        !string.IsNullOrEmpty(question.Response);
}
