/*
 * Message types that forward an invoker to MessageBase; ResourceMessage also carries a
 * HomeScreenItem, which may be null because no check is made.
 */
namespace App.Claims
{
    internal sealed class ResourceMessage : MessageBase
    {
        private readonly HomeScreenItem _resource;

        public HomeScreenItem Resource => _resource;

        public ResourceMessage(object invoker, HomeScreenItem resource)
            : base(invoker)
        {
            _resource = resource;
        }
    }
    internal sealed class PayloadMessage : MessageBase
    {
        public PayloadMessage(object invoker)
            : base(invoker)
        {
        }
    }
}
