/*
 * A queue of T items with a retry limit, in which items can be removed by value or by Guid.
 */
using Bravavel.Mobile.MyBravavel.Core.Models;
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IRetryQueue<T>
    {
        int MaxRetries { get; }
        /// <summary>
        /// Returns a nullable TimeSpan, so a caller must handle null.
        /// </summary>
        Task<TimeSpan?> TimeToNextItemAsync();
        Task<bool> ContainsAsync(Guid id);
        Task ClearAsync();
        Task<int> CountAsync();
        Task<int> AvailableCountAsync();
        Task<T> PopAsync();
        Task<T> PeekAsync();
        Task<T> PushAsync(T item);
        Task RemoveItemAsync(T item);
        Task RemoveItemAsync(Guid id);
        /// <summary>
        /// Takes the item's Guid and an int delay, and reports the outcome as a bool.
        /// </summary>
        Task<bool> IncrementRetryAndDelayAsync(Guid id, int delay);
        Task<bool> ContainsAsync(Func<T, bool> predicate);
    }
}
