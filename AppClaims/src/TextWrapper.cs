/*
 * Message with a payload and a text string; the text is fixed at construction.
 */
namespace App.Claims
{
    internal sealed class TextWrapper : PayloadHolder, Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessage
    {
        public TextWrapper(object? payload, string text) : base(payload)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
