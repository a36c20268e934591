/*
 * Holds a member's ids, names and email as a read-only snapshot that only the two static factories
 * can build, since the constructor is private.
 */
namespace App.Claims
{
    public sealed class MemberProfile
    {
        private MemberProfile()
        {
        }

        public bool IsValid { get; private set; }

        public int MembershipId { get; private set; }

        public int Suffix { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string EmailAddress { get; private set; }

        /// <summary>
        /// Only IsValid is set, to false; the ids stay 0 and the strings stay null.
        /// </summary>
        public static MemberProfile Invalid()
        {
            return new MemberProfile { IsValid = false };
        }

        /// <summary>
        /// A null id becomes 0, so a null suffix gives Suffix 0; the strings are stored as passed,
        /// null included.
        /// </summary>
        public static MemberProfile Create(int? membershipId, int? suffix, string firstName, string lastName, string emailAddress)
        {
            return new MemberProfile
            {
                MembershipId = membershipId.GetValueOrDefault(),
                Suffix = suffix.GetValueOrDefault(),
                FirstName = firstName,
                LastName = lastName,
                EmailAddress = emailAddress,
                IsValid = true,
            };
        }
    }
}
