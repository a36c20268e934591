/*
 * Pairs a name with an optional value, both fixed at construction, because the constructor is
 * private and the setters are only called from it.
 */
namespace App.Claims
{
    internal sealed class NamedValue
    {
        private string _name;
        private object _value;

        private NamedValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Same result as Create(name, null), so Value is null.
        /// </summary>
        public static NamedValue Create(string name)
        {
            return new NamedValue(name, null);
        }

        /// <summary>
        /// Neither argument is checked, so a null name is stored as given.
        /// </summary>
        public static NamedValue Create(string name, object value)
        {
            return new NamedValue(name, value);
        }

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public object Value
        {
            get { return _value; }
            private set { _value = value; }
        }
    }
}
