using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Generic question validation rule.
	/// </summary>
	public sealed class ValidationRule2
	{
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		[JsonProperty("type")]
		[JsonConverter(typeof(NullableEnumConverter))]
		public GenericQuestionValidationRuleType? RuleType { get; set; }

		/// <summary>
		/// Gets or sets the error message.
		/// </summary>
		/// <value>The error message.</value>
		[JsonProperty("errorMessage")]
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Gets or sets the validation regex.
		/// </summary>
		/// <value>The validation regex.</value>
		[JsonProperty("regex")]
		public string Regex { get; set; }
	}
}
