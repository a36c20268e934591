/*
 * Keeps the last card details passed to UpdateValidation and returns them unchanged; before any
 * update the getter yields the field's default.
 */
namespace App.Claims
{
    internal sealed class CardValidationState : ICreditCardValidator
    {
        private CardDetails validatedCard;

        public CardDetails GetValidatedCreditCardModel() => validatedCard;
        public void UpdateValidation(CardDetails cardDetails) => validatedCard = cardDetails;
    }
}
