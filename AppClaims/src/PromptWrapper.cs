/*
 * Message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    internal sealed class PromptWrapper : PayloadHolder
    {
        public PromptWrapper(object? payload) : base(payload)
        {
        }
    }
}
