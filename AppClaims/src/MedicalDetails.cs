/*
 * Wraps a single condition text, mapped to the JSON key condition.
 */
using System.Diagnostics;
namespace App.Claims;

internal sealed class MedicalDetails
{
	[global::Newtonsoft.Json.JsonProperty("condition")]
	public string Condition
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
