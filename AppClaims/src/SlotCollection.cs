/*
 * Message with a payload and four card-flag slots that are set after construction; each slot holds
 * its type's default value until then.
 */
namespace App.Claims
{
    internal sealed class SlotCollection : PayloadHolder
    {
        public SlotCollection(object? payload) : base(payload)
        {
        }

        public CardFlags FirstSlot { get; set; }

        public CardFlags SecondSlot { get; set; }

        public CardFlags ThirdSlot { get; set; }

        public CardFlags FourthSlot { get; set; }
    }
}
