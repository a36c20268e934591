/*
 * Holds two strings in a plain mutable holder; each property reads and writes its own field
 * without checks.
 */
namespace App.Claims
{
    internal sealed class CardInput
    {
        private string primaryValue;
        private string secondaryValue;
        public string PrimaryValue { get => primaryValue; set => primaryValue = value; }
        public string SecondaryValue { get => secondaryValue; set => secondaryValue = value; }
    }
}
