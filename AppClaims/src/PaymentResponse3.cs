/*
 * Holds a payment outcome read from JSON: a success flag, status text, a list of messages, receipt
 * numbers and the account figures that follow the payment. Most fields are nullable, so a field
 * the payload omits stays null rather than taking a default.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
namespace App.Claims;

internal sealed class PaymentResponse3
{
	/// <summary>
	/// Success is a plain bool, so a missing key reads as false.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty("success")]
	public bool Success
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("status")]
	public string? Status
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// Results uses the ErrorMessage type, not ResultMessage; the array stays null when the key is
	/// absent.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty("results")]
	public ErrorMessage[] Results
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("paymentReceipt")]
	public string? PaymentReceipt
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// The new* values are nullable, so null means the payload gave no new figure, which is not the
	/// same as zero.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty("newDatePaidTo")]
	public global::System.DateTime? NewDatePaidTo
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("newMaxAmount")]
	public decimal? NewMaxAmount
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("newArrearsStatus")]
	public string? NewArrearsStatus
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("newArrearsBalance")]
	public decimal? NewArrearsBalance
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("newDirectDebitAmount")]
	public decimal? NewDirectDebitAmount
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("bossReceiptNumber")]
	public string? BossReceiptNumber
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// RejectionReason goes through NullableEnumConverter, so it is held as a nullable enum rather
	/// than as raw text.
	/// </summary>
	[global::Newtonsoft.Json.JsonProperty("rejectionReason")]
	[global::Newtonsoft.Json.JsonConverter(typeof(NullableEnumConverter))]
	public PaymentRejectionReason? RejectionReason
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
