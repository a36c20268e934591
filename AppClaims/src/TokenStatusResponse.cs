/*
 * Reads a token status and a boolean response flag from JSON under the named keys.
 */
namespace App.Claims
{
	using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
	using Newtonsoft.Json;

	#pragma warning disable

	internal sealed class TokenStatusResponse
	{
		[JsonProperty("tokenStatus")]
		public TokenStatus TokenStatus { get; set; }

		[JsonProperty("response")]
		public bool Response { get; set; }
	}
}
