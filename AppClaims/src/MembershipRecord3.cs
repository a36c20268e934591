using System;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Data class container to hold the stored membership data with its hit count.
	/// </summary>
	internal sealed class MembershipRecord3
	{
		/// <summary>
		/// Private properties are still serialized and read back by Newtonsoft.Json because they
		/// carry JsonProperty, so they persist without public setters.
		/// </summary>
		[JsonProperty]
		private ContactMethodDetails HashValue { get; set; }

		[JsonProperty]
		private int HitCount { get; set; }

		[JsonProperty]
		private DateTime TimeStamp { get; set; }

		/// <summary>
		/// Loads the stored membership record and returns the hashed membership number.
		/// </summary>
		/// <param name="dataStore">Data store.</param>
		/// <returns>The hashed membership number, or <c>null</c> if nothing is stored.</returns>
		public static async Task<string> LoadHashedNumberAsync(Lazy<ISecureKeyStore> dataStore)
		{
			// The storage key is looked up from a resource id, and an absent or empty value means
			// no record has been stored yet.
			var notificationDeDupData = await dataStore.Value.GetStringAsync(ResourceStrings.GetString(87756));

			if (string.IsNullOrEmpty(notificationDeDupData))
			{
				return null;
			}

			// Deserialize the stored record
			var currentNotificationData = JsonConvert.DeserializeObject<MembershipRecord3>(notificationDeDupData);

			if (currentNotificationData != null)
			{
				// Hash the membership number, if its text is empty return null
				var membershipNumber = currentNotificationData.HashValue?.MembershipNumber;
				// Only the membership number's text is hashed, and empty text gives null instead
				// of the hash of an empty string.
				return string.IsNullOrEmpty(membershipNumber.ToString()) ? null : StringExtensions2.ToSha256Base64(membershipNumber.ToString());
			}

			return null;
		}

		/// <summary>
		/// Validates the incoming membership against the stored record.
		/// A missing or unreadable record, or a record of another membership, is replaced by a new record.
		/// Otherwise the hit count is checked and, below the limit, incremented.
		/// </summary>
		/// <param name="notificationHash">Incoming membership.</param>
		/// <param name="dataStore">Data store.</param>
		/// <returns><c>true</c>, if the hit count has reached its limit, <c>false</c> otherwise.</returns>
		public static async Task<bool> ValidateMembershipAsync(ContactMethodDetails notificationHash, Lazy<ISecureKeyStore> dataStore)
		{
			var notificationDeDupData = await dataStore.Value.GetStringAsync(ResourceStrings.GetString(86144));

			if (string.IsNullOrEmpty(notificationDeDupData))
			{
				await StoreAsync(notificationHash, dataStore);
				return false;
			}

			var existingNotificationData = JsonConvert.DeserializeObject<MembershipRecord3>(notificationDeDupData);

			// If the existing data is null, treat this as a new membership
			// and store it in the key store.
			if (existingNotificationData == null)
			{
				await StoreAsync(notificationHash, dataStore);
				return false;
			}

			// If the stored membership differs from the incoming one, store the new one
			if (existingNotificationData.HashValue != null && !existingNotificationData.HashValue.Equals(notificationHash))
			{
				await StoreAsync(notificationHash, dataStore);
				return false;
			}

			// The limit of hits has been reached
			if (existingNotificationData.HitCount >= 3)
			{
				// At the limit the count is left unchanged, so it never rises above 3 here.
				return true;
			}

			// Count another hit for the existing record
			await SaveAttemptAsync(existingNotificationData, dataStore);
			return false;
		}

		/// <summary>
		/// Increments the hit count and saves the record to the data store.
		/// </summary>
		/// <param name="newNotificationCacheHashObject">Stored record.</param>
		/// <param name="dataStore">Storage class.</param>
		/// <returns>Completed task.</returns>
		private static async Task SaveAttemptAsync(MembershipRecord3 newNotificationCacheHashObject, Lazy<ISecureKeyStore> dataStore)
		{
			// The record is changed in place before being serialized, so the caller's instance
			// also holds the new count.
			newNotificationCacheHashObject.HitCount += 1;
			await dataStore.Value.SaveStringAsync(ResourceStrings.GetString(86447), JsonConvert.SerializeObject(newNotificationCacheHashObject));
		}

		/// <summary>
		/// Saves a new record for the membership to the data store.
		/// </summary>
		/// <param name="notificationHash">Membership to store.</param>
		/// <param name="dataStore">Storage class.</param>
		/// <returns>Completed task.</returns>
		private static async Task StoreAsync(ContactMethodDetails notificationHash, Lazy<ISecureKeyStore> dataStore)
		{
			// Storing a membership always resets the count to 1, which also discards any count
			// kept for another membership.
			var notificationCacheHashObject = new MembershipRecord3
			{
				HitCount = 1,
				HashValue = notificationHash,
				TimeStamp = DateTime.UtcNow,
			};

			await dataStore.Value.SaveStringAsync(ResourceStrings.GetString(86536), JsonConvert.SerializeObject(notificationCacheHashObject));
		}
	}
}
