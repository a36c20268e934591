/*
 * Extends ObservableRecipient so that each property change is published twice: through the usual
 * PropertyChanged event and through WeakPropertyChanged. Subscribers to the second event are held
 * weakly by a WeakEventSource, so this object does not keep them alive.
 */
namespace App.Claims
{
    using System;
    using System.ComponentModel;
    using Android.Views;
    using AndroidX.Lifecycle;
    using Bravavel.Mobile.Features.Android.Plugin.Interfaces;
    using Bravavel.Mobile.Features.Shared.Plugin.Interfaces;

    /// <inheritdoc/>
    public class ObservableNotifierBase : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        /// <summary>
        /// One source per instance holds every weak subscription, and the event's add and remove
        /// accessors pass straight through to it.
        /// </summary>
        private readonly WeakEvent.WeakEventSource<PropertyChangedEventArgs> propertyChangedSource = new WeakEvent.WeakEventSource<PropertyChangedEventArgs>();

        /// <summary>
        /// Raised with weak subscriptions whenever a property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> WeakPropertyChanged
        {
            add
            {
                this.propertyChangedSource.Subscribe(value);
            }

            remove
            {
                this.propertyChangedSource.Unsubscribe(value);
            }
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Strong PropertyChanged subscribers are notified first, then the weak ones.
            base.OnPropertyChanged(e);
            this.propertyChangedSource.Raise(this, e);
        }
    }
}
