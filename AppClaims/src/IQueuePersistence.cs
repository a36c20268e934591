using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Persists the items of a queue.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public interface IQueuePersistence<T>
    {
        /// <summary>
        /// Gets the items asynchronous.
        /// </summary>
        /// <returns>T[].</returns>
        Task<T[]> GetItemsAsync();

        /// <summary>
        /// Saves the asynchronous.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns>Task.</returns>
        Task PersistItemsAsync(T[] items);
    }
}
