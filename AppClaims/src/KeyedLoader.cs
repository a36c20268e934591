using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// A load of one cache entry: the argument and the function that fetches its value.
    /// </summary>
    internal sealed class KeyedLoader<TKey, TValue>
    {
        public KeyedLoader(TKey key, Func<TKey, CancellationToken, Task<TValue>> loader)
        {
            this.Key = key;
            this.Loader = loader;
        }

        public TKey Key { get; }

        public Func<TKey, CancellationToken, Task<TValue>> Loader { get; }
    }
}
