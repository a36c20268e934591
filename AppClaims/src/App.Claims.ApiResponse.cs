/*
 * Carries a JSON reply whose data and error fields both map to ClaimItemModel, plus an inpatient
 * hint flag.
 */
using Newtonsoft.Json;

namespace App.Claims
{
	public sealed class ApiResponse
	{
		[JsonProperty(PropertyName = "data")]
		public ClaimItemModel Data { get; set; }

		[JsonProperty(PropertyName = "error")]
		public ClaimItemModel Error { get; set; }
		
		[JsonProperty(PropertyName = "isInPatientHint")]
		public bool IsInPatientHint { get; set; }
	}
}
