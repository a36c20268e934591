/*
 * Message with a payload and a page-metadata item held in a public, writable field.
 */
namespace App.Claims
{
    internal sealed class OtherItemHolder : PayloadHolder
    {
        public PageMetadata Item;

        public OtherItemHolder(object? payload, PageMetadata item) : base(payload)
        {
            Item = item;
        }
    }
}
