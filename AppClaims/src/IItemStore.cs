/*
 * Loads and saves a whole array of items asynchronously.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IItemStore<T>
    {
        Task<T[]> GetItemsAsync();
        Task PersistItemsAsync(T[] items);
    }
}
