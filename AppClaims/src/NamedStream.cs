/*
 * Three small holders that keep values for other code: a read-only pairing of a stream with an
 * optional text label, a slot for the last card model handed in, and two settable strings.
 */
using System.IO;

namespace App.Claims
{
    public struct NamedStream
    {
        private readonly Stream data;
        private readonly string name;

        /// <summary>
        /// The name may be omitted and then stays null; a default-constructed instance has both
        /// fields null.
        /// </summary>
        public NamedStream(Stream data, string name = null)
        {
            this.data = data;
            this.name = name;
        }

        public readonly Stream Data
        {
            get
            {
                return data;
            }
        }

        public readonly string Name
        {
            get
            {
                return name;
            }
        }
    }

    internal sealed class ValidatedCardHolder : CardValidationBase
    {
        private CreditCardModel validatedModel;

        public CreditCardModel GetValidatedCreditCardModel()
        {
            return validatedModel;
        }

        /// <summary>
        /// Replaces any earlier model, so the getter returns the latest one, or null before the
        /// first call.
        /// </summary>
        public void UpdateValidation(CreditCardModel model)
        {
            validatedModel = model;
        }
    }

    internal sealed class ValuePairHolder
    {
        /// <summary>
        /// Both fields start null and change only through their setters.
        /// </summary>
        private string firstValue;
        private string secondValue;

        public string FirstValue
        {
            get
            {
                return firstValue;
            }

            set
            {
                firstValue = value;
            }
        }

        public string SecondValue
        {
            get
            {
                return secondValue;
            }

            set
            {
                secondValue = value;
            }
        }
    }
}
