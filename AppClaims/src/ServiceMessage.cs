/*
 * Has the same three JSON keys as ResultMessage but is public, and its severity uses
 * ServiceResponseSeverity instead of ResultCode.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
namespace App.Claims;

public sealed class ServiceMessage
{
	[global::Newtonsoft.Json.JsonProperty(PropertyName = "code")]
	public string? Code
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// Severity converts through NullableEnumConverter and stays null if the key is absent, so any
	/// check of its level must also handle null.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty(PropertyName = "severity")]
	[global::Newtonsoft.Json.JsonConverter(typeof(NullableEnumConverter))]
	public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.ServiceResponseSeverity? Severity
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty(PropertyName = "message")]
	public string? Message
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
