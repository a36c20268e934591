namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    using System.Collections.Generic;
    using App.Claims;
    using Newtonsoft.Json;

    /// <summary>
    /// Claim request for Health Service Claim.
    /// </summary>
    public sealed class GenericClaimRequest : ModalityBase
    {
        /// <summary>
        /// Gets or sets the logged in member sub duffix.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInSuffix")]
        public int LoggedInSuffix { get; set; }

        /// <summary>
        /// Gets or sets the user email address where the notification should go if opted for 'Email' as notification preferences.
        /// </summary>
        [JsonProperty(PropertyName = "contactEmailAddress")]
        public string ContactEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the bank account details of the member making the claim if opted for 'CBA' for notification preference
        /// </summary>
        [JsonProperty(PropertyName = "bankAccount")]
        public BankAccountDetails BankAccount { get; set; }

        /// <summary>
        /// Gets or sets the accident answers.
        /// </summary>
        [JsonProperty(PropertyName = "accidentAnswers")]
        public AccidentDetails AccidentAnswers { get; set; }

        /// <summary>
        /// Gets or sets the Generic Answers.
        /// </summary>
        [JsonProperty(PropertyName = "answersSections")]
        public List<SectionAnswers> AnswersSections { get; set; }

        /// <summary>
        /// Gets or sets the answers file list.
        /// </summary>
        /// <value>
        /// The answers file list.
        /// </value>
        [JsonIgnore]
        public IList<UploadItem> PostedFiles { get; set; }

        /// <summary>
        /// Gets or sets the question sections containing details of QuestionType, PreReq conditions and Validations.
        /// </summary>
        /// <value>
        /// The sections list as retrieved from the Claim Question API.
        /// </value>
        [JsonIgnore]
        public IList<GenericQuestionSection> QuestionSections { get; set; }
    }
}
