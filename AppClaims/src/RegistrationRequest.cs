namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Registration request.
    /// </summary>
    internal sealed class RegistrationRequest
    {
        /// <summary>
        /// Gets or sets registration token.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string RegistrationToken { get; set; }

        /// <summary>
        /// Gets or sets Date of birth.
        /// </summary>
        [JsonProperty(PropertyName = "birthDate")]
        public DateTime DateOfBirth { get; set; }
    }
}
