/*
 * Base for validation rules: stores the error message and leaves the pass test to subclasses.
 */
namespace App.Claims;

internal abstract class ValidationRule : IValidationRule
{
    private readonly string message;
    public abstract bool Validate(Question question);

    protected ValidationRule(string message)
    {
        this.message = message;
    }

    public string Message => this.message;
}
