/*
 * Keeps a retry queue of entities in an IItemStore, reading the whole array and writing it back on
 * every change, with one semaphore serializing each store access. A pop does not remove an item.
 * It stamps ModifiedAt as a lease, which hides the item for _itemDelay seconds until
 * RemoveItemAsync deletes it or IncrementRetryAndDelayAsync reschedules it. DeletedAt marks when
 * the retry pop may hand an item out again, and Version counts retries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
internal sealed class ExpiringQueue<T> : IRetryQueue<T>, IAsyncStack<T> where T : EntityBase<T>, new()
{
/// <summary>
/// With the default of 0, the first IncrementRetryAndDelayAsync call drops the item, because its
/// Version becomes 1.
/// </summary>
private readonly int _maxRetries;
private readonly int _itemDelay;
private readonly IItemStore<T> _store;
/// <summary>
/// A count of one makes this a mutex that is not reentrant, so code holding it must call the store
/// or PersistAsync directly, never a public method.
/// </summary>
private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);

public ExpiringQueue(IItemStore<T> store, int maxRetries = 0, int earliestItemDelay = 30)
{
_store = store;
_itemDelay = earliestItemDelay;
_maxRetries = maxRetries;
}

public int MaxRetries => _maxRetries;

public async Task<TimeSpan?> TimeToNextItemAsync()
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
if (items is null || items.Length == 0)
{
return null;
}
var now = DateTime.UtcNow;
// Prefers the first item that is already due and otherwise falls back to the earliest DeletedAt.
// ModifiedAt leases play no part here.
var next = items.FirstOrDefault(o => o.DeletedAt is null || o.DeletedAt <= now)
?? items.MinBy(o => o.DeletedAt);
if (next is null)
{
return null;
}
return next.DeletedAt.HasValue && next.DeletedAt.Value > now
? next.DeletedAt.Value - now
: TimeSpan.Zero;
}
finally
{
_lock.Release();
}
}

public async Task<bool> ContainsAsync(Guid id)
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
return items is not null && items.Any(o => o.Id == id);
}
finally
{
_lock.Release();
}
}

public async Task ClearAsync()
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
await PersistAsync(null).ConfigureAwait(false);
}
finally
{
_lock.Release();
}
}

public async Task<int> CountAsync()
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
return items is null ? 0 : items.Length;
}
finally
{
_lock.Release();
}
}

public async Task<int> AvailableCountAsync()
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
if (items is null)
{
return 0;
}
var now = DateTime.UtcNow;
// Uses the same filter as the retry pop: the item is due by DeletedAt and has no lease from the
// last _itemDelay seconds.
var cutoff = now.AddSeconds(-1 * _itemDelay);
return items.Count(o => (o.DeletedAt is null || o.DeletedAt < now) &&
(o.ModifiedAt is null || o.ModifiedAt < cutoff));
}
finally
{
_lock.Release();
}
}

Task<T?> IRetryQueue<T>.PopAsync()
{
// The time is taken before TakeFirstAsync waits for the lock, and that same value becomes the
// item's ModifiedAt.
var now = DateTime.UtcNow;
var cutoff = GetCutoff(now);
return TakeFirstAsync(o => (o.DeletedAt is null || o.DeletedAt < now) &&
(o.ModifiedAt is null || o.ModifiedAt < cutoff), now);
}

/// <summary>
/// This ignores DeletedAt, so items still waiting out a retry delay can be taken.
/// </summary>
Task<T?> IAsyncStack<T>.PopAsync()
{
var now = DateTime.UtcNow;
var cutoff = GetCutoff(now);
return TakeFirstAsync(o => o.ModifiedAt is null || o.ModifiedAt < cutoff, now);
}

public async Task<T?> PeekAsync()
{
var now = DateTime.UtcNow;
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
if (items is null || items.Length == 0)
{
return null;
}
var earliest = now.AddSeconds(-1 * _itemDelay);
// Returns the first unleased item without stamping it and ignores DeletedAt, so it can differ from
// what the retry pop would return.
return items.FirstOrDefault(o => o.ModifiedAt is null || o.ModifiedAt < earliest);
}
finally
{
_lock.Release();
}
}

public async Task<T?> PushAsync(T item)
{
if (item is null)
{
return null;
}

await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = (await _store.GetItemsAsync().ConfigureAwait(false))?.ToList() ?? new List<T>();
item.Version = 0;
item.CreatedAt = DateTime.UtcNow;
if (item.Id == Guid.Empty)
{
item.Id = Guid.NewGuid();
}

// A colliding id is replaced, so a push never adds a second item with an existing id.
if (items.FirstOrDefault(o => o.Id == item.Id) is not null)
{
item.Id = Guid.NewGuid();
}

items.Add(item);
await _store.PersistItemsAsync(items.ToArray()).ConfigureAwait(false);
return item;
}
finally
{
_lock.Release();
}
}

/// <summary>
/// Delegates without taking the lock, because the Guid overload acquires it and the semaphore is
/// not reentrant.
/// </summary>
public async Task RemoveItemAsync(T? item)
{
if (item is null)
{
return;
}

await RemoveItemAsync(item.Id).ConfigureAwait(false);
}

public async Task RemoveItemAsync(Guid id)
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
if (items is null || !items.Any())
{
return;
}
var list = items.ToList();
list.RemoveAll(o => o.Id == id);
await _store.PersistItemsAsync(list.ToArray()).ConfigureAwait(false);
}
finally
{
_lock.Release();
}
}

public async Task<bool> IncrementRetryAndDelayAsync(Guid id, int delay)
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
if (items is null || !items.Any())
{
return false;
}
var list = items.ToList();
var item = list.FirstOrDefault(o => o.Id == id);
if (item is null)
{
return false;
}

// Example: with MaxRetries 3, Version 2 becomes 3 and stays within the limit, so the item is
// delayed ComputeFibonacci(delay, 3) seconds. A further call makes it 4, removes the item and
// returns false.
if (++item.Version <= MaxRetries)
{
var time = MathExtensions.ComputeFibonacci(delay, item.Version);
item.DeletedAt = DateTime.UtcNow.AddSeconds(time);
}
else
{
list.RemoveAll(o => o.Id == item.Id);
await PersistAsync(list.ToArray()).ConfigureAwait(false);
return false;
}

await PersistAsync(list.ToArray()).ConfigureAwait(false);

return true;
}
finally
{
_lock.Release();
}
}

public async Task<bool> ContainsAsync(Func<T, bool> predicate)
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
return items is not null && items.Length != 0 && items.Where(predicate).Any();
}
finally
{
_lock.Release();
}
}

private Task PersistAsync(T[]? items = null)
{
return _store.PersistItemsAsync(items);
}

private DateTime GetCutoff(DateTime utcNow)
{
return utcNow.AddSeconds(-1 * _itemDelay);
}

/// <summary>
/// Leases the first match by setting ModifiedAt and writing back the whole list. The item stays
/// stored until it is removed.
/// </summary>
private async Task<T?> TakeFirstAsync(Func<T, bool> predicate, DateTime utcNow)
{
await _lock.WaitAsync().ConfigureAwait(false);
try
{
var items = await _store.GetItemsAsync().ConfigureAwait(false);
if (items is null || items.Length == 0)
{
return null;
}
var list = items.ToList();
var item = list.FirstOrDefault(predicate);
if (item is null)
{
return null;
}
item.ModifiedAt = utcNow;
await PersistAsync(list.ToArray()).ConfigureAwait(false);
return item;
}
finally
{
_lock.Release();
}
}
}
}
