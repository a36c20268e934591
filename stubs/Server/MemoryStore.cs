// The server's state, in memory: accounts that can sign in, memberships, sessions and sign-in grants.
// Seeded with a member who holds two memberships (their own of three people, with a domestic GP connected-care item, and
// a partner's) and an account that holds none yet (ProfileStore: access verification links one); routes read and change
// it under lock (store).
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed class Account
    {
        public Guid Oid { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        public long PersonId { get; set; }

        // 0 (with Suffix 0) on the row of an account that holds no membership yet.
        public long MembershipNumber { get; set; }

        public int Suffix { get; set; }
    }

    public sealed class Session
    {
        public Guid Id { get; set; }

        public Guid Oid { get; set; }

        public long MembershipNumber { get; set; }

        public int Suffix { get; set; }

        public string Platform { get; set; }

        public string Version { get; set; }

        public DateTimeOffset Created { get; set; }
    }

    public sealed class SignInGrant
    {
        public Guid Oid { get; set; }

        public string ClientId { get; set; }

        public string RedirectUri { get; set; }

        public string Scope { get; set; }

        public string Nonce { get; set; }

        public string CodeChallenge { get; set; }

        public string CodeChallengeMethod { get; set; }

        public Guid SessionIdentifier { get; set; }

        public DateTimeOffset AuthTime { get; set; }

        public DateTimeOffset Expires { get; set; }
    }

    public sealed partial class MemoryStore
    {
        public const string TestUsername = "alex.sample@insurer.example";
        public const string TestPassword = "Sample-Pass1";
        public const long TestMembershipNumber = 40012345;
        public const int TestSuffix = 1;
        public const long SecondMembershipNumber = 40067890;
        public const int SecondSuffix = 2;
        public const string UnlinkedUsername = "jamie.new@insurer.example";
        public const string UnlinkedPassword = "Sample-Pass2";

        public List<Account> Accounts { get; } = new List<Account>();

        public Dictionary<long, MembershipInfo> Memberships { get; } = new Dictionary<long, MembershipInfo>();

        public Dictionary<Guid, Session> Sessions { get; } = new Dictionary<Guid, Session>();

        public Dictionary<string, SignInGrant> AuthorizationCodes { get; } = new Dictionary<string, SignInGrant>();

        public Dictionary<string, SignInGrant> RefreshTokens { get; } = new Dictionary<string, SignInGrant>();

        public CardConfiguration Configuration { get; set; }

        public PinningConfiguration Pinning { get; set; }

        public MemoryStore()
        {
            Seed();
        }

        // The learn-more page of the domestic GP service (connectedCareUrl in the membership), served by CoverRoutes.
        public const string DomesticGpPagePath = "/connected-care/domestic-gp";

        public void PublishConnectedCarePages(string baseUrl)
        {
            foreach (var item in Memberships.Values.SelectMany(m => m.ConnectedCareItems ?? new ConnectedCare[0]).Where(c => c.ConnectedCareType == "DomesticGp"))
            {
                item.ConnectedCareUrl = baseUrl + DomesticGpPagePath;
            }
        }

        public Account FindAccount(string username, string password) =>
            Accounts.FirstOrDefault(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase) && a.Password == password);

        public Account FindAccount(Guid oid) => Accounts.FirstOrDefault(a => a.Oid == oid);

        // The account holds a row per linked policy (same Oid); no suffix: the account's row on that membership.
        public MembershipInfo FindMembership(Account account, long membershipNumber, int? suffix) =>
            account != null && Accounts.Any(a => a.Oid == account.Oid && a.MembershipNumber == membershipNumber && (suffix == null || a.Suffix == suffix))
                && Memberships.TryGetValue(membershipNumber, out var membership) ? membership : null;

        private void Seed()
        {
            var today = DateTime.UtcNow.Date;
            var joined = new DateTime(2015, 7, 1, 0, 0, 0, DateTimeKind.Utc);
            var paidTo = new DateTime(today.Year, today.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);

            var member = Person(1, 700101, "Alex", "Sample", "Female", new DateTime(1984, 3, 12), "CONTRIBUTOR", true, true);
            var partner = Person(2, 700102, "Sam", "Sample", "Male", new DateTime(1982, 11, 2), "PARTNER", true, false);
            var child = Person(3, 700103, "Riley", "Sample", "Female", new DateTime(2016, 5, 20), "DAUGHTER", false, false);

            foreach (var (personId, number, suffix) in new[] { (member.PersonId.Value, TestMembershipNumber, TestSuffix), (700201L, SecondMembershipNumber, SecondSuffix) })
            {
                Accounts.Add(new Account
                {
                    Oid = new Guid("6b0d1c52-3f7e-4a8e-9a53-2d5c1e7f4b10"),
                    Username = TestUsername,
                    Password = TestPassword,
                    Email = TestUsername,
                    Mobile = "0491570110",
                    PersonId = personId,
                    MembershipNumber = number,
                    Suffix = suffix,
                });
            }

            Accounts.Add(new Account
            {
                Oid = new Guid("0f4e8a27-91c3-4d65-b8a2-7e3d5c19a604"),
                Username = UnlinkedUsername,
                Password = UnlinkedPassword,
                Email = UnlinkedUsername,
                Mobile = "0491570220",
                PersonId = 700301,
            });

            Memberships[TestMembershipNumber] = new MembershipInfo
            {
                MembershipId = TestMembershipNumber,
                MembershipSuffix = TestSuffix,
                HashedMembershipIdentifier = "c2FtcGxlLW1lbWJlcnNoaXAtNDAwMTIzNDU=",
                LoggedInPersonId = member.PersonId,
                ContributorPersonId = member.PersonId,
                LoggedInPerson = member,
                PersonsCovered = new[] { member, partner, child },
                MembershipStatus = "COVERED",
                IsCorporatePayrollDeduction = false,
                IsOverseasMembership = false,
                IsInArrears = false,
                IsPackagedProduct = true,
                Permissions = new[]
                {
                    "AccessClaims", "AccessInbox", "AccessPayment", "AccessOffers", "AccessExtrasUsage", "MakeClaim",
                    "EstimateExtrasBenefit", "DownloadMyStatements", "AccessPeopleCovered", "UpdateContactDetails",
                    "FindProvider", "FieldCurrentCover", "FieldCoverUntil", "FieldNextPaymentDate", "FieldPaymentType",
                    "FieldPremium", "FieldFamilyType", "FieldMemberSince", "AccountNav", "SetClaimAuthority",
                },
                ContactInformation = new ContactDetails
                {
                    Addresses = new[]
                    {
                        new Address
                        {
                            AddressLine1 = "12 Example Street", Suburb = "Carlton", State = "VIC", PostCode = "3053", CountryCode = "AU",
                            IsMembershipLevel = true, AddressType = "Residential", ContactId = 880001, PersonId = member.PersonId.Value,
                            IsValid = true, IsInUse = true, IsPreferred = true, StartDate = joined, IsLoggedInUsers = true,
                        },
                    },
                    Contacts = new[]
                    {
                        new PersonContact
                        {
                            ContactType = "Email", Detail = TestUsername, ContactId = 880002, PersonId = member.PersonId.Value,
                            IsValid = true, IsInUse = true, IsPreferred = true, StartDate = joined, IsLoggedInUsers = true,
                        },
                        new PersonContact
                        {
                            ContactType = "Mobile", Detail = "0491570110", CountryIsdCode = "61", ContactId = 880003, PersonId = member.PersonId.Value,
                            IsValid = true, IsInUse = true, IsPreferred = true, StartDate = joined, IsLoggedInUsers = true,
                        },
                    },
                },
                Cover = new PolicyDetails
                {
                    MembershipStartDate = joined,
                    FundId = 1,
                    State = "VIC",
                    PackageCode = "GHE",
                    PackageName = "Gold Hospital and Extras",
                    FamilyType = "FAMILY",
                    TotalAmount = 5412.60,
                    MonthlyAmount = 451.05,
                    StartDate = new DateTime(today.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                    RateRebate = 24.608,
                    Rebate = 24.608,
                    RebateAsString = "24.608%",
                    DatePaidFrom = paidTo.AddMonths(-1),
                    DatePaidTo = paidTo,
                    PaymentFrequency = "Monthly",
                    AccessibleToEstimates = true,
                    AccessibleToLimits = true,
                    AccessibleToTaxStatement = true,
                    RebateIsRegistered = true,
                    SelectedServicesAvailable = true,
                    ProductDetailsForCover = new ProductSelection
                    {
                        HospitalProduct = new ProductOption { OptId = "H100", Name = "Gold Hospital", CoverLevel = "Top", Excess = 500, Amount = "312.40", CoverDescription = "Gold hospital cover" },
                        AncillaryProduct = new ProductOption { OptId = "A200", Name = "Top Extras", CoverLevel = "Top", Amount = "138.65", CoverDescription = "Top extras cover", ExtraPaidBack = "70%" },
                        HasCoPayment = "false",
                        Excess = 500,
                        PackageOnSale = true,
                        HospitalOptId = "H100",
                        AncillaryOptId = "A200",
                        HasHospitalAndExtras = true,
                        AncillaryProductExists = true,
                    },
                },
                Financials = new PaymentDetails
                {
                    DirectDebit = new PaymentAccount
                    {
                        AccountType = "Bank", FinancialAccountType = "BANK", Bsb = "063000", AccountName = "A Sample", AccountNumber = "****5678",
                        Institute = new BankInstitute { Bsb = "063000", Name = "Example Bank", Address = "1 Bank Place, Melbourne VIC" },
                        ScheduleProcessDate = paidTo, AuthorityProvided = true,
                    },
                    DirectCredit = new PaymentAccount
                    {
                        AccountType = "Bank", FinancialAccountType = "BANK", Bsb = "063000", AccountName = "A Sample", AccountNumber = "****5678",
                        Institute = new BankInstitute { Bsb = "063000", Name = "Example Bank", Address = "1 Bank Place, Melbourne VIC" },
                        AuthorityProvided = true,
                    },
                    PremiumAmount = 451.05m,
                    DatePaidFrom = paidTo.AddMonths(-1),
                    DatePaidTo = paidTo,
                    PremiumDateTo = paidTo,
                    Frequency = "Monthly",
                    PaymentSchedule = paidTo,
                    PaymentType = "DIRECT_DEBIT",
                },
                MembershipPaymentDetails = new CoverPremiumDetails
                {
                    CurrentCoverEffectiveDate = new DateTime(today.Year, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                    CoveredUntilDate = paidTo,
                    LastPaymentReceivedDate = paidTo.AddMonths(-1),
                    PaymentFrequency = "Monthly",
                    CertifiedEntryAgeOfContributor = "31",
                    CertifiedEntryAgeOfPartner = "33",
                    Premium = 451.05m,
                },
                // The member's domestic GP service (connected care): its learn-more page is on this server
                // (PublishConnectedCarePages, once the server's address is known).
                ConnectedCareItems = new[] { new ConnectedCare { ConnectedCareType = "DomesticGp", IsConnectedCareEligible = true } },
            };

            // The member's second membership: a partner's, where the member is covered as the partner.
            var secondMember = Person(2, 700201, "Alex", "Sample", "Female", new DateTime(1984, 3, 12), "PARTNER", true, true);
            Memberships[SecondMembershipNumber] = new MembershipInfo
            {
                MembershipId = SecondMembershipNumber,
                MembershipSuffix = SecondSuffix,
                HashedMembershipIdentifier = "c2FtcGxlLW1lbWJlcnNoaXAtNDAwNjc4OTA=",
                LoggedInPersonId = 700201,
                ContributorPersonId = 700200,
                LoggedInPerson = secondMember,
                PersonsCovered = new[] { Person(1, 700200, "Jordan", "Example", "Male", new DateTime(1980, 8, 30), "CONTRIBUTOR", true, false), secondMember },
                MembershipStatus = "COVERED",
                Permissions = new[] { "AccessClaims", "AccessPeopleCovered", "UpdateContactDetails", "FindProvider" },
                Cover = new PolicyDetails { PackageName = "Silver Extras", FamilyType = "COUPLE", State = "NSW", PackageCode = "SXE", FundId = 1 },
                ConnectedCareItems = new ConnectedCare[0],
            };

            Configuration = new CardConfiguration
            {
                Metadata = new KeyValueItem[0],
                ToggledFeatures = 0,
                IncludedFeatures = 0,
            };

            Pinning = new PinningConfiguration { PinningKeys = new KeyValueItem[0] };
        }

        private static CoveredPerson Person(int suffix, long personId, string firstName, string lastName, string gender, DateTime dateOfBirth, string relation, bool onlineAuthority, bool loggedIn) =>
            new CoveredPerson
            {
                Suffix = suffix, PersonId = personId, FirstName = firstName, LastName = lastName, Gender = gender, Relation = relation,
                DateOfBirth = DateTime.SpecifyKind(dateOfBirth, DateTimeKind.Utc), OnlineAuthority = onlineAuthority, LoggedIn = loggedIn,
            };
    }
}
