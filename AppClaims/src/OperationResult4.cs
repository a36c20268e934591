namespace App.Claims
{
    /// <summary>
    /// Operation result
    /// </summary>
    public sealed class OperationResult4
    {
        /// <summary>
        /// Both fields stay at their defaults, false and null, until set, so a result created with
        /// new reads as a failure with no message.
        /// </summary>
        private bool isSuccess;
        private string message;

        /// <summary>
        /// Gets or sets a value indicating whether the operation succeeded
        /// </summary>
        public bool IsSuccess
        {
            get { return this.isSuccess; }
            set { this.isSuccess = value; }
        }

        /// <summary>
        /// Gets or sets the message
        /// </summary>
        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        /// <summary>
        /// Creates a successful result
        /// </summary>
        /// <param name="value">message</param>
        /// <returns>OperationResult4</returns>
        public static OperationResult4 Success(string value)
        {
            // The message is stored as given, so a null value still yields a success result whose
            // Message is null.
            return new OperationResult4
            {
                IsSuccess = true,
                Message = value
            };
        }

        /// <summary>
        /// Creates a failed result
        /// </summary>
        /// <returns>OperationResult4</returns>
        public static OperationResult4 Failure()
        {
            // A failure never carries a message, so callers cannot read a reason from it.
            return new OperationResult4
            {
                IsSuccess = false,
                Message = null
            };
        }
    }
}
