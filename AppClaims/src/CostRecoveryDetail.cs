/*
 * Holds a cost recovery description and flag for JSON; IsCostRecovery is a string, so the flag's
 * text is kept as sent.
 */
using System.Diagnostics;
namespace App.Claims;

internal sealed class CostRecoveryDetail
{
	[global::Newtonsoft.Json.JsonProperty("description")]
	public string? Description
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("isCostRecovery")]
	public string? IsCostRecovery
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
