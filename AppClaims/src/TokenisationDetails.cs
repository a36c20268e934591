/*
 * Holds what a tokenisation step returns in JSON: the URL to submit to, a secure token string and
 * a reference id; any of the three may be null.
 */
using System.Diagnostics;
namespace App.Claims;

internal sealed class TokenisationDetails
{
	[global::Newtonsoft.Json.JsonProperty("submitUrl")]
	public string? SubmitUrl
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("secureTokenString")]
	public string? SecureTokenString
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("tokenisationReferenceId")]
	public string? TokenisationReferenceId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
