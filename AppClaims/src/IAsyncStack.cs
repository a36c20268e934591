/*
 * Asynchronous push and pop of items of type T; both calls return a T.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    interface IAsyncStack<T>
    {
        Task<T> PopAsync();
        Task<T> PushAsync(T item);
    }
}
