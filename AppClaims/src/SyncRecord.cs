/*
 * Mutable record of sync metadata with value equality. Equals(object), Equals(SyncRecord), the
 * operators and GetHashCode all compare the same seven fields; Version and Checksum are ignored,
 * so records that differ only there are equal and hash alike.
 */
using System;

namespace App.Claims
{
    public sealed class SyncRecord : EntityBase<SyncRecord>, IEquatable<SyncRecord>
    {
        public string Key {
            get => key;
            set => key = value;
        }

        private string key;

        public string Name {
            get => name;
            set => name = value;
        }

        private string name;

        public string Code {
            get => code;
            set => code = value;
        }

        private string code;

        public string Description {
            get => description;
            set => description = value;
        }

        private string description;

        public int? Version {
            get => version;
            set => version = value;
        }

        private int? version;

        public long? CreatedTicks {
            get => createdTicks;
            set => createdTicks = value;
        }

        private long? createdTicks;

        public long? DeletedTicks {
            get => deletedTicks;
            set => deletedTicks = value;
        }

        private long? deletedTicks;

        public string FileName {
            get => fileName;
            set => fileName = value;
        }

        private string fileName;

        public string Checksum {
            get => checksum;
            set => checksum = value;
        }

        private string checksum;

        /// <inheritdoc/>
        public override bool Equals(object other) {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The exact runtime type must match; since the class is sealed, this only turns away
            // objects of other types.
            if (other.GetType() != GetType()) return false;
            return Equals((SyncRecord)other);
        }

        public bool Equals(SyncRecord other) {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Strings compare by ordinal value; nullable longs are equal when both are null or
            // both hold the same value.
            return Key == other.Key
                && Name == other.Name
                && Code == other.Code
                && Description == other.Description
                && CreatedTicks == other.CreatedTicks
                && DeletedTicks == other.DeletedTicks
                && FileName == other.FileName;
        }

        /// <summary>
        /// Built from the same fields as Equals so equal records hash alike; changing any of them
        /// after the record is put in a hash-based collection leaves it filed under its old hash.
        /// </summary>
        public override int GetHashCode() =>
            HashCode.Combine(Key, Name, Code, Description, CreatedTicks, DeletedTicks, FileName);

        /// <summary>
        /// Static object.Equals returns true for two nulls and false if only one is null; otherwise
        /// it calls the overridden Equals.
        /// </summary>
        public static bool operator ==(SyncRecord left, SyncRecord right) => Equals(left, right);

        public static bool operator !=(SyncRecord left, SyncRecord right) => !Equals(left, right);
    }
}
