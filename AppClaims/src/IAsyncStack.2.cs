using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Stores items to pop and push.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    internal interface IAsyncStack<T>
    {
        /// <summary>
        /// Pops from queue.
        /// </summary>
        /// <returns>T.</returns>
        Task<T> PopAsync();

        /// <summary>
        /// Pushes the specified item into queue.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Data.</returns>
        Task<T> PushAsync(T item);
    }
}
