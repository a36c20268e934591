/*
 * Records the outcome of sending an email: a delivery status and a message id, both bound to JSON
 * keys.
 */
using System.Diagnostics;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Newtonsoft.Json;
namespace App.Claims;

internal sealed class EmailDeliveryStatus
{
	/// <summary>
	/// Status is nullable and read through NullableEnumConverter; EmailMessageId is a plain long,
	/// so a missing key leaves it 0.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty("deliveryStatus")]
	[global::Newtonsoft.Json.JsonConverter(typeof(NullableEnumConverter))]
	public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.DeliveryStatus? Status
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("emailMessageId")]
	public long EmailMessageId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
