/*
 * Routes PropertyChanged notifications from sources to listeners registered per property name,
 * holding each source only through a weak reference. AddListener files an entry under the property
 * name and subscribes the shared handler to a source only when no live entry for it exists yet.
 * RemoveListener drops one entry and unsubscribes once no live entry for that source remains.
 * Incoming events are matched by property name and by reference to the sender, then delivered
 * outside the lock; add, remove and the event lookup all take one static lock object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace App.Claims;

internal sealed class PropertyChangedManager
{
	/// <summary>
	/// Pairs a strongly held listener with a weakly held source, so a registration does not keep
	/// its source alive.
	/// </summary>
	private class ListenerEntry
	{
		private WeakReference source;

		private IWeakEventListener listener;

		public WeakReference Source
		{
			get
			{
				return source;
			}
			private set
			{
				source = value;
			}
		}

		public IWeakEventListener Listener
		{
			get
			{
				return listener;
			}
			private set
			{
				listener = value;
			}
		}

		public ListenerEntry(IWeakEventListener listener, INotifyPropertyChanged source)
		{
			Listener = listener;
			Source = new WeakReference(source);
		}
	}

	private static PropertyChangedManager instance;

	private static readonly object syncRoot = new object();

	/// <summary>
	/// Maps a property name to every registration for it across all sources; it is created on the
	/// first add.
	/// </summary>
	private Dictionary<string, List<ListenerEntry>> listeners;

	private static PropertyChangedManager Instance
	{
		get
		{
			PropertyChangedManager c = instance;
			if (c == null)
			{
				c = (instance = new PropertyChangedManager());
			}
			return c;
		}
	}

	public static void AddListener(INotifyPropertyChanged source, IWeakEventListener listener, string propertyName)
	{
		Instance.AddListenerCore(source, listener, propertyName);
	}

	public static void RemoveListener(IWeakEventListener listener)
	{
		Instance.RemoveListenerCore(listener);
	}

	private void AddListenerCore(INotifyPropertyChanged source, IWeakEventListener listener, string propertyName)
	{
		AddContext context = new AddContext();
		context.Source = source;
		if (context.Source == null)
		{
			return;
		}
		object syncRoot = PropertyChangedManager.syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			if (listeners == null)
			{
				listeners = new Dictionary<string, List<ListenerEntry>>();
			}
			// Checked before the new entry is added, so a source already present under any
			// property name is not subscribed twice; adding Name and then Age for one source
			// attaches the handler once.
			bool alreadySubscribed = listeners.Any(new Func<KeyValuePair<string, List<ListenerEntry>>, bool>(context.MatchesSource));
			if (listeners.ContainsKey(propertyName))
			{
				listeners[propertyName].Add(new ListenerEntry(listener, context.Source));
			}
			else
			{
				List<ListenerEntry> value = new List<ListenerEntry>
				{
					new ListenerEntry(listener, context.Source)
				};
				listeners.Add(propertyName, value);
			}
			if (!alreadySubscribed)
			{
				StartListening(context.Source);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private void RemoveListenerCore(IWeakEventListener listener)
	{
		RemoveContext context = default(RemoveContext);
		string key = default(string);
		if (listeners == null)
		{
			return;
		}
		object syncRoot = PropertyChangedManager.syncRoot;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(syncRoot, ref lockTaken);
			context = new RemoveContext();
			key = null;
			context.Entry = null;
			using (Dictionary<string, List<ListenerEntry>>.Enumerator bucketEnumerator = listeners.GetEnumerator())
			{
				// Stops at the first entry whose listener matches by reference, so one call
				// removes just one registration even if the listener was added several times.
				while (bucketEnumerator.MoveNext())
				{
					KeyValuePair<string, List<ListenerEntry>> bucket = bucketEnumerator.Current;
					using (List<ListenerEntry>.Enumerator entryEnumerator = bucket.Value.GetEnumerator())
					{
						ListenerEntry entry;
						while (entryEnumerator.MoveNext())
						{
							entry = entryEnumerator.Current;
							if (entry.Listener != listener)
							{
								continue;
							}
							key = bucket.Key;
							context.Entry = entry;
							break;
						}
					}
					if (!string.IsNullOrEmpty(key))
					{
						break;
					}
				}
			}
			if (string.IsNullOrEmpty(key))
			{
				return;
			}
			listeners[key].Remove(context.Entry);
			// A bucket left with no entries is dropped rather than kept empty.
			if (listeners[key].Count == 0)
			{
				listeners.Remove(key);
			}
			// Unsubscribes only when no remaining entry under any property still refers to the
			// same source; if that source was collected, Target is null and StopListening does
			// nothing.
			if (!listeners.Any(new Func<KeyValuePair<string, List<ListenerEntry>>, bool>(context.HasEntryForKey)))
			{
				StopListening((INotifyPropertyChanged)context.Entry.Source.Target);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		DeliveryContext context = new DeliveryContext();
		context.Sender = sender;
		List<ListenerEntry> targets;
		lock (syncRoot)
		{
			// Events with a null property name reach no listener.
			if (e.PropertyName == null || !listeners.ContainsKey(e.PropertyName))
			{
				return;
			}
			List<ListenerEntry> propertyListeners = listeners[e.PropertyName];
			if (propertyListeners == null)
			{
				return;
			}
			// Matching entries are copied under the lock and invoked after it is released, so a
			// listener may add or remove registrations from its callback without changing the list
			// being walked.
			targets = propertyListeners.Where(new Func<ListenerEntry, bool>(context.IsLiveListenerForSender)).ToList();
		}
		using List<ListenerEntry>.Enumerator enumerator = targets.GetEnumerator();
		while (enumerator.MoveNext())
		{
			// The manager's own type is passed as the managerType argument of ReceiveWeakEvent.
			enumerator.Current.Listener.ReceiveWeakEvent(GetType(), context.Sender, e);
		}
	}

	private void StartListening(INotifyPropertyChanged source)
	{
		if (source != null)
		{
			source.PropertyChanged += OnPropertyChanged;
		}
	}

	private void StopListening(INotifyPropertyChanged source)
	{
		if (source != null)
		{
			source.PropertyChanged -= OnPropertyChanged;
		}
	}

	sealed class AddContext
	{
		public INotifyPropertyChanged Source;

		public Func<ListenerEntry, bool> cachedPredicate;

		internal bool MatchesSource(KeyValuePair<string, List<ListenerEntry>> pair)
		{
			// The predicate delegate is built once per context and reused for every bucket.
			return pair.Value.Any(cachedPredicate ?? (cachedPredicate = new Func<ListenerEntry, bool>(IsMatchingEntry)));
		}

		internal bool IsMatchingEntry(ListenerEntry entry)
		{
			// Entries whose source was collected never match, so a dead entry does not count as an
			// existing subscription.
			if (entry.Source != null && entry.Source.IsAlive && entry.Source.Target != null)
			{
				return ReferenceEquals(entry.Source.Target, Source);
			}
			return false;
		}
	}

	sealed class RemoveContext
	{
		public ListenerEntry Entry;

		public Func<ListenerEntry, bool> cachedPredicate;

		internal bool HasEntryForKey(KeyValuePair<string, List<ListenerEntry>> pair)
		{
			return pair.Value.Any(cachedPredicate ?? (cachedPredicate = new Func<ListenerEntry, bool>(IsSameSource)));
		}

		internal bool IsSameSource(ListenerEntry entry)
		{
			if (entry.Source != null && entry.Source.IsAlive && entry.Source.Target != null)
			{
				return ReferenceEquals(entry.Source.Target, Entry.Source.Target);
			}
			return false;
		}
	}

	sealed class DeliveryContext
	{
		public object Sender;

		internal bool IsLiveListenerForSender(ListenerEntry entry)
		{
			// Compared by reference to the sender, as add and remove compare sources.
			if (entry.Source != null && entry.Source.IsAlive && entry.Source.Target == Sender)
			{
				return entry.Listener != null;
			}
			return false;
		}
	}
}
