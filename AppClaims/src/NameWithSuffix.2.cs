/*
 * Holds an integer suffix and a name and compares instances by value. Both Equals overloads and
 * GetHashCode use the same two fields, so equal instances hash alike.
 */
namespace App.Claims
{
    using System;

    public sealed class NameWithSuffix : IEquatable<NameWithSuffix>
    {
        private int suffix;
        private string name;

        /// <summary>
        /// The default instance is suffix 0 with an empty name, not a null name.
        /// </summary>
        public NameWithSuffix()
            : this(0, string.Empty)
        {
        }

        public NameWithSuffix(int suffix, string name)
        {
            this.Suffix = suffix;
            this.Name = name;
        }

        /// <summary>
        /// Both properties are settable and feed the hash, so an instance must not be changed while
        /// it is a dictionary key or set member.
        /// </summary>
        public int Suffix
        {
            get { return this.suffix; }
            set { this.suffix = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public bool Equals(NameWithSuffix other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The string == operator compares ordinally and treats two null names as equal.
            return this.Suffix == other.Suffix && this.Name == other.Name;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((NameWithSuffix)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.Suffix, this.Name);
        }
    }
}
