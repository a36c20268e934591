using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Base for modality requests.
    /// </summary>
    public abstract class ModalityBase
    {
        /// <summary>
        /// Hold the request id.
        /// </summary>
        private readonly Guid requestId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModalityBase"/> class.
        /// </summary>
        protected ModalityBase()
        {
            // A fresh identifier for every instance, so two requests never share one, even with
            // the same modality.
            requestId = Guid.NewGuid();
        }

        /// <summary>
        /// Gets the guid of this request.
        /// </summary>
        [JsonIgnore]
        public Guid RequestId
        {
            // Read-only and marked JsonIgnore, so a deserialized request gets a new identifier
            // rather than the one it was sent with.
            get => requestId;
        }

        /// <summary>
        /// Gets or sets the modalityId.
        /// </summary>
        [JsonProperty(
            PropertyName = "modalityId")]
        public int ModalityId { get; set; }

        /// <summary>
        /// Gets or sets title of order summary page.
        /// </summary>
        [JsonIgnore]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets modalityTitle of order summary page.
        /// </summary>
        public string ModalityTitle { get; set; }
    }
}
