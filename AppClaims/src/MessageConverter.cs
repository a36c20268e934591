namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bravavel.Mobile.Framework.MessageBus;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    /// <summary>
    /// Declares an object that will be able to convert <see cref="IMessage"/> to <see cref="ISharedMessage"/> and back.
    /// </summary>
    public class MessageConverter : IMessageConverter
    {
        /// <summary>
        /// Order matters: the first matching checker wins, so overlapping checkers must be
        /// registered most specific first.
        /// </summary>
        private readonly IEnumerable<IMessageTypeChecker> converters;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageConverter"/> class.
        /// </summary>
        /// <param name="converters">Collection of converters.</param>
        public MessageConverter(IEnumerable<IMessageTypeChecker> converters)
        {
            // Enumerated on every call rather than copied, so a lazy sequence is evaluated each
            // time.
            this.converters = converters;
        }

        /// <inheritdoc />
        public ISharedMessage ConvertToShared(IMessage nativeMessage)
        {
            IMessageTypeChecker converter = this.converters.FirstOrDefault(e => e.IsNativeMessage(nativeMessage));
            if (converter == null)
            {
                // An unknown native message gives null instead of an exception; callers must
                // handle it.
                return null;
            }

            return converter.ConvertToShared(nativeMessage);
        }

        /// <inheritdoc />
        public IMessage ConvertToNative(ISharedMessage sharedMessage)
        {
            IMessageTypeChecker converter = this.converters.FirstOrDefault(e => e.IsSharedMessage(sharedMessage));
            if (converter == null)
            {
                // An unknown shared message likewise gives null.
                return null;
            }

            return converter.ConvertToNative(sharedMessage);
        }

        /// <inheritdoc />
        public Type GetNativeType(Type sharedType)
        {
            // Matched by the shared type; the result is whatever native type that checker
            // declares.
            IMessageTypeChecker converter = this.converters.FirstOrDefault(e => e.HasType(sharedType));
            if (converter == null)
            {
                return null;
            }

            return converter.MessageType();
        }
    }
}
