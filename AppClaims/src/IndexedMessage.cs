/*
 * Message carrying a nullable category number, exposed as Index, and a from-notifications flag,
 * exposed as Highlighted.
 */
namespace App.Claims
{
    internal sealed class IndexedMessage : MessageBase
    {
        private readonly int? _categoryNumber;

        private readonly bool _fromNotifications;

        public int? Index => _categoryNumber;

        public bool Highlighted => _fromNotifications;

        public IndexedMessage(object invoker, int? categoryNumber, bool fromNotifications)
            : base(invoker)
        {
            _categoryNumber = categoryNumber;
            _fromNotifications = fromNotifications;
        }

        /// <summary>
        /// Chains to the three-argument constructor with the flag false, so Highlighted is false,
        /// and a null category leaves Index null.
        /// </summary>
        public IndexedMessage(object invoker, int? categoryNumber)
            : this(invoker, categoryNumber, false)
        {
            _categoryNumber = categoryNumber;
        }
    }
}
