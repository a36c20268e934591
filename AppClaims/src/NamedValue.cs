/*
 * Pairs a name with an optional value; the private constructor means instances come only from the
 * two factories, and neither property changes afterward.
 */
namespace App.Claims
{
    internal sealed class NamedValue
    {
        private NamedValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Leaves Value null, which looks the same as calling CreateWithValue with a null value.
        /// </summary>
        public static NamedValue Create(string name)
        {
            return new NamedValue(name, null);
        }

        public static NamedValue CreateWithValue(string name, object value)
        {
            return new NamedValue(name, value);
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
