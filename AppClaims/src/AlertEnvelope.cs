using Newtonsoft.Json;
namespace App.Claims
{
	/// <summary>
	/// Data class container to hold the push notification data.
	/// </summary>
	internal sealed class AlertEnvelope
	{
		/// <summary>
		/// Gets or sets notification content.
		/// </summary>
		[JsonProperty("alert")]
		public NotificationContent NotificationContent { get; set; }
	}
}
