/*
 * Routes PropertyChanged notifications from source objects to ChangeSubscriber objects while
 * referring to each source only through a WeakReference. Subscribe stores a subscriber and weak
 * source pair under the property name and attaches the broker's handler to a source only when no
 * live entry already points to it. OnPropertyChanged looks up the entries for the changed property
 * and calls ReceiveWeakEvent on each one whose live source is the sender. Unsubscribe removes one
 * entry for a subscriber and detaches the handler once no remaining entry points to that source.
 * One lazily created instance holds the shared dictionary, and subscribing and unsubscribing take
 * a static lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace App.Claims
{
	// A weak event manager
	internal sealed class PropertyChangeBroker
	{
		static PropertyChangeBroker instance;

		static PropertyChangeBroker Current
		{
			get
			{
				// Created on first access; the static Subscribe and Unsubscribe both go through
				// this one instance, so they share a single dictionary.
				return instance ?? (instance = new PropertyChangeBroker());
			}
		}

		static readonly object SyncRoot = new object();

		/// <summary>
		/// Keyed by property name; one list can hold entries for several sources, and one source's
		/// entries can be spread across several keys.
		/// </summary>
		Dictionary<string, List<WeakSubscription>> subscriptions;

		public static void Subscribe(INotifyPropertyChanged source, ChangeSubscriber subscriber, string propertyName)
		{
			Current.SubscribeCore(source, subscriber, propertyName);
		}

		public static void Unsubscribe(ChangeSubscriber subscriber)
		{
			Current.UnsubscribeCore(subscriber);
		}

		void SubscribeCore(INotifyPropertyChanged source, ChangeSubscriber subscriber, string propertyName)
		{
			if (source == null) return;

			lock (SyncRoot)
			{
				if (subscriptions == null)
					subscriptions = new Dictionary<string, List<WeakSubscription>>();

				// Computed before the new entry is added, so subscribing to "Name" and then "Age"
				// on the same source attaches the handler only once.
				var alreadyHooked = subscriptions.Any(group => group.Value.Any(entry => entry.SourceReference != null && entry.SourceReference.IsAlive && entry.SourceReference.Target != null && entry.SourceReference.Target.Equals(source)));
				if (subscriptions.ContainsKey(propertyName))
					subscriptions[propertyName].Add(new WeakSubscription(subscriber, source));
				else
				{
					var propertySubscriptions = new List<WeakSubscription> { new WeakSubscription(subscriber, source) };
					subscriptions.Add(propertyName, propertySubscriptions);
				}

				if (!alreadyHooked)
					Hook(source);
			}
		}

		void UnsubscribeCore(ChangeSubscriber subscriber)
		{
			if (subscriptions != null)
			{
				lock (SyncRoot)
				{
					string propertyName = null;
					WeakSubscription found = null;
					// Stops at the first entry whose subscriber matches, so a subscriber
					// registered under several properties needs one call per entry.
					foreach (var groups in subscriptions)
					{
						foreach (var subscription in groups.Value)
							if (subscription.Subscriber == subscriber)
							{
								propertyName = groups.Key;
								found = subscription;
								break;
							}
						if (!string.IsNullOrEmpty(propertyName)) break;
					}
					if (string.IsNullOrEmpty(propertyName)) return;
					subscriptions[propertyName].Remove(found);

					if (subscriptions[propertyName].Count == 0)
						subscriptions.Remove(propertyName);

					// Checked after removal, so the handler is detached only when no remaining
					// entry under any property points to the same live source.
					if (!subscriptions.Any(groups => groups.Value.Any(entry => entry.SourceReference != null && entry.SourceReference.IsAlive && entry.SourceReference.Target != null && entry.SourceReference.Target.Equals(found.SourceReference.Target))))
						Unhook((INotifyPropertyChanged)found.SourceReference.Target);
				}
			}
		}

		void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == null || !subscriptions.ContainsKey(e.PropertyName)) return; //if we are not interested in the property, just dump out.
			var toBeExecuted = subscriptions[e.PropertyName];
			if (toBeExecuted != null)
				foreach (var subscription in toBeExecuted.Where(dl => dl.SourceReference != null && dl.SourceReference.IsAlive && dl.SourceReference.Target == sender && dl.Subscriber != null).ToList())
					subscription.Subscriber.ReceiveWeakEvent(GetType(), sender, e);
		}

		void Hook(INotifyPropertyChanged source)
		{
			if (source != null)
				source.PropertyChanged += OnPropertyChanged;
		}

		void Unhook(INotifyPropertyChanged source)
		{
			if (source != null)
				source.PropertyChanged -= OnPropertyChanged;
		}

		private class WeakSubscription
		{
			public WeakReference SourceReference { get; private set; }
			public ChangeSubscriber Subscriber { get; private set; }

			public WeakSubscription(ChangeSubscriber subscriber, INotifyPropertyChanged source)
			{
				Subscriber = subscriber;
				SourceReference = new WeakReference(source);
			}
		}
	}
}
