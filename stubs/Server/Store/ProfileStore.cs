// The server's profile state: each person's contact details and communication preferences, the feedback members
// sent, and access verification (a policy the seeded account with no membership is on, linked to that account once
// its member proves it on the verification page). Seeded for the seeded member; routes change it under lock (store).
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed class FeedbackEntry
    {
        public Guid Oid { get; set; }

        public FeedbackReport Report { get; set; }

        public DateTimeOffset Received { get; set; }
    }

    // A membership whose account link is not made yet: linked when the member gives its number and their date of birth
    // on the verification page.
    public sealed class LinkablePolicy
    {
        public MembershipInfo Membership { get; set; }

        public long PersonId { get; set; }

        public DateTime DateOfBirth { get; set; }
    }

    public sealed class Verification
    {
        public string SessionId { get; set; }

        public Guid Oid { get; set; }

        public string ReturnUrl { get; set; }

        // Models.User.AccessVerificationStatus: 0 completed, 1 error, 2 in progress, 3 exceeded attempts.
        public int Status { get; set; } = 2;

        public int FailedAttempts { get; set; }
    }

    public sealed partial class MemoryStore
    {
        public const long LinkableMembershipNumber = 40055501;
        public const int LinkableSuffix = 1;
        public const int VerificationAttempts = 3;

        public Dictionary<long, ContactInfo> Contacts { get; } = new Dictionary<long, ContactInfo>
        {
            [700101] = new ContactInfo
            {
                Email = new EmailGroup { Primary = new EmailAddress { ContactId = 880002, Address = TestUsername, LocatorType = 5, ContactType = 2, IsVerified = true, IsValid = true } },
                Phone = new PhoneGroup { Mobile = new PhoneNumber { ContactId = 880003, Number = "0491570110", CountryCode = "AU", CountryIsdCode = "+61", LocatorType = 8, ContactType = 5, IsVerified = true, IsValid = true } },
                Addresses = new AddressSet
                {
                    Standard = new AddressPair
                    {
                        Residential = new PostalAddress { ContactId = 880001, AddressLine1 = "12 Example Street", Suburb = "Carlton", State = "VIC", PostCode = "3053", CountryCode = "AU", LocatorType = 1, ContactType = 1, IsVerified = true, IsValid = true, IsMembershipLevel = true },
                        Postal = new PostalAddress { ContactId = 880001, AddressLine1 = "12 Example Street", Suburb = "Carlton", State = "VIC", PostCode = "3053", CountryCode = "AU", LocatorType = 2, ContactType = 1, IsVerified = true, IsValid = true, IsMembershipLevel = true },
                        IsResidentialSameAsPostal = true,
                    },
                },
            },
        };

        public Dictionary<long, CommunicationPreferences> CommsPreferences { get; } = new Dictionary<long, CommunicationPreferences>
        {
            [700101] = new CommunicationPreferences
            {
                EssentialInformation = new List<CommunicationTopic>
                {
                    new CommunicationTopic { CommunicationPrefId = 990001, TopicId = 1, TopicName = "Membership and payments", ContactPreference = 2, OptIn = true },
                    new CommunicationTopic { CommunicationPrefId = 990002, TopicId = 2, TopicName = "Claims and benefits", ContactPreference = 2, OptIn = true },
                },
                MarketingTopics = new List<CommunicationTopic>
                {
                    new CommunicationTopic { CommunicationPrefId = 990010, TopicId = 10, TopicName = "Health and wellbeing", ContactPreference = 2, OptIn = true },
                    new CommunicationTopic { CommunicationPrefId = 990011, TopicId = 11, TopicName = "Member offers", ContactPreference = 2, OptIn = false },
                },
                ServiceCommunications = new ServiceCommunicationGroup
                {
                    MemberNumber = TestMembershipNumber,
                    ServiceSettings = new List<ServiceSetting>
                    {
                        new ServiceSetting { SettingName = "Payment reminders", Description = "A reminder before each payment", SettingType = "PaymentReminder", OptIn = true },
                    },
                },
            },
        };

        public CodeSet[] CommsPreferenceTopics { get; } =
        {
            new CodeSet { Name = "Essential information", Description = "About your cover, payments and claims", Codes = new[] { "1", "2" } },
            new CodeSet { Name = "Marketing", Description = "News and offers", Codes = new[] { "10", "11" } },
            new CodeSet { Name = "Service", Description = "Reminders", Codes = new[] { "PaymentReminder" } },
        };

        // Whether each person takes SMS messages.
        public Dictionary<long, bool> SmsOptIn { get; } = new Dictionary<long, bool> { [700101] = true };

        public List<FeedbackEntry> Feedback { get; } = new List<FeedbackEntry>();

        public Dictionary<string, Verification> Verifications { get; } = new Dictionary<string, Verification>();

        private static readonly CoveredPerson LinkableMember = Person(1, 700301, "Jamie", "Newman", "Male", new DateTime(1991, 9, 4), "CONTRIBUTOR", true, true);

        public List<LinkablePolicy> LinkablePolicies { get; } = new List<LinkablePolicy>
        {
            new LinkablePolicy
            {
                PersonId = 700301,
                DateOfBirth = new DateTime(1991, 9, 4),
                Membership = new MembershipInfo
                {
                    MembershipId = LinkableMembershipNumber,
                    MembershipSuffix = LinkableSuffix,
                    HashedMembershipIdentifier = "c2FtcGxlLW1lbWJlcnNoaXAtNDAwNTU1MDE=",
                    LoggedInPersonId = 700301,
                    ContributorPersonId = 700301,
                    LoggedInPerson = LinkableMember,
                    PersonsCovered = new[] { LinkableMember },
                    MembershipStatus = "COVERED",
                    Permissions = new[] { "AccessClaims", "AccessPeopleCovered", "UpdateContactDetails", "FindProvider" },
                    Cover = new PolicyDetails { PackageName = "Basic Extras", FamilyType = "SINGLE", State = "NSW", PackageCode = "BXE", FundId = 1 },
                    ConnectedCareItems = new ConnectedCare[0],
                },
            },
        };

        private long nextContactId = 881000;

        public long NewContactId() => nextContactId++;

        // The people covered by the memberships the account holds (an account holds one row per linked policy).
        public bool CanChange(Account account, long personId) =>
            account != null && Accounts.Where(a => a.Oid == account.Oid && Memberships.ContainsKey(a.MembershipNumber))
                .Any(a => Memberships[a.MembershipNumber].PersonsCovered?.Any(p => p.PersonId == personId) == true);

        // Links the policy to the account when the number and date of birth are the member's own on it.
        public bool TryLink(Guid oid, long membershipNumber, DateTime dateOfBirth)
        {
            var policy = LinkablePolicies.FirstOrDefault(p => p.Membership.MembershipId == membershipNumber && p.DateOfBirth == dateOfBirth.Date);
            var account = FindAccount(oid);
            if (policy == null || account == null)
            {
                return false;
            }

            LinkablePolicies.Remove(policy);
            Memberships[membershipNumber] = policy.Membership;

            // An account that held none takes the policy on its own row; one that holds others gets a row for it.
            var row = Accounts.FirstOrDefault(a => a.Oid == oid && a.MembershipNumber == 0);
            if (row == null)
            {
                Accounts.Add(row = new Account { Oid = account.Oid, Username = account.Username, Password = account.Password, Email = account.Email, Mobile = account.Mobile });
            }

            row.PersonId = policy.PersonId;
            row.MembershipNumber = membershipNumber;
            row.Suffix = policy.Membership.MembershipSuffix ?? 0;
            return true;
        }
    }
}
