/*
 * Payload message that adds an optional count and a flag; the two-argument constructor sets the
 * flag to false.
 */
namespace App.Claims
{
    internal sealed class CountMessage : PayloadHolder
    {
        private readonly int? count;
        private readonly bool isFlagged;

        public CountMessage(object value, int? count, bool isFlagged)
            : base(value)
        {
            this.count = count;
            this.isFlagged = isFlagged;
        }

        public CountMessage(object value, int? count)
            : this(value, count, false)
        {
            this.count = count;
        }

        /// <summary>
        /// Null when the caller passed no count.
        /// </summary>
        public int? Count => this.count;

        public bool IsFlagged => this.isFlagged;
    }
}
