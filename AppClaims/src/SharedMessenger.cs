using System;
using System.Collections.Generic;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using MessageType = Bravavel.Mobile.Framework.MessageBus.IMessage;

namespace App.Claims
{
    /// <summary>
    /// Messaging Service.
    /// Routes subscriptions and messages to the native app messenger when the shared message has a native counterpart,
    /// otherwise to the messenger provided by the MVVM CommunityToolkit.
    /// </summary>
    public class SharedMessenger : ISharedMessenger
    {
        private readonly Lazy<IAppMessenger> appMessenger;
        private readonly Lazy<IMessenger> messenger;
        private readonly Lazy<IMessageConverter> messageConverter;
        /// <summary>
        /// Holds one native wrapper per recipient and message type, so Unregister can hand back the
        /// same delegate. Dictionary is not synchronized, so Register and Unregister must not run
        /// at the same time from different threads.
        /// </summary>
        private readonly Dictionary<MessageKey, Delegate> registrations = new Dictionary<MessageKey, Delegate>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedMessenger"/> class.
        /// </summary>
        /// <param name="appMessenger">Native app messenger.</param>
        /// <param name="messageConverter">Converter between shared and native messages.</param>
        /// <param name="messenger">Messenger for messages without a native counterpart.</param>
        public SharedMessenger(Lazy<IAppMessenger> appMessenger, Lazy<IMessageConverter> messageConverter, Lazy<IMessenger> messenger)
        {
            this.appMessenger = appMessenger;
            this.messageConverter = messageConverter;
            this.messenger = messenger;
        }

        /// <inheritdoc/>
        public void Register<TMessage>(
            object recipient,
            Action<object, TMessage> action)
                where TMessage : class, ISharedMessage
        {
            // Create Token for subscription reference mapping to this class. This way, on different of check parts of unregister calls or disposing, token is access.
            MessageKey key = SharedMessenger.CreateKey<TMessage>(recipient);

            // The converter is resolved on first use through Lazy, so construction never touches
            // it.
            System.Type nativeType = this.messageConverter.Value.GetNativeType(typeof(TMessage));
            if (nativeType != null)
            {
                // A repeated native registration for the same key is ignored, so the first handler
                // stays in effect and one Unregister fully removes it.
                if (this.registrations.ContainsKey(key))
                {
                    return;
                }

                // The native bus only sees native messages, so the shared handler is wrapped and
                // the wrapper is stored under the key.
                this.RegisterNative(recipient, action, key, nativeType);
            }
            else
            {
                // The shared path has no duplicate check. The toolkit messenger throws if the same
                // recipient registers twice for the same message type.
                this.RegisterShared(recipient, action, key);
            }
        }

        /// <inheritdoc/>
        public void Unregister<TMessage>(object recipient)
                    where TMessage : class, ISharedMessage
        {
            MessageKey key = SharedMessenger.CreateKey<TMessage>(recipient);

            System.Type nativeType = this.messageConverter.Value.GetNativeType(typeof(TMessage));
            if (nativeType != null)
            {
                // Unregistering a recipient that was never registered natively returns without
                // calling the native bus.
                if (!this.registrations.TryGetValue(key, out _))
                {
                    return;
                }

                // The native bus is unsubscribed before the key is removed, so an exception there
                // leaves the record in place for a retry.
                this.appMessenger.Value.Unregister<TMessage>(recipient, nativeType);
                this.registrations.Remove(key);
            }
            else
            {
                // The toolkit messenger does nothing when the recipient has no registration for
                // this type.
                this.messenger.Value.Unregister<TMessage>(recipient);
            }
        }

        /// <inheritdoc/>
        public void Send<TMessage>(TMessage message)
                    where TMessage : class, ISharedMessage
        {
            // Routing is decided per message. A null conversion means the message has no native
            // form, and it goes to the toolkit messenger instead.
            MessageType nativeMessage = this.messageConverter.Value.ConvertToNative(message);
            if (nativeMessage != null)
            {
                this.appMessenger.Value.Publish(nativeMessage);
            }
            else
            {
                this.messenger.Value.Send(message);
            }
        }

        /// <summary>
        /// Recipients are keyed by hash code plus message type, not by reference, so two recipients
        /// with equal hash codes share one key. A recipient whose hash code changes after
        /// registering will not be found again.
        /// </summary>
        private static MessageKey CreateKey<k>(object recipient)
        {
            return new MessageKey(recipient.GetHashCode(), typeof(k));
        }

        private void RegisterNative<k>(
            object recipient,
            Action<object, k> handler,
            MessageKey key,
            System.Type nativeType)
                    where k : class, ISharedMessage
        {
            // The converted message is cast to the type the caller registered for. A converter
            // that returns another shared type makes this throw inside the native dispatch.
            Action<object, MessageType> nativeHandler = (m, message) =>
            {
                // Convert native to shared message
                k sharedMessage = (k)this.messageConverter.Value.ConvertToShared(message);

                // wrap as user defined action. so on unregister has to be done.
                handler(m, sharedMessage);
            };

            // register to native subscription.
            this.appMessenger.Value.Register(recipient, nativeHandler, nativeType);

            // save token registration location.
            this.registrations[key] = nativeHandler;
        }

        private void RegisterShared<k>(object recipient, Action<object, k> handler, MessageKey key)
                    where k : class, ISharedMessage
        {
            // The closure passes the original recipient to the handler, matching the native path,
            // where the recipient comes first.
            HandlerClosure<k> closure = new HandlerClosure<k>();
            closure.target = recipient;
            closure.handler = handler;
            this.messenger.Value.Register(closure.target, new MessageHandler<object, k>(closure.Forward));
        }


        /// <summary>
        /// This struct is use to baked by header and message type.
        /// This meant to reinforce that generic subscription to be handled (not order base but identify based)
        /// </summary>
        private readonly struct MessageKey
        {
            /// <summary>
            /// Message header.
            /// </summary>
            private readonly int header;

            /// <summary>
            /// Message inner type.
            /// </summary>
            private readonly System.Type innerType;

            /// <summary>
            /// Gets message header
            /// </summary>
            private int Header
            {
                get
                {
                    return this.header;
                }
            }

            /// <summary>
            /// Gets message inner type
            /// </summary>
            private System.Type InnerType
            {
                get
                {
                    return this.innerType;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MessageKey"/> struct.
            /// </summary>
            /// <param name="header">Message header.</param>
            /// <param name="innerType">Message inner type.</param>
            public MessageKey(int header, System.Type innerType)
            {
                this.header = header;
                this.innerType = innerType;
            }

            /// <summary>
            /// Determines whether the specified object is equal to the current object.
            /// </summary>
            /// <param name="obj">The object to compare with the current object.</param>
            /// <returns>True if the specified object is equal to the current object; otherwise, false.</returns>
            public override bool Equals(object obj)
            {
                // Two keys are equal only when both the recipient hash and the message type match,
                // so one recipient may hold keys for several message types.
                if (obj is MessageKey)
                {
                    MessageKey other = (MessageKey)obj;
                    if (this.Header != other.Header)
                    {
                        return false;
                    }

                    return this.InnerType == other.InnerType;
                }

                return false;
            }

            /// <summary>
            /// Serves as the default hash function.
            /// </summary>
            /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
            public override int GetHashCode()
            {
                // Combines the same two fields that Equals compares, keeping equal keys in the
                // same bucket.
                return System.HashCode.Combine<int, System.Type>(this.Header, this.InnerType);
            }
        }

        /// <summary>
        /// This class is use to bake callback for non native handling
        /// </summary>
        /// <typeparam name="TMessageType">TMessageType</typeparam>
        private sealed class HandlerClosure<TMessageType>
                where TMessageType : class, ISharedMessage
        {
            public Action<object, TMessageType> handler;
            public object target;

            /// <summary>
            /// Ignores the recipient supplied by the toolkit and uses the stored target, which is
            /// the same object passed to Register.
            /// </summary>
            internal void Forward(object m, TMessageType message)
            {
                // Invoke wrapped non native handling for none register.
                this.handler(this.target, message);
            }
        }
    }
}
