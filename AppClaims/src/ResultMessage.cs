/*
 * Holds one message from a JSON response: a code, a severity and readable text.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
namespace App.Claims;

internal sealed class ResultMessage
{
	[global::Newtonsoft.Json.JsonProperty("code")]
	public string? Code
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// Severity is read through NullableEnumConverter as the payment ResultCode enum, and it stays
	/// null when no value is given.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty("severity")]
	[global::Newtonsoft.Json.JsonConverter(typeof(NullableEnumConverter))]
	public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.ResultCode? Severity
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("message")]
	public string? Message
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
