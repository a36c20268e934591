// The server's claims, in the app's own claim models: the claim types (modalities) it offers and the extras benefit each
// pays from (ExtrasStore's benefits and their use), the providers claims name and the items they bill, the claims of each
// membership (a seeded history that the year's use stands for, then each submitted claim under a new claim number) and
// the receipts kept with them. Assess works out a claim's benefit; routes call it under lock (store).
using System;
using System.Collections.Generic;
using System.Linq;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace Stubs.Server
{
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

        /// <summary>The extras benefit (ExtrasStore's code) each claim type pays from; a claim type without one is not covered.</summary>
        public Dictionary<int, string> ClaimTypeBenefits { get; } = new Dictionary<int, string> { [1] = "DEN-GEN", [2] = "PHY-TRT", [9] = "OPT-GLS" };

        public List<ClaimForm> ClaimTypes { get; } = new List<ClaimForm>
        {
            new ClaimForm { ModalityId = 1, Name = "Dental", FormType = ClaimFormType.Basic, DisplayOrder = 1, DescriptionHtml = "<p>General and major dental.</p>", UploadDescription = "Your itemised dental invoice" },
            new ClaimForm { ModalityId = 2, Name = "Physiotherapy", FormType = ClaimFormType.Basic, DisplayOrder = 2, DescriptionHtml = "<p>Physiotherapy consultations.</p>", UploadDescription = "Your physiotherapy receipt" },
            new ClaimForm { ModalityId = 9, Name = "Optical", FormType = ClaimFormType.Basic, DisplayOrder = 3, DescriptionHtml = "<p>Prescription glasses and contact lenses.</p>", UploadDescription = "Your optical receipt" },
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

        /// <summary>The providers claims name (those of find-a-provider under the same provider numbers, and more).</summary>
        public List<HealthProvider> ClaimProviders { get; } = new List<HealthProvider>
        {
            new HealthProvider { ProviderId = "2401001A", ProviderName = "Harbour Dental", Initials = "MC", Address1 = "1 Sample Lane", Address2 = "Sydney", State = "NSW", Postcode = "2000", ModalityIds = new long[] { 1 }, IsMemberFirst = true },
            new HealthProvider { ProviderId = "2401005E", ProviderName = "Surry Hills Physio", Initials = "JP", Address1 = "22 Example Street", Address2 = "Surry Hills", State = "NSW", Postcode = "2010", ModalityIds = new long[] { 2 } },
            new HealthProvider { ProviderId = "2401006F", ProviderName = "Clearview Optical", Initials = "CO", Address1 = "5 Sample Arcade", Address2 = "Sydney", State = "NSW", Postcode = "2000", ModalityIds = new long[] { 9 } },
            new HealthProvider { ProviderId = "2409012C", ProviderName = "Fitzroy Remedial Massage", Initials = "FM", Address1 = "40 Brunswick Street", Address2 = "Fitzroy", State = "VIC", Postcode = "3065", ModalityIds = new long[] { 3 } },
            new HealthProvider { ProviderId = "2403456D", ProviderName = "Carlton Pharmacy", Initials = "CP", Address1 = "150 Elgin Street", Address2 = "Carlton", State = "VIC", Postcode = "3053", ModalityIds = new long[] { 4 } },
            new HealthProvider { ProviderId = "2401007G", ProviderName = "City Medical Centre", Initials = "PN", Address1 = "70 Example Street", Address2 = "Sydney", State = "NSW", Postcode = "2000", ModalityIds = new long[] { 5, 6 } },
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
            [9] = new[] { new DentalProcedure { ItemId = 901, ProcedureCode = "210", Description = "Single vision lenses and frame", ModalityId = 9 } },
            [3] = new[] { new DentalProcedure { ItemId = 301, ProcedureCode = "301", Description = "Remedial massage, 60 minutes", ModalityId = 3 } },
            [4] = new[] { new DentalProcedure { ItemId = 401, ProcedureCode = "PRES", Description = "Prescription medicine", ModalityId = 4 } },
            [5] = new[]
            {
                new DentalProcedure { ItemId = 23, ProcedureCode = "23", Description = "GP consultation, level B", ModalityId = 5 },
                new DentalProcedure { ItemId = 104, ProcedureCode = "104", Description = "Specialist, initial attendance", ModalityId = 5 },
            },
            [6] = new[] { new DentalProcedure { ItemId = 623, ProcedureCode = "23", Description = "GP consultation, level B", ModalityId = 6 } },
        };

        public Dictionary<long, List<ClaimHeader>> Claims { get; } = new Dictionary<long, List<ClaimHeader>>();

        /// <summary>Receipts kept with each claim, by claim number.</summary>
        public Dictionary<string, List<StoredReceipt>> Receipts { get; } = new Dictionary<string, List<StoredReceipt>>();

        public long LastClaimNumber { get; set; } = 5100000;

        public ClaimForm FindClaimType(int modalityId) => this.ClaimTypes.FirstOrDefault(c => c.ModalityId == modalityId);

        public HealthProvider FindProvider(string providerNumber) =>
            this.ClaimProviders.FirstOrDefault(p => string.Equals(p.ProviderId, providerNumber, StringComparison.OrdinalIgnoreCase));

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
        /// The benefit of each item: the product's share of the fee (its ExtraPaidBack) from the extras benefit the claim
        /// type pays from, no more than what is left of its annual limit (the person's, or the membership's for a
        /// combined one); nothing for a claim type the extras don't cover or a date in the benefit's waiting period.
        /// What is paid is used of the limit. A claim paying something is paid, else rejected.
        /// </summary>
        public void Assess(long membershipNumber, ClaimHeader claim)
        {
            var membership = this.Memberships.GetValueOrDefault(membershipNumber);
            var product = membership?.Cover?.ProductDetailsForCover?.AncillaryProduct;
            var code = this.ClaimTypeBenefits.GetValueOrDefault(claim.ModalityId.GetValueOrDefault());
            var benefit = product?.OptId != null && code != null && this.ExtrasBenefits.TryGetValue(product.OptId, out var benefits)
                ? benefits.FirstOrDefault(b => b.Code == code)
                : null;
            decimal.TryParse(product?.ExtraPaidBack?.TrimEnd('%'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var percent);
            foreach (var item in claim.Items ?? new ClaimItem3[0])
            {
                var person = membership?.PersonsCovered?.FirstOrDefault(p => p.Suffix == item.Suffix);
                decimal paid = 0;
                string message;
                if (benefit == null || person == null)
                {
                    message = "Not covered by your extras";
                }
                else if (item.DateOfService < new[] { membership.Cover.MembershipStartDate, person.DateOfBirth }.Max().GetValueOrDefault().AddMonths(benefit.WaitingMonths))
                {
                    message = "In the waiting period";
                }
                else
                {
                    var key = (membershipNumber, item.Suffix, benefit.Code);
                    paid = Math.Min(Math.Round(item.BilledAmount.GetValueOrDefault() * percent / 100, 2, MidpointRounding.AwayFromZero), this.Remaining(membershipNumber, item.Suffix, benefit));
                    this.ExtrasUsed[key] = this.ExtrasUsed.GetValueOrDefault(key) + paid;
                    message = paid > 0 ? "Benefit paid" : "Annual limit reached";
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

        /// <summary>What is used of a benefit's limit this year: the person's, or the membership's for a combined limit.</summary>
        public decimal UsedOf(long membershipNumber, int suffix, ExtrasBenefit benefit) => benefit.LimitType == "Combined"
            ? this.ExtrasUsed.Where(u => u.Key.Membership == membershipNumber && u.Key.Code == benefit.Code).Sum(u => u.Value)
            : this.ExtrasUsed.GetValueOrDefault((membershipNumber, suffix, benefit.Code));

        private decimal Remaining(long membershipNumber, int suffix, ExtrasBenefit benefit) => Math.Max(0, benefit.Limit - this.UsedOf(membershipNumber, suffix, benefit));

        private void SetPending(ClaimHeader claim, Status status, ClaimResultStatus result, string message)
        {
            claim.Status = status;
            claim.IsPending = true;
            foreach (var item in claim.Items ?? new ClaimItem3[0])
            {
                item.Result = new ClaimResult { ResultCode = "A", ResultMessage = message, ResultStatus = result };
            }
        }

        // The year's paid claims, one for each use ExtrasStore seeds (so the history and the limits agree), and one claim
        // still waiting for its receipts.
        private void SeedClaims(List<ClaimHeader> claims)
        {
            var today = DateTime.UtcNow.Date;
            var rate = 0.70m;
            var used = this.ExtrasUsed.Where(u => u.Key.Membership == TestMembershipNumber).OrderBy(u => u.Key.Suffix).ThenBy(u => u.Key.Code).ToList();
            for (int i = 0; i < used.Count; i++)
            {
                var (_, suffix, code) = used[i].Key;
                var type = this.FindClaimType(this.ClaimTypeBenefits.First(t => t.Value == code).Key);
                var item = this.TreatmentItems[type.ModalityId][0];
                var date = new[] { today.AddDays(-20 * (used.Count - i)), new DateTime(today.Year, 1, 1) }.Max();
                claims.Add(new ClaimHeader
                {
                    ClaimNumber = (++this.LastClaimNumber).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    ModalityId = type.ModalityId,
                    SubmittedDate = date,
                    ClaimType = ClaimType.Extras,
                    Provider = this.ClaimProviders.First(p => p.ModalityIds.Contains(type.ModalityId)),
                    ClaimantSuffix = suffix,
                    Email = TestUsername,
                    Status = Status.Paid,
                    TotalFeeCharged = Math.Round(used[i].Value / rate, 2),
                    TotalBenefitPaid = used[i].Value,
                    Items = new[]
                    {
                        new ClaimItem3
                        {
                            ItemId = 1, ItemIdAsString = "1", Suffix = suffix, DateOfService = date, ProcedureCode = item.ProcedureCode,
                            ProcedureDescription = item.Description, Quantity = 1, BilledAmount = Math.Round(used[i].Value / rate, 2), BenefitPaid = used[i].Value,
                            NumberOfPatients = 1, PaymentMethod = ClaimPaymentMethod.Eft,
                            Result = new ClaimResult { ResultCode = "P", ResultMessage = "Benefit paid", ResultStatus = ClaimResultStatus.Paid },
                        },
                    },
                });
            }

            var optical = this.FindClaimType(9);
            var line = new ClaimLine { Suffix = 1, DateOfService = today.AddDays(-5), ProcedureCode = "210", Description = "Single vision lenses and frame", Quantity = 1, Billed = 110m };
            var waiting = this.AddClaim(TestMembershipNumber, optical, this.FindProvider("2401006F"), 1, new[] { line }, TestUsername, true, false);
            waiting.SubmittedDate = today.AddDays(-4);
            claims.Sort((a, b) => b.SubmittedDate.CompareTo(a.SubmittedDate));
        }
    }
}
