/*
 * Holds three pieces of accident text that Newtonsoft reads from and writes to JSON under the keys
 * accidentType, description and otherText.
 */
using System.Diagnostics;
namespace App.Claims;

internal sealed class AccidentInformation
{
	[global::Newtonsoft.Json.JsonProperty("accidentType")]
	public string AccidentType
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("description")]
	public string Description
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("otherText")]
	public string OtherText
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
