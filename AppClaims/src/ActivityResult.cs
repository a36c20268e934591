namespace App.Claims
{
    using Android.App;

    /// <summary>
    /// Result of an activity started for a result.
    /// </summary>
    public class ActivityResult : PayloadHolder
    {
        /// <summary>
        /// The result code and the optional string are fixed at construction, and neither can
        /// change afterwards.
        /// </summary>
        private readonly Result result;
        private readonly string uri;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityResult"/> class.
        /// </summary>
        /// <param name="result">Indicates result from the activity result.</param>
        public ActivityResult(Result result) => this.result = result;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityResult"/> class.
        /// </summary>
        /// <param name="result">Indicates result from the activity result.</param>
        /// <param name="uri">Indicates string received from the activity result.</param>
        public ActivityResult(Result result, string uri)
        {
            this.result = result;
            // When the one-argument constructor is used, Message stays null.
            this.uri = uri;
        }

        /// <summary>
        /// Gets result.
        /// </summary>
        /// <value> result.</value>
        public Result Result => this.result;

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>Indicates string received from the activity result.</value>
        public string Message => this.uri;
    }
}
