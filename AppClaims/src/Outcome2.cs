/*
 * Immutable success-or-failure message with optional text, built only through the static factories
 * because the constructor is private.
 */
namespace App.Claims
{
    public class Outcome2 : MessageBase
    {
        #region Fields

        private readonly bool succeeded;

        private readonly string message;

        #endregion

        #region Constructors and Destructors

        private Outcome2(
            bool
                succeeded,
            string
                message)
        {
            this.succeeded = succeeded;
            this.message = message;
        }

        #endregion

        #region Public Properties

        public bool Succeeded => this.succeeded;

        public string Message => this.message;

        #endregion

        #region Public Methods and Operators

        public static Outcome2 Success(string message)
        {
            return new Outcome2(true, message);
        }

        public static Outcome2 Failure(string message)
        {
            return new Outcome2(false, message);
        }

        /// <summary>
        /// Unknown reports Succeeded as false with a null Message, which looks the same as
        /// Failure(null); only a non-null message tells a known failure apart.
        /// </summary>
        public static Outcome2 Unknown()
        {
            return new Outcome2(false, null);
        }

        #endregion
    }
}
