/*
 * Two member identities count as equal when they share a membership number and suffix, and the
 * hash uses that same pair. The single shared comparer is created lazily on first access.
 */
using System;
using System.Collections.Generic;

namespace App.Claims
{
    internal sealed partial class MembershipComparer : IEqualityComparer<IMemberIdentity>
    {
        private static MembershipComparer instance;

        public static MembershipComparer Instance
        {
            get
            {
                var comparer = instance;
                if (comparer is null)
                {
                    comparer = new MembershipComparer();
                    instance = comparer;
                }

                return comparer;
            }
        }

        private MembershipComparer()
        {
        }

        public bool Equals(IMemberIdentity x, IMemberIdentity y)
        {
            int? leftSuffix = default, rightSuffix = default;
            // Interface operands make this a reference check. It returns true both for the same
            // object and for two nulls, before the separate null checks run.
            if (x == y)
            {
                return true;
            }

            if (x is null)
            {
                return false;
            }

            if (y is null)
            {
                return false;
            }

            if (x.MembershipNumber == y.MembershipNumber)
            {
                // The suffixes are held as int?, so two null suffixes compare equal.
                leftSuffix = x.Suffix;
                rightSuffix = y.Suffix;
                return leftSuffix == rightSuffix;
            }

            return false;
        }

        public int GetHashCode(IMemberIdentity x)
        {
            // The hash is built from exactly the fields Equals compares, so equal identities
            // always hash alike.
            return HashCode.Combine(x.MembershipNumber, x.Suffix);
        }
    }
}
