/*
 * Base for view models that receive messages through the shared weak-reference messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public abstract class MessengerViewModelBase : ObservableRecipient
    {
        protected MessengerViewModelBase()
            : base(WeakReferenceMessenger.Default)
        {
        }
    }
}
