/*
 * Message carrying an optional ClaimDetail and IRequestTracked besides the invoker; either one
 * left out stays null, so readers must check both.
 */
namespace App.Claims
{
    internal sealed class OptionedMessage : MessageBase
    {
        private readonly ClaimDetail _context;

        private readonly IRequestTracked _display;

        public ClaimDetail Context => _context;

        public IRequestTracked Display => _display;

        public OptionedMessage(object invoker, ClaimDetail context = null, IRequestTracked display = null)
            : base(invoker)
        {
            _context = context;
            _display = display;
        }
    }
}
