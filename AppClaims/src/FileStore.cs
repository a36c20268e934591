using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Persists items to a json file - ensures that only an array is serialized in files.
	/// </summary>
	/// <typeparam name="T">The type to serialize.</typeparam>
	internal abstract class FileStore<T> : IItemStore<T>
	{
		private readonly Lazy<IExceptionLogger> _monitor;

		protected FileStore(Lazy<IExceptionLogger> monitor)
			=> _monitor = monitor;

		protected Lazy<IExceptionLogger> Logger => _monitor;

		protected abstract Task<StoredItem[]> ReadFileAsync();

		protected abstract Task WriteFileAsync(string json);

		protected abstract Task DeleteFileAsync();

		/// <summary>
		/// Gets the items from the store.
		/// </summary>
		/// <returns>An array of <see cref="T"/>.</returns>
		public async Task<T[]> GetItemsAsync()
		{
			var serialized = (await ReadFileAsync().ConfigureAwait(false))?
								.Select(FSomethingOrNothing)
								.Where(x => x != null)
								.ToArray();

            return serialized == null || !serialized.Any() ? new T[0]
				: serialized.ToArray();
		}

		/// <summary>
		/// Persists items to the store as an array.
		/// </summary>
		/// <param name="items">The items to persist.</param>
		/// <returns>A task that completes once the items are persisted.</returns>
		public async Task PersistItemsAsync(T[] items = null)
		{
			if (items == null || !items.Any())
			{
				await DeleteFileAsync().ConfigureAwait(false);
				return;
			}

			var serializedItems = JsonConvert.SerializeObject(items.Where(x => x != null).Select(StoredItem.FromItem)
                                                             	.ToArray(), Formatting.None);

			await WriteFileAsync(serializedItems).ConfigureAwait(false);
		}

		private T FSomethingOrNothing(StoredItem item)
		{
			try
			{
				if (item == null || string.IsNullOrEmpty(item.Json))
				{
					return default;
				}

				if (string.IsNullOrEmpty(item.TypeName))
				{
					return default;
				}

				var type = Type.GetType(item.TypeName);
				if (type == null)
				{
					return default;
				}
			
				return JsonConvert.DeserializeObject(item.Json, type) is T handledItem ? handledItem : default;
			}
			catch (Exception ex)
			{
				Logger.Value.LogHandledException(ex);
			}

			return default;
		}

		public class StoredItem
		{
			public string Json { get; set; }

			public string TypeName { get; set; }

			public static StoredItem FromItem(T item)
			{
				if (item == null)
				{
					return null;
				}

				try
				{
					var json = JsonConvert.SerializeObject(item, Formatting.None);
					var type = item.GetType();
					var assemblyQualifiedName = type.AssemblyQualifiedName;

					return new StoredItem { Json = json, TypeName = assemblyQualifiedName };
				}
				catch (Exception)
				{
				}

				return null;
			}
		}
	}
}
