/*
 * Message with a payload and an enabled flag that can still be changed after construction.
 */
namespace App.Claims
{
    internal sealed class FlaggedEntry : PayloadHolder
    {
        public FlaggedEntry(object? payload, bool isEnabled) : base(payload)
        {
            IsEnabled = isEnabled;
        }

        public bool IsEnabled { get; set; }
    }
}
