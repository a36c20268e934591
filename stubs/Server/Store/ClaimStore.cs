// The server's claims, in the app's own claim models: the claim types (modalities) it offers, providers and the items
// they bill, each person's extras benefits (annual limit, amount used, share of the fee paid back), the claims of each
// membership (a seeded history, then each submitted claim under a new claim number) and the receipts kept with them.
// Assess works out a claim's benefit from the benefits; routes call it under lock (store).
using System;
using System.Collections.Generic;
using System.Linq;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace Stubs.Server
{
    /// <summary>An extras benefit of a membership: the claim types it pays, its share of the fee and each person's annual limit.</summary>
    public sealed class ExtrasBenefit
    {
        public long Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public int[] ModalityIds { get; set; }

        public decimal Rate { get; set; }

        public decimal Limit { get; set; }

        /// <summary>Benefit paid this year, by person suffix.</summary>
        public Dictionary<int, decimal> Used { get; } = new Dictionary<int, decimal>();

        public decimal Remaining(int suffix) => Math.Max(0, this.Limit - this.Used.GetValueOrDefault(suffix));
    }

    public sealed class StoredReceipt
    {
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public byte[] Content { get; set; }

        public DateTimeOffset Received { get; set; }
    }

    /// <summary>An item of a claim as the server assesses it, whatever the request model it came in.</summary>
    public sealed class ClaimLine
    {
        public int Suffix { get; set; }

        public DateTime DateOfService { get; set; }

        public string ProcedureCode { get; set; }

        public string Description { get; set; }

        public int Quantity { get; set; }

        public decimal Billed { get; set; }

        public decimal? MedicareBenefit { get; set; }
    }

    public sealed partial class MemoryStore
    {
        public const decimal PharmacyCoPayment = 31.60m;

        public List<ClaimForm> ClaimTypes { get; } = new List<ClaimForm>
        {
            new ClaimForm { ModalityId = 1, Name = "Dental", FormType = ClaimFormType.Basic, DisplayOrder = 1, DescriptionHtml = "<p>General and major dental.</p>", UploadDescription = "Your itemised dental invoice" },
            new ClaimForm { ModalityId = 2, Name = "Physiotherapy", FormType = ClaimFormType.Basic, DisplayOrder = 2, DescriptionHtml = "<p>Physiotherapy consultations.</p>", UploadDescription = "Your physiotherapy receipt" },
            new ClaimForm { ModalityId = 3, Name = "Remedial massage", FormType = ClaimFormType.BasicNoReceipt, DisplayOrder = 3, DescriptionHtml = "<p>Remedial massage by a recognised therapist.</p>", HasCriteria = true },
            new ClaimForm { ModalityId = 4, Name = "Pharmacy", FormType = ClaimFormType.Pharmacy, DisplayOrder = 4, DescriptionHtml = "<p>Prescriptions not on the PBS.</p>", UploadDescription = "Your pharmacy receipt" },
            new ClaimForm { ModalityId = 5, Name = "Doctor visit", FormType = ClaimFormType.DomesticMedical, DisplayOrder = 5, DescriptionHtml = "<p>The gap after Medicare for a GP or specialist.</p>", UploadDescription = "Your doctor's invoice and Medicare statement" },
            new ClaimForm { ModalityId = 6, Name = "OSHC doctor", FormType = ClaimFormType.OshcMedical, DisplayOrder = 6, DescriptionHtml = "<p>Doctor visits on overseas student cover.</p>", UploadDescription = "Your doctor's invoice" },
            new ClaimForm { ModalityId = 7, Name = "OSHC other", FormType = ClaimFormType.Other, DisplayOrder = 7, DescriptionHtml = "<p>Other services on overseas student cover.</p>", UploadDescription = "Your invoice" },
            new ClaimForm
            {
                ModalityId = 8, Name = "Ambulance", FormType = ClaimFormType.Generic, DisplayOrder = 8, HasAccidentQuestionSet = true,
                DescriptionHtml = "<p>Ambulance attendance and transport.</p>", UploadDescription = "Your ambulance invoice",
                QuestionSections = new[]
                {
                    new GenericQuestionSection
                    {
                        Id = "attendance", Title = "The attendance",
                        Questions = new[]
                        {
                            new ClaimQuestion2 { Id = "date", Question = "When did the ambulance attend?", Summary = "Date attended", Type = GenericClaimQuestionType.String },
                            new ClaimQuestion2 { Id = "transported", Question = "Were you taken to hospital?", Summary = "Taken to hospital", Type = GenericClaimQuestionType.Bool },
                        },
                    },
                },
            },
        };

        public List<HealthProvider> Providers { get; } = new List<HealthProvider>
        {
            new HealthProvider { ProviderId = "2401234A", ProviderName = "Carlton Dental", Initials = "CD", Address1 = "101 Lygon Street", Address2 = "Carlton", State = "VIC", Postcode = "3053", ModalityIds = new long[] { 1 }, IsMemberFirst = true },
            new HealthProvider { ProviderId = "2405678B", ProviderName = "Parkville Physio", Initials = "PP", Address1 = "8 Royal Parade", Address2 = "Parkville", State = "VIC", Postcode = "3052", ModalityIds = new long[] { 2 } },
            new HealthProvider { ProviderId = "2409012C", ProviderName = "Fitzroy Remedial Massage", Initials = "FM", Address1 = "40 Brunswick Street", Address2 = "Fitzroy", State = "VIC", Postcode = "3065", ModalityIds = new long[] { 3 } },
            new HealthProvider { ProviderId = "2403456D", ProviderName = "Carlton Pharmacy", Initials = "CP", Address1 = "150 Elgin Street", Address2 = "Carlton", State = "VIC", Postcode = "3053", ModalityIds = new long[] { 4 } },
            new HealthProvider { ProviderId = "2407890E", ProviderName = "Dr Jordan Lee", Initials = "JL", Address1 = "12 Grattan Street", Address2 = "Carlton", State = "VIC", Postcode = "3053", ModalityIds = new long[] { 5, 6 } },
        };

        /// <summary>The items each claim type takes, by modality id.</summary>
        public Dictionary<long, DentalProcedure[]> TreatmentItems { get; } = new Dictionary<long, DentalProcedure[]>
        {
            [1] = new[]
            {
                new DentalProcedure { ItemId = 11, ProcedureCode = "012", Description = "Periodic oral examination", ModalityId = 1 },
                new DentalProcedure { ItemId = 114, ProcedureCode = "114", Description = "Removal of calculus", ModalityId = 1 },
                new DentalProcedure { ItemId = 521, ProcedureCode = "521", Description = "Adhesive restoration, one surface", ModalityId = 1, ToothIdRequired = true },
                new DentalProcedure { ItemId = 881, ProcedureCode = "881", Description = "Orthodontic treatment", ModalityId = 1 },
            },
            [2] = new[]
            {
                new DentalProcedure { ItemId = 501, ProcedureCode = "500", Description = "Initial consultation", ModalityId = 2 },
                new DentalProcedure { ItemId = 506, ProcedureCode = "505", Description = "Subsequent consultation", ModalityId = 2 },
            },
            [3] = new[] { new DentalProcedure { ItemId = 301, ProcedureCode = "301", Description = "Remedial massage, 60 minutes", ModalityId = 3 } },
            [4] = new[] { new DentalProcedure { ItemId = 401, ProcedureCode = "PRES", Description = "Prescription medicine", ModalityId = 4 } },
            [5] = new[]
            {
                new DentalProcedure { ItemId = 23, ProcedureCode = "23", Description = "GP consultation, level B", ModalityId = 5 },
                new DentalProcedure { ItemId = 104, ProcedureCode = "104", Description = "Specialist, initial attendance", ModalityId = 5 },
            },
            [6] = new[] { new DentalProcedure { ItemId = 623, ProcedureCode = "23", Description = "GP consultation, level B", ModalityId = 6 } },
        };

        /// <summary>Each membership's extras benefits.</summary>
        public Dictionary<long, List<ExtrasBenefit>> Benefits { get; } = new Dictionary<long, List<ExtrasBenefit>>
        {
            [TestMembershipNumber] = new List<ExtrasBenefit>
            {
                new ExtrasBenefit { Id = 9101, Code = "DEN", Name = "Dental", ModalityIds = new[] { 1 }, Rate = 0.60m, Limit = 1000m },
                new ExtrasBenefit { Id = 9102, Code = "PHY", Name = "Physiotherapy", ModalityIds = new[] { 2 }, Rate = 0.70m, Limit = 600m },
                new ExtrasBenefit { Id = 9103, Code = "MAS", Name = "Remedial massage", ModalityIds = new[] { 3 }, Rate = 0.50m, Limit = 300m },
                new ExtrasBenefit { Id = 9104, Code = "PHA", Name = "Pharmacy", ModalityIds = new[] { 4 }, Rate = 1.00m, Limit = 400m },
                new ExtrasBenefit { Id = 9105, Code = "MED", Name = "Medical gap", ModalityIds = new[] { 5 }, Rate = 1.00m, Limit = 500m },
            },
        };

        public Dictionary<long, List<ClaimHeader>> Claims { get; } = new Dictionary<long, List<ClaimHeader>>();

        /// <summary>Receipts kept with each claim, by claim number.</summary>
        public Dictionary<string, List<StoredReceipt>> Receipts { get; } = new Dictionary<string, List<StoredReceipt>>();

        public long LastClaimNumber { get; set; } = 5100000;

        public ClaimForm FindClaimType(int modalityId) => this.ClaimTypes.FirstOrDefault(c => c.ModalityId == modalityId);

        public HealthProvider FindProvider(string providerNumber) =>
            this.Providers.FirstOrDefault(p => string.Equals(p.ProviderId, providerNumber, StringComparison.OrdinalIgnoreCase));

        public List<ClaimHeader> ClaimsOf(long membershipNumber)
        {
            if (!this.Claims.TryGetValue(membershipNumber, out var claims))
            {
                this.Claims[membershipNumber] = claims = new List<ClaimHeader>();
                if (membershipNumber == TestMembershipNumber)
                {
                    this.SeedClaims(claims);
                }
            }

            return claims;
        }

        /// <summary>The claims of one person: those with an item for the person or claimed by the person.</summary>
        public IEnumerable<ClaimHeader> ClaimsOfPerson(long membershipNumber, int suffix) =>
            this.ClaimsOf(membershipNumber).Where(c => c.ClaimantSuffix == suffix || (c.Items?.Any(i => i.Suffix == suffix) ?? false));

        public ClaimHeader FindClaim(long membershipNumber, string claimNumber) =>
            this.ClaimsOf(membershipNumber).FirstOrDefault(c => c.ClaimNumber == claimNumber);

        /// <summary>
        /// Takes a claim: a new claim number, the lines assessed against the membership's benefits now, or left for
        /// the receipts (<paramref name="awaitingReceipts"/>) or for an assessor (<paramref name="manual"/>).
        /// </summary>
        public ClaimHeader AddClaim(long membershipNumber, ClaimForm type, HealthProvider provider, int claimantSuffix, IList<ClaimLine> lines, string email, bool awaitingReceipts, bool manual)
        {
            var claim = new ClaimHeader
            {
                ClaimNumber = (++this.LastClaimNumber).ToString(System.Globalization.CultureInfo.InvariantCulture),
                ModalityId = type.ModalityId,
                SubmittedDate = DateTime.UtcNow,
                ClaimType = type.FormType == ClaimFormType.DomesticMedical || type.FormType == ClaimFormType.OshcMedical ? ClaimType.Medical : ClaimType.Extras,
                Provider = provider,
                ClaimantSuffix = claimantSuffix,
                Email = email,
                TotalFeeCharged = lines.Sum(l => l.Billed),
                Items = lines.Select((l, i) => new ClaimItem3
                {
                    ItemId = i + 1,
                    ItemIdAsString = (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    Suffix = l.Suffix,
                    DateOfService = l.DateOfService,
                    ProcedureCode = l.ProcedureCode,
                    ProcedureDescription = l.Description,
                    Quantity = l.Quantity,
                    BilledAmount = l.Billed,
                    MedicareBenefit = l.MedicareBenefit,
                    NumberOfPatients = 1,
                }).ToArray(),
            };

            if (manual)
            {
                this.SetPending(claim, Status.ReferredForManualAssessment, ClaimResultStatus.AssessmentRequired, "Referred to an assessor");
            }
            else if (awaitingReceipts)
            {
                this.SetPending(claim, Status.ReceiptsRequested, ClaimResultStatus.ActionRequired, "Receipts needed");
            }
            else
            {
                this.Assess(membershipNumber, claim);
            }

            this.ClaimsOf(membershipNumber).Insert(0, claim);
            return claim;
        }

        /// <summary>
        /// The benefit of each item: the share of the fee the item's benefit pays (a doctor's fee less Medicare's
        /// benefit, a prescription less its co-payment), no more than what is left of the person's annual limit.
        /// An item no benefit takes, or past the limit, pays nothing. A claim paying something is paid, else rejected.
        /// </summary>
        public void Assess(long membershipNumber, ClaimHeader claim)
        {
            var benefits = this.Benefits.GetValueOrDefault(membershipNumber) ?? new List<ExtrasBenefit>();
            var benefit = benefits.FirstOrDefault(b => b.ModalityIds.Contains(claim.ModalityId.GetValueOrDefault()));
            var type = this.FindClaimType(claim.ModalityId.GetValueOrDefault());
            foreach (var item in claim.Items ?? new ClaimItem3[0])
            {
                decimal paid = 0;
                string message;
                if (benefit == null)
                {
                    message = "Not covered by your extras";
                }
                else
                {
                    var charge = item.BilledAmount.GetValueOrDefault();
                    if (type?.FormType == ClaimFormType.DomesticMedical)
                    {
                        charge -= item.MedicareBenefit.GetValueOrDefault();
                    }
                    else if (type?.FormType == ClaimFormType.Pharmacy)
                    {
                        charge -= PharmacyCoPayment * Math.Max(1, item.Quantity.GetValueOrDefault(1));
                    }

                    paid = Math.Min(Math.Round(Math.Max(0, charge) * benefit.Rate, 2, MidpointRounding.AwayFromZero), benefit.Remaining(item.Suffix));
                    benefit.Used[item.Suffix] = benefit.Used.GetValueOrDefault(item.Suffix) + paid;
                    message = paid > 0 ? "Benefit paid" : benefit.Remaining(item.Suffix) == 0 ? "Annual limit reached" : "No benefit payable";
                }

                item.BenefitPaid = paid;
                item.PaymentMethod = ClaimPaymentMethod.Eft;
                item.Result = new ClaimResult
                {
                    ResultCode = paid > 0 ? "P" : "R",
                    ResultMessage = message,
                    ResultStatus = paid > 0 ? ClaimResultStatus.Paid : ClaimResultStatus.NoBenefitsPayable,
                };
            }

            claim.TotalBenefitPaid = claim.Items?.Sum(i => i.BenefitPaid.GetValueOrDefault()) ?? 0;
            claim.Status = claim.TotalBenefitPaid > 0 ? Status.Paid : Status.Rejected;
            claim.IsPending = false;
        }

        private void SetPending(ClaimHeader claim, Status status, ClaimResultStatus result, string message)
        {
            claim.Status = status;
            claim.IsPending = true;
            foreach (var item in claim.Items ?? new ClaimItem3[0])
            {
                item.Result = new ClaimResult { ResultCode = "A", ResultMessage = message, ResultStatus = result };
            }
        }

        private void SeedClaims(List<ClaimHeader> claims)
        {
            var today = DateTime.UtcNow.Date;
            var dental = this.FindClaimType(1);
            var physio = this.FindClaimType(2);
            var line = new Func<int, int, string, string, decimal, ClaimLine>((suffix, daysAgo, code, description, billed) =>
                new ClaimLine { Suffix = suffix, DateOfService = today.AddDays(-daysAgo), ProcedureCode = code, Description = description, Quantity = 1, Billed = billed });

            // Oldest first: each is assessed against the limits as it comes, as on the day it was claimed.
            foreach (var (type, provider, lines, daysAgo) in new[]
            {
                (dental, "2401234A", new[] { line(1, 120, "012", "Periodic oral examination", 95m), line(1, 120, "114", "Removal of calculus", 140m) }, 119),
                (physio, "2405678B", new[] { line(2, 60, "500", "Initial consultation", 110m) }, 59),
                (physio, "2405678B", new[] { line(2, 45, "505", "Subsequent consultation", 90m) }, 44),
                (dental, "2401234A", new[] { line(3, 20, "012", "Periodic oral examination", 95m) }, 19),
            })
            {
                var claim = this.AddClaim(TestMembershipNumber, type, this.FindProvider(provider), lines[0].Suffix, lines, TestUsername, false, false);
                claim.SubmittedDate = today.AddDays(-daysAgo);
            }

            // One still waiting for its receipts.
            var waiting = this.AddClaim(TestMembershipNumber, physio, this.FindProvider("2405678B"), 1, new[] { line(1, 5, "500", "Initial consultation", 110m) }, TestUsername, true, false);
            waiting.SubmittedDate = today.AddDays(-4);
            claims.Sort((a, b) => b.SubmittedDate.CompareTo(a.SubmittedDate));
        }
    }
}
