using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Service Error model.
    /// </summary>
    internal sealed class ErrorResponse
    {
        /// <summary>
        /// Mapped from the reply's "data" object. When that key is absent or null, this stays null,
        /// so callers must null-check before reading the code or details.
        /// </summary>
        private ErrorDetail errorDataModel;

        /// <summary>
        /// Gets or sets the ErrorDataModel.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public ErrorDetail ErrorDataModel
        {
            get { return this.errorDataModel; }
            set { this.errorDataModel = value; }
        }
    }

    /// <summary>
    /// Service Error Data model.
    /// </summary>
    internal sealed class ErrorDetail
    {
        /// <summary>
        /// Kept as a string, so a code sent as text or as a number both deserialize.
        /// </summary>
        private string errorCode;

        /// <summary>
        /// Filled from the nested "error" object inside "data", giving the JSON path data.error. A
        /// reply with a code but no details leaves this null.
        /// </summary>
        private ErrorInfo errorModel;

        /// <summary>
        /// Gets or sets the ErrorCode.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }

        /// <summary>
        /// Gets or sets the ErrorModel.
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        public ErrorInfo ErrorModel
        {
            get { return this.errorModel; }
            set { this.errorModel = value; }
        }
    }

    /// <summary>
    /// Service inner Error Data model.
    /// </summary>
    internal sealed class ErrorInfo
    {
        /// <summary>
        /// Set from data.error.field; each reply names at most one field here.
        /// </summary>
        private string field;

        private string errorType;

        /// <summary>
        /// Shown to the user as the server sent it.
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// Gets or sets the Field.
        /// </summary>
        [JsonProperty(PropertyName = "field")]
        public string Field
        {
            get { return this.field; }
            set { this.field = value; }
        }

        /// <summary>
        /// Gets or sets the ErrorType.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string ErrorType
        {
            get { return this.errorType; }
            set { this.errorType = value; }
        }

        /// <summary>
        /// Gets or sets the ErrorMessage.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = value; }
        }
    }
}
