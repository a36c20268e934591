/*
 * Carries a registration token, optional birth date and login id, serialised under the JSON names
 * shown.
 */
namespace App.Claims
{
	using System;
	using Newtonsoft.Json;

	#pragma warning disable

	internal sealed class RegistrationRequest2
	{
		[JsonProperty("token")]
		public string RegistrationToken { get; set; }

		[JsonProperty("birthDate")]
		public DateTime? DateOfBirth { get; set; }

		[JsonProperty("loginId")]
		public string LoginId { get; set; }
	}
}
