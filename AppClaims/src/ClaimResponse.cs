/*
 * Carries the result of a claim submission read from JSON: a claim reference id, an optional
 * upload batch status and the member email delivery status.
 */
using System.Diagnostics;
using Newtonsoft.Json;
namespace App.Claims;

internal sealed class ClaimResponse : global::App.Claims.IRequestTracked
{
	[global::Newtonsoft.Json.JsonProperty("claimReferenceId")]
	public string? ClaimReferenceId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("uploadResponse")]
	public UploadBatchStatus? UploadResponse
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	[global::Newtonsoft.Json.JsonProperty("memberEmailResponse")]
	public EmailDeliveryStatus MemberEmailResponse
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}

	/// <summary>
	/// JsonIgnore keeps RequestId out of the payload, so any value comes from code; if it is never
	/// set, it stays Guid.Empty.
	/// </summary>
	[global::Newtonsoft.Json.JsonIgnore]
	public global::System.Guid RequestId
	{
		[DebuggerStepThrough]
		get;
		[DebuggerStepThrough]
		set;
	}
}
