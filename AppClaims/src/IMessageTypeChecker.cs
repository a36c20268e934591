using System;
using Bravavel.Mobile.Framework.MessageBus;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Checks and converts messages of one type.
    /// </summary>
    public interface IMessageTypeChecker
    {
        /// <summary>
        /// Determines whether [is native message] [the specified message].
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns><c>true</c> if [is native message] [the specified message]; otherwise, <c>false</c>.</returns>
        bool IsNativeMessage(IMessage message);

        /// <summary>
        /// Determines whether [is shared message] [the specified message].
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns><c>true</c> if [is shared message] [the specified message]; otherwise, <c>false</c>.</returns>
        bool IsSharedMessage(ISharedMessage message);

        /// <summary>
        /// Determines whether [has type] [the specified type].
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><c>true</c> if [has type] [the specified type]; otherwise, <c>false</c>.</returns>
        bool HasType(Type type);

        /// <summary>
        /// Converts a native message to shared.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>ISharedMessage.</returns>
        ISharedMessage ConvertToShared(IMessage message);

        /// <summary>
        /// Converts a shared message to native.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>IMessage.</returns>
        IMessage ConvertToNative(ISharedMessage message);

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        /// <returns>Type.</returns>
        Type MessageType();
    }
}
