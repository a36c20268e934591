/*
 * Asynchronous key-value store contract with typed get and save pairs for string, bool, int and
 * DateTime, plus a delete. Every call takes an optional membership identity, null by default,
 * beside the key. Bool, int and DateTime use nullable types, so null can be saved and returned.
 */
using System;
using System.Threading.Tasks;

namespace Bravavel.Mobile.Framework.Shared.Storage.Interfaces
{
    public interface IAppLifetimeSharedKeystore
    {
        Task<string> GetStringAsync(string key, IMembershipIdentifier membership = null);

        Task SaveStringAsync(string key, string value, IMembershipIdentifier membership = null);

        Task<bool?> GetBoolAsync(string key, IMembershipIdentifier membership = null);

        Task SaveBoolAsync(string key, bool? value, IMembershipIdentifier membership = null);

        Task<int?> GetIntAsync(string key, IMembershipIdentifier membership = null);

        Task SaveIntAsync(string key, int? value, IMembershipIdentifier membership = null);

        Task<DateTime?> GetDateTimeAsync(string key, IMembershipIdentifier membership = null);

        Task SaveDateTimeAsync(string key, DateTime? value, IMembershipIdentifier membership = null);

        Task DeleteItemAsync(string key, IMembershipIdentifier membership = null);
    }
}
