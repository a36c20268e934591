// The server's extras data: the benefits of each extras product (limits and waiting periods), what each person has
// used of them this year, and the limits metadata (names, icons and descriptions of the service groups).
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Server.Models;

namespace Stubs.Server
{
    public sealed class ExtrasBenefit
    {
        public long Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string GroupCode { get; set; }

        public string GroupName { get; set; }

        // Person (each person's own limit) or Combined (one limit shared by everyone on the membership).
        public string LimitType { get; set; }

        public decimal Limit { get; set; }

        public int WaitingMonths { get; set; }
    }

    public sealed partial class MemoryStore
    {
        // The benefits of each extras product, by its option id.
        public Dictionary<string, List<ExtrasBenefit>> ExtrasBenefits { get; } = new Dictionary<string, List<ExtrasBenefit>>
        {
            ["A200"] = new List<ExtrasBenefit>
            {
                new ExtrasBenefit { Id = 5101, Code = "DEN-GEN", Name = "General dental", GroupCode = "DEN", GroupName = "Dental", LimitType = "Person", Limit = 900m, WaitingMonths = 2 },
                new ExtrasBenefit { Id = 5102, Code = "DEN-MAJ", Name = "Major dental", GroupCode = "DEN", GroupName = "Dental", LimitType = "Person", Limit = 1500m, WaitingMonths = 12 },
                new ExtrasBenefit { Id = 5201, Code = "OPT-GLS", Name = "Glasses and contact lenses", GroupCode = "OPT", GroupName = "Optical", LimitType = "Person", Limit = 300m, WaitingMonths = 6 },
                new ExtrasBenefit { Id = 5301, Code = "PHY-TRT", Name = "Physiotherapy", GroupCode = "PHY", GroupName = "Physiotherapy", LimitType = "Combined", Limit = 700m, WaitingMonths = 2 },
            },
        };

        // Benefits paid this calendar year, by membership, person suffix and benefit code.
        public Dictionary<(long Membership, int Suffix, string Code), decimal> ExtrasUsed { get; } = new Dictionary<(long, int, string), decimal>
        {
            [(TestMembershipNumber, 1, "DEN-GEN")] = 240.50m,
            [(TestMembershipNumber, 1, "OPT-GLS")] = 180m,
            [(TestMembershipNumber, 2, "PHY-TRT")] = 150m,
            [(TestMembershipNumber, 3, "DEN-GEN")] = 85m,
            [(TestMembershipNumber, 3, "PHY-TRT")] = 60m,
        };

        public List<ClaimBenefit> LimitsMetadata { get; } = new List<ClaimBenefit>
        {
            new ClaimBenefit { Codes = new[] { "DEN" }, Name = "Dental", Icon = "dental", Description = "Check-ups, cleans, fillings and major dental work." },
            new ClaimBenefit { Codes = new[] { "OPT" }, Name = "Optical", Icon = "optical", Description = "Prescription glasses and contact lenses." },
            new ClaimBenefit { Codes = new[] { "PHY" }, Name = "Physiotherapy", Icon = "physio", Description = "Initial and follow-up physiotherapy visits." },
            new ClaimBenefit { Codes = null, Name = "Other services", Icon = "extras", Description = "Other services your extras cover pays towards." },
        };

        // What one person on the membership can claim on its extras product: each service group with its services,
        // each service's waiting period and limit, what has been used of it this year and what remains.
        public ServiceBenefits Entitlements(MembershipInfo membership, CoveredPerson person, DateTime today)
        {
            var optId = membership.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;
            if (optId == null || !ExtrasBenefits.TryGetValue(optId, out var benefits))
            {
                return new ServiceBenefits { Services = new ExtrasService[0] };
            }

            var joined = new[] { membership.Cover.MembershipStartDate, person.DateOfBirth }.Max() ?? today;
            var productName = membership.Cover.ProductDetailsForCover.AncillaryProduct.Name;
            return new ServiceBenefits
            {
                Services = benefits.GroupBy(b => (b.GroupCode, b.GroupName)).Select((group, index) => new ExtrasService
                {
                    Id = group.First().Id / 100,
                    Code = group.Key.GroupCode,
                    Name = group.Key.GroupName,
                    Order = index + 1,
                    ServiceType = "Servicegroup",
                    IsDisplayService = true,
                    IsLimitService = true,
                    IsUsageService = true,
                    Services = group.Select((b, order) =>
                    {
                        var used = b.LimitType == "Combined"
                            ? ExtrasUsed.Where(u => u.Key.Membership == membership.MembershipId && u.Key.Code == b.Code).Sum(u => u.Value)
                            : ExtrasUsed.GetValueOrDefault((membership.MembershipId ?? 0, person.Suffix ?? 0, b.Code));
                        var served = joined.AddMonths(b.WaitingMonths);
                        return new ExtrasService
                        {
                            Id = b.Id,
                            Code = b.Code,
                            Name = b.Name,
                            Order = order + 1,
                            ServiceType = "Extras",
                            IsChildNode = true,
                            IsDisplayService = true,
                            IsLimitService = true,
                            IsUsageService = true,
                            IsWaitPeriodService = served > today,
                            Periods = new[]
                            {
                                new CoverPeriod
                                {
                                    Id = b.Id * 10 + 1,
                                    Type = "General",
                                    Description = b.WaitingMonths + " month waiting period",
                                    Value = b.WaitingMonths.ToString(),
                                    Unit = "Month",
                                    StartDate = joined,
                                    EndDate = served,
                                    LevelOfCover = served > today ? "InWaitingPeriodNoBenefitsApply" : "BenefitsApply",
                                    CurrentProductOptId = optId,
                                    CurrentProductName = productName,
                                    Limits = new[]
                                    {
                                        new ExtrasLimit
                                        {
                                            Id = b.Id * 10 + 2,
                                            Description = b.Name + " annual limit",
                                            ApplicabilityType = "All",
                                            LoyaltyYear = today.Year,
                                            Type = b.LimitType,
                                            UnitType = "Dollar",
                                            Value = b.Limit,
                                            Duration = 1,
                                            DurationUnitType = "Year",
                                            AmountUsed = used,
                                            AmountRemaining = Math.Max(0m, b.Limit - used),
                                            SuppressLimit = false,
                                            IsSubLimit = false,
                                        },
                                    },
                                },
                            },
                        };
                    }).ToArray(),
                }).ToArray(),
            };
        }
    }
}
