using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using System.ComponentModel;

namespace App.Claims
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "ACTION_LP_UPDATE_NUM_UNREAD_MESSAGES_ACTION" })]
    public class UnreadMessagesReceiver : BroadcastReceiver
    {
        // Resolved on first use rather than at construction, so the container only has to be built
        // by the time the first broadcast arrives.
        private static readonly Lazy<ISharedMessenger> Messenger =
            new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());

        public UnreadMessagesReceiver()
        {
        }

        public UnreadMessagesReceiver(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // A missing count also reads as 0.
            var unreadMessages = intent.GetIntExtra("Message", 0);

            // A count of zero sends a plain PayloadMessage; any other count, including negative,
            // goes out as an IndexedMessage carrying the number.
            if (unreadMessages == 0)
            {
                Messenger.Value.Send<PayloadMessage>(new PayloadMessage(this));
            }
            else
            {
                Messenger.Value.Send<IndexedMessage>(new IndexedMessage(this, unreadMessages));
            }
        }
    }
}
