/*
 * Returns a validated CardDetails model and accepts one back through UpdateValidation.
 */
namespace App.Claims
{
    public interface ICreditCardValidator
    {
        CardDetails GetValidatedCreditCardModel();

        void UpdateValidation(CardDetails model);
    }
}
