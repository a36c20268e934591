using System;
using Bravavel.Mobile.Framework.MessageBus;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Converts messages between native and shared forms.
    /// </summary>
    public interface IMessageConverter
    {
        /// <summary>
        /// Converts to shared.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <returns>ISharedMessage.</returns>
        ISharedMessage ConvertToShared(IMessage msg);

        /// <summary>
        /// Converts to native.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <returns>IMessage.</returns>
        IMessage ConvertToNative(ISharedMessage msg);

        /// <summary>
        /// Gets the type of the native.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Type.</returns>
        Type GetNativeType(Type type);
    }
}
