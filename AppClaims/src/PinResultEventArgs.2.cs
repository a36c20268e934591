namespace App.Claims
{
    using System;

    /// <summary>
    /// PinResultEventArgs which details the result and why it failed
    /// Success - was the PIN operation successful
    /// Message - provided on failure to give details on why it failed
    /// </summary>
    public sealed class PinResultEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly fields set only in the constructor, so a handler cannot alter the outcome
        /// another subscriber of the same event sees.
        /// </summary>
        private readonly bool success;
        private readonly string message;
        private readonly PinKind pinKind;

        /// <summary>
        /// Initializes a new instance of the <see cref="PinResultEventArgs"/> class.
        /// </summary>
        /// <param name="success">Init for pass or fail on Pin change</param>
        /// <param name="message">Message provided on error</param>
        /// <param name="pintype">Pin Type whether you can change PIN or Verify</param>
        public PinResultEventArgs(bool success, string message, PinKind pintype)
        {
            this.success = success;
            // Stored as given with no null check, so Message may be null, notably when Success is
            // true.
            this.message = message;
            // The constructor parameter is named pintype but exposed as PinType, backed by
            // pinKind.
            this.pinKind = pintype;
        }

        /// <summary>
        /// Gets a value indicating whether success of Pin change
        /// </summary>
        public bool Success => this.success;

        /// <summary>
        /// Gets error message on Failure
        /// </summary>
        public string Message => this.message;

        /// <summary>
        /// Gets a value indicating the Pintype to perform the operation
        /// </summary>
        public PinKind PinType => this.pinKind;
    }
}
