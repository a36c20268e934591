/*
 * Holds the start and end dates of a hospital stay for JSON; both are nullable, so either may be
 * missing.
 */
using System.Diagnostics;
namespace App.Claims;

internal sealed class HospitalPeriod
{
	[global::Newtonsoft.Json.JsonProperty("fromDate")]
	public global::System.DateTime? FromDate
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("toDate")]
	public global::System.DateTime? ToDate
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
