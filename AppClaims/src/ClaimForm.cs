using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;
using System.Linq;

namespace App.Claims
{
    /// <summary>
    /// ClaimForm.
    /// </summary>
    public sealed class ClaimForm
    {
        /// <summary>
        /// Gets or sets the formName.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the formType.
        /// </summary>
        [JsonProperty("formType")]
        [JsonConverter(
            typeof(NullableEnumConverter))]
        public ClaimFormType? FormType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a value indicating whether
        /// or not the claim form has an admission criteria.
        /// </summary>
        [JsonProperty("hasCriteria")]
        public bool HasCriteria { get; set; }

        /// <summary>
        /// Gets or sets uploadDescription.
        /// </summary>
        [JsonProperty("uploadDescription")]
        public string UploadDescription { get; set; }

        /// <summary>
        /// Gets or sets question sections.
        /// </summary>
        [JsonProperty("questionSections")]
        public GenericQuestionSection[] QuestionSections { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the form has accident
        /// Question Set.
        /// </summary>
        [JsonProperty("hasAccidentQuestionSet")]
        public bool HasAccidentQuestionSet { get; set; }

        /// <summary>
        /// Gets or sets the modality id.
        /// </summary>
        /// <value>
        /// The modality identifier.
        /// </value>
        [JsonProperty("modalityId")]
        public int ModalityId { get; set; }

        /// <summary>
        /// Gets or sets the description of the claim which
        /// contains multiple HTML strings.
        /// </summary>
        /// <value>
        /// The description HTML.
        /// </value>
        [JsonProperty("description")]
        public string DescriptionHtml { get; set; }

        /// <summary>
        /// Gets or sets the display order of the modality.
        /// </summary>
        /// <value>
        /// The display order index.
        /// </value>
        [JsonProperty("displayOrder")]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the modality is relevant
        /// for webClaims.
        /// </summary>
        /// <value>
        /// Whether the modality is a web claim.
        /// </value>
        [JsonProperty("webClaim")]
        public bool WebClaim { get; set; }

        /// <summary>
        /// Gets a value indicating whether the claim form has any
        /// questionnaire questions.
        /// </summary>
        [JsonIgnore]
        public bool HasQuestions
        {
            // Derived from QuestionSections and ignored by JSON, so the value is never sent or
            // read and always reflects the current array.
            get
            {
                // The property is read once into a local, so the null check and Any both test the
                // same array.
                var questionSections = this.QuestionSections;

                // A form whose JSON has no question sections leaves the array null, and that must
                // count as having no questions.
                if (questionSections == null)
                {
                    // Returning false here keeps Any from throwing an ArgumentNullException on a
                    // null array.
                    return false;
                }

                // Counts sections only: an empty array gives false, but a single section gives
                // true even when that section holds no questions.
                return questionSections.Any();
            }
        }
    }
}
