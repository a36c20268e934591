/*
 * Holds an access verification URL and session id, each mapped from a JSON property.
 */
namespace App.Claims
{
	using Newtonsoft.Json;

	#pragma warning disable

	public sealed class AccessVerificationSession
	{
		[JsonProperty("accessVerificationUrl")]
		public string AccessVerificationURL { get; set; }

		[JsonProperty("sessionId")]
		public string SessionId { get; set; }
	}
}
