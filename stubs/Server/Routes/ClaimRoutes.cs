// Backend routes of IClaimApi and IOshcApi: claim types, providers and their items, benefits and limits, claim history
// and details, claim submissions (assessed against the member's benefits, see ClaimStore) and receipts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UploadStatus = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UploadStatus;

namespace Stubs.Server.Routes
{
    public static class ClaimRoutes
    {
        private static readonly string[] ReceiptTypes = { ".jpg", ".jpeg", ".png", ".bmp", ".pdf" };

        public static void Map(WebApplication app)
        {
            app.MapGet("/api/claim/mobileModalities", (HttpContext context, MemoryStore store) =>
                Member(context, store, null, (account, membership) => Json(store.ClaimTypes.OrderBy(c => c.DisplayOrder).ToArray())));
            app.MapGet("/api/claim/provider/{providerNumber}/items", (string providerNumber, HttpContext context, MemoryStore store) =>
                Member(context, store, null, (account, membership) => store.FindProvider(providerNumber) is HealthProvider provider
                    ? Json(provider.ModalityIds.SelectMany(m => store.TreatmentItems.GetValueOrDefault(m) ?? new DentalProcedure[0]).ToArray())
                    : Results.NotFound()));
            app.MapGet("/api/claim/provider/{providerNumber}/items/medicalDoctor", MedicalItem);
            app.MapGet("/api/claim/membership/{memberNumber:long}/suffix/{suffix:int}/modality/{modalityId:long}/previousProviders", (long memberNumber, int suffix, long modalityId, HttpContext context, MemoryStore store) =>
                Member(context, store, memberNumber, (account, membership) => Json(store.ClaimsOfPerson(memberNumber, suffix)
                    .Where(c => c.ModalityId == modalityId && c.Provider != null).Select(c => c.Provider).GroupBy(p => p.ProviderId).Select(g => g.First()).ToArray())));
            app.MapGet("/api/claim/membership/{memberNumber:long}/person/{personId:long}/claimHistory", History);
            app.MapGet("/api/claim/{claimNumber}", Detail);
            app.MapGet("/api/claim/membership/{memberNumber:long}/suffix/{suffix:int}/peopleByClaimsAuthority", (long memberNumber, int suffix, HttpContext context, MemoryStore store) =>
                Member(context, store, memberNumber, (account, membership) => Json(membership.PersonsCovered.Select(Summary).ToArray())));
            app.MapGet("/api/claim/membership/{memberNumber:long}/suffix/{suffix:int}/peopleByOnlineAuthority", (long memberNumber, int suffix, HttpContext context, MemoryStore store) =>
                Member(context, store, memberNumber, (account, membership) => Json(membership.PersonsCovered.Where(p => p.OnlineAuthority == true).Select(Summary).ToArray())));
            app.MapGet("/api/estimate/membership/{memberNumber:long}/person/{personId:long}/estimatePerson/{estimatePersonId:long}/pendingClaimEstimate", Statistics);
            app.MapGet("/api/claim/membership/{memberNumber:long}/pharmacyCoPaymentlist", (long memberNumber, HttpContext context, MemoryStore store) =>
                Member(context, store, memberNumber, (account, membership) => Json(new CoPaymentSummary
                {
                    OvcAmount = 0,
                    DomesticList = new[] { new YearCoPayment { Year = DateTime.UtcNow.Year, CoPaymentAmount = MemoryStore.PharmacyCoPayment } },
                })));
            app.MapGet("/api/claim/membership/{memberNumber:long}/suffix/{suffix:int}/limits", Limits);
            app.MapGet("/api/claim/uploadavailability", (HttpContext context, MemoryStore store) => Member(context, store, null, (account, membership) => Json(true)));

            app.MapPost("/api/claim/membership/{memberNumber:long}/submitWithResponse", (long memberNumber, HttpContext context, MemoryStore store) => SubmitRetailAsync(memberNumber, context, store, false));
            app.MapPost("/api/claim/membership/{memberNumber:long}/submitWithReceipts", (long memberNumber, HttpContext context, MemoryStore store) => SubmitRetailAsync(memberNumber, context, store, true));
            app.MapPost("/api/claim/membership/{memberNumber:long}/submitWithOrthoTreatment", (long memberNumber, HttpContext context, MemoryStore store) => SubmitRetailAsync(memberNumber, context, store, true));
            app.MapPost("/api/claim/membership/{memberNumber:long}/submitMedicalDoctor", SubmitMedicalAsync);
            app.MapPost("/api/claim/membership/{memberNumber:long}/submitOffline", SubmitGenericAsync);
            app.MapPost("/api/claim/{claimNumber}/membership/{memberNumber:long}/receipts", UploadReceiptsAsync);
            app.MapPost("/api/membership/{memberNumber:long}/oshcClaim", SubmitOshcAsync);
        }

        /// <summary>Runs the route for the signed-in account, on its own membership when the route names one.</summary>
        private static IResult Member(HttpContext context, MemoryStore store, long? memberNumber, Func<Account, Models.MembershipInfo, IResult> route) =>
            Api.ForMembership(context, store, memberNumber, null, route);

        private static IResult BadRequest(string message) => Json(new { message }, StatusCodes.Status400BadRequest);

        // A claim's status goes out in the words the app reads it by (its ClaimStatusConverter writes other words than
        // it reads, e.g. "Submitted" for a paid claim).
        private static readonly JsonSerializerSettings ClaimJson = new JsonSerializerSettings { ContractResolver = new StatusAsRead() };

        private static IResult Json(object value, int status = StatusCodes.Status200OK) =>
            Results.Content(JsonConvert.SerializeObject(value, ClaimJson), "application/json", System.Text.Encoding.UTF8, status);

        private sealed class StatusAsRead : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (property.PropertyType == typeof(Status))
                {
                    property.Converter = new StatusWords();
                }

                return property;
            }
        }

        private sealed class StatusWords : JsonConverter<Status>
        {
            public override void WriteJson(JsonWriter writer, Status value, JsonSerializer serializer) => writer.WriteValue(value switch
            {
                Status.ReceiptsRequested => "Receipts Requested",
                Status.ReferredForManualAssessment => "Referred For Manual Assessment",
                Status.ReceiptsReceived => "Receipts Received",
                _ => value.ToString(),
            });

            public override Status ReadJson(JsonReader reader, Type objectType, Status existingValue, bool hasExistingValue, JsonSerializer serializer) =>
                throw new NotSupportedException();
        }

        private static int? SuffixOf(Models.MembershipInfo membership, long personId) =>
            membership.PersonsCovered.FirstOrDefault(p => p.PersonId == personId)?.Suffix;

        // A covered person as the people routes send them (as the app's CoveredPerson.ToPersonSummary makes one).
        private static PersonDetails Summary(Models.CoveredPerson person) => new PersonDetails
        {
            PersonSuffix = person.Suffix, PersonId = person.PersonId, FullName = person.FullName, DateOfBirth = person.DateOfBirth,
            IsOver17 = person.Age >= 17, Gender = person.Gender,
        };

        // The history of one person of the membership, newest first, within the dates when the app gives them.
        private static IResult History(long memberNumber, long personId, HttpContext context, MemoryStore store)
        {
            return Member(context, store, memberNumber, (account, membership) =>
            {
                if (SuffixOf(membership, personId) is not int suffix)
                {
                    return Results.NotFound();
                }

                var claims = store.ClaimsOfPerson(memberNumber, suffix);
                if (DateTime.TryParse(context.Request.Query["fromData"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var from)
                    && DateTime.TryParse(context.Request.Query["toData"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var to))
                {
                    claims = claims.Where(c => c.SubmittedDate >= from && c.SubmittedDate <= to);
                }

                return Json(claims.OrderByDescending(c => c.SubmittedDate).ToArray());
            });
        }

        private static IResult Detail(string claimNumber, HttpContext context, MemoryStore store)
        {
            long.TryParse(context.Request.Query["memberNumber"], out var memberNumber);
            long.TryParse(context.Request.Query["personId"], out var personId);
            return Member(context, store, memberNumber, (account, membership) =>
                SuffixOf(membership, personId) is int suffix && store.ClaimsOfPerson(memberNumber, suffix).FirstOrDefault(c => c.ClaimNumber == claimNumber) is ClaimHeader claim
                    ? Json(claim)
                    : Results.NotFound());
        }

        private static IResult Statistics(long memberNumber, long personId, long estimatePersonId, HttpContext context, MemoryStore store)
        {
            return Member(context, store, memberNumber, (account, membership) =>
            {
                if (SuffixOf(membership, personId) is not int suffix)
                {
                    return Results.NotFound();
                }

                var claims = store.ClaimsOfPerson(memberNumber, suffix).ToList();
                var lastExtras = claims.Where(c => c.ClaimType == ClaimType.Extras && !c.IsPending).OrderByDescending(c => c.SubmittedDate).FirstOrDefault();
                return Json(new ClaimSummary
                {
                    PendingClaimsCount = claims.Count(c => c.IsPending),
                    LastExtraClaimId = lastExtras == null ? null : long.Parse(lastExtras.ClaimNumber, CultureInfo.InvariantCulture),
                    LastExtraClaimValue = lastExtras?.TotalBenefitPaid,
                    LastExtraClaimSubmittedDate = lastExtras?.SubmittedDate,
                });
            });
        }

        // Each group of the product's extras benefits with each benefit's limit and what the person has used of it this year.
        private static IResult Limits(long memberNumber, int suffix, HttpContext context, MemoryStore store)
        {
            return Member(context, store, memberNumber, (account, membership) =>
            {
                var optId = membership.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;
                var benefits = optId == null ? null : store.ExtrasBenefits.GetValueOrDefault(optId);
                return Json(new ClaimTier2Set
                {
                    Tier2s = (benefits ?? new List<ExtrasBenefit>()).GroupBy(b => (b.GroupCode, b.GroupName)).Select(group => new ClaimTier2
                    {
                        Code = group.Key.GroupCode,
                        Name = group.Key.GroupName,
                        Tier1s = group.Select(b => new ClaimTier1
                        {
                            Code = b.Code,
                            Name = b.Name,
                            Limits = new[] { new ClaimLimit2 { Unit = "Dollar", Type = b.LimitType, Value = (double)b.Limit } },
                            Usage = new ClaimUsage { Unit = "Dollar", Value = (double)store.UsedOf(memberNumber, suffix, b) },
                        }).ToArray(),
                    }).ToArray(),
                });
            });
        }

        private static IResult MedicalItem(string providerNumber, HttpContext context, MemoryStore store)
        {
            var itemCode = context.Request.Query["itemCode"].ToString();
            int.TryParse(context.Request.Query["modalityId"], out var modalityId);
            return Member(context, store, null, (account, membership) =>
            {
                if (store.FindProvider(providerNumber) == null)
                {
                    return Results.NotFound();
                }

                var item = (store.TreatmentItems.GetValueOrDefault(modalityId) ?? new DentalProcedure[0]).FirstOrDefault(i => i.ProcedureCode == itemCode);
                return Json(item == null
                    ? new ApiEnvelope { Error = new FeeScheduleItem { ItemNumber = itemCode, ItemName = "Not an item of the schedule" } }
                    : new ApiEnvelope { Data = new FeeScheduleItem { ItemNumber = item.ProcedureCode, ItemName = item.Description, GroupCode = "A1" } });
            });
        }

        /// <summary>A multipart claim: the request part (JSON, under whatever name the app gives it) and the files.</summary>
        private static async Task<(T Request, List<StoredReceipt> Files)> ReadClaimAsync<T>(HttpRequest request)
        {
            if (!request.HasFormContentType)
            {
                return (default, null);
            }

            var form = await request.ReadFormAsync();
            var json = form.Select(f => f.Value.ToString()).FirstOrDefault(v => v.TrimStart().StartsWith("{", StringComparison.Ordinal));
            var files = new List<StoredReceipt>();
            foreach (var file in form.Files)
            {
                using var content = new MemoryStream();
                await file.CopyToAsync(content);
                files.Add(new StoredReceipt { FileName = Path.GetFileName(file.FileName), ContentType = file.ContentType, Content = content.ToArray(), Received = DateTimeOffset.UtcNow });
            }

            try
            {
                return (json == null ? default : JsonConvert.DeserializeObject<T>(json), files);
            }
            catch (JsonException)
            {
                return (default, files);
            }
        }

        /// <summary>What every claim needs: a claim type of the kind the route takes, items for people of the membership, dated, charged.</summary>
        private static string Check(Models.MembershipInfo membership, ClaimForm type, ClaimFormType[] kinds, IList<ClaimLine> lines, bool needsItems)
        {
            if (type == null || !kinds.Contains(type.FormType.GetValueOrDefault()))
            {
                return "Unknown claim type for this claim";
            }

            if (needsItems && lines.Count == 0)
            {
                return "A claim needs at least one item";
            }

            foreach (var line in lines)
            {
                if (membership.PersonsCovered.All(p => p.Suffix != line.Suffix))
                {
                    return "The patient is not covered by this membership";
                }

                if (line.DateOfService == default || line.DateOfService.Date > DateTime.UtcNow.Date.AddDays(1) || line.DateOfService < DateTime.UtcNow.AddYears(-2))
                {
                    return "The date of service must be within the last two years";
                }

                if (line.Billed <= 0)
                {
                    return "The fee charged must be more than zero";
                }

                if (line.MedicareBenefit > line.Billed)
                {
                    return "Medicare's benefit can't be more than the fee";
                }
            }

            return null;
        }

        private static string CheckAccount(string bsb, string accountNumber)
        {
            if (bsb == null && accountNumber == null)
            {
                return null;
            }

            return bsb?.Replace("-", string.Empty).Length == 6 && bsb.Replace("-", string.Empty).All(char.IsDigit) && !string.IsNullOrEmpty(accountNumber) && accountNumber.All(char.IsDigit)
                ? null
                : "The bank account is not valid";
        }

        private static IResult Envelope(ClaimHeader claim, List<StoredReceipt> files)
        {
            var paid = claim.Status == Status.Paid;
            return Json(new ClaimEnvelope
            {
                RawClaimResponseBody = claim,
                RawClaimResponseStatus = new ClaimResponse2
                {
                    ClaimNumber = claim.ClaimNumber,
                    SubmittedDate = claim.SubmittedDate,
                    ClaimResult = new ClaimResult
                    {
                        ResultCode = claim.Items?.FirstOrDefault()?.Result?.ResultCode ?? "A",
                        ResultMessage = claim.Items?.FirstOrDefault()?.Result?.ResultMessage,
                        ResultStatus = claim.IsPending ? claim.Items?.FirstOrDefault()?.Result?.ResultStatus ?? ClaimResultStatus.AssessmentRequired
                            : paid ? ClaimResultStatus.Paid : ClaimResultStatus.NoBenefitsPayable,
                    },
                    ItemResults = claim.Items?.Select(i => new ClaimResult2 { ResultCode = i.Result?.ResultCode, ResultMessage = i.Result?.ResultMessage }).ToArray(),
                    FileUploadResponse = new UploadResult { OverallStatus = UploadStatus.Success, UploadSummary = files.Select(f => new UploadedFileStatus { FileName = f.FileName, UploadStatus = UploadImageStatus.Success }).ToArray() },
                },
            });
        }

        private static void Keep(MemoryStore store, ClaimHeader claim, List<StoredReceipt> files)
        {
            if (files.Count > 0)
            {
                store.Receipts[claim.ClaimNumber] = files;
            }
        }

        // Extras (general, dental, no-receipt, orthodontic, pharmacy): assessed at once, or once its receipts come
        // when the claim type asks for receipts and none came with it.
        private static async Task<IResult> SubmitRetailAsync(long memberNumber, HttpContext context, MemoryStore store, bool withReceipts)
        {
            var (request, files) = await ReadClaimAsync<RetailClaimRequestWithReceipts>(context.Request);
            return Member(context, store, memberNumber, (account, membership) =>
            {
                if (request == null)
                {
                    return BadRequest("The claim is missing");
                }

                var type = store.FindClaimType(request.ModalityId);
                var lines = (request.TreatmentItems ?? new List<ClaimItem4>()).Select(i => new ClaimLine
                {
                    Suffix = i.Suffix,
                    DateOfService = i.DateOfTreatment.GetValueOrDefault(),
                    ProcedureCode = i.ProcedureCode,
                    Description = i.ProcedureDescription,
                    Quantity = Math.Max(1, i.Qty),
                    Billed = i.Cost,
                }).ToList();
                var provider = store.FindProvider(request.ProviderNumber);
                var error = Check(membership, type, new[] { ClaimFormType.Basic, ClaimFormType.BasicNoReceipt, ClaimFormType.Pharmacy }, lines, true)
                    ?? (provider == null || !provider.ModalityIds.Contains(request.ModalityId) ? "The provider does not give this service" : null)
                    ?? CheckAccount(request.AccountInformation?.Bsb, request.AccountInformation?.AccountNumber);
                if (error != null)
                {
                    return BadRequest(error);
                }

                var awaitingReceipts = withReceipts && type.FormType != ClaimFormType.BasicNoReceipt && files.Count == 0;
                var claim = store.AddClaim(memberNumber, type, provider, lines[0].Suffix, lines, request.Email, awaitingReceipts, false);
                Keep(store, claim, files);
                return Envelope(claim, files);
            });
        }

        // A doctor's claim: the gap after Medicare's benefit.
        private static async Task<IResult> SubmitMedicalAsync(long memberNumber, HttpContext context, MemoryStore store)
        {
            var (request, files) = await ReadClaimAsync<MedicalDoctorClaimRequest>(context.Request);
            return Member(context, store, memberNumber, (account, membership) =>
            {
                if (request == null)
                {
                    return BadRequest("The claim is missing");
                }

                var type = store.FindClaimType(request.ModalityId);
                var lines = (request.TreatmentItems ?? new List<ClaimItem5>()).Select(i => new ClaimLine
                {
                    Suffix = i.Suffix,
                    DateOfService = DateTime.TryParse(i.DateOfService, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date) ? date : default,
                    ProcedureCode = i.ProcedureCode,
                    Description = i.ProcedureDescription,
                    Quantity = Math.Max(1, i.Quantity),
                    Billed = i.BilledAmount,
                    MedicareBenefit = i.MedicareBenefit,
                }).ToList();
                var provider = store.FindProvider(request.ProviderNumber);
                var error = Check(membership, type, new[] { ClaimFormType.DomesticMedical, ClaimFormType.OshcMedical }, lines, true)
                    ?? (provider == null ? "Unknown provider" : null)
                    ?? CheckAccount(request.BankAccount?.BsbNumber, request.BankAccount?.AccountNumber);
                if (error != null)
                {
                    return BadRequest(error);
                }

                var claim = store.AddClaim(memberNumber, type, provider, lines[0].Suffix, lines, request.ContactEmailAddress, false, request.IsAccident || request.IsInPatient);
                Keep(store, claim, files);
                return Envelope(claim, files);
            });
        }

        // A claim of questions and answers (accident, ambulance): kept for an assessor with its answers and files.
        private static async Task<IResult> SubmitGenericAsync(long memberNumber, HttpContext context, MemoryStore store)
        {
            var (request, files) = await ReadClaimAsync<GenericClaimRequest>(context.Request);
            return Member(context, store, memberNumber, (account, membership) =>
            {
                var type = request == null ? null : store.FindClaimType(request.ModalityId);
                var error = request == null ? "The claim is missing"
                    : Check(membership, type, new[] { ClaimFormType.Generic }, new List<ClaimLine>(), false)
                    ?? ((request.AnswersSections?.Count ?? 0) == 0 ? "The claim's questions are not answered" : null)
                    ?? CheckAccount(request.BankAccount?.BsbNumber, request.BankAccount?.AccountNumber);
                if (error != null)
                {
                    return BadRequest(error);
                }

                var claim = store.AddClaim(memberNumber, type, null, request.LoggedInSuffix, new List<ClaimLine>(), request.ContactEmailAddress, false, true);
                Keep(store, claim, files);
                return Envelope(claim, files);
            });
        }

        // Receipts for a claim already made: kept with it; a claim waiting for them is assessed now.
        private static async Task<IResult> UploadReceiptsAsync(string claimNumber, long memberNumber, HttpContext context, MemoryStore store)
        {
            var (_, files) = await ReadClaimAsync<JObject>(context.Request);
            return Member(context, store, memberNumber, (account, membership) =>
            {
                var claim = store.FindClaim(memberNumber, claimNumber);
                if (claim == null)
                {
                    return Results.NotFound();
                }

                if (files == null || files.Count == 0)
                {
                    return BadRequest("No receipts came");
                }

                var statuses = files.Select(f => new UploadImage
                {
                    FileName = f.FileName,
                    Status = ReceiptTypes.Contains(Path.GetExtension(f.FileName ?? string.Empty).ToLowerInvariant()) && f.Content.Length > 0 ? UploadImageStatus.Success : UploadImageStatus.InvalidFormat,
                }).ToArray();
                var kept = files.Where((f, i) => statuses[i].Status == UploadImageStatus.Success).ToList();
                if (kept.Count > 0)
                {
                    if (!store.Receipts.TryGetValue(claimNumber, out var receipts))
                    {
                        store.Receipts[claimNumber] = receipts = new List<StoredReceipt>();
                    }

                    receipts.AddRange(kept);
                    if (claim.Status == Status.ReceiptsRequested)
                    {
                        store.Assess(memberNumber, claim);
                    }
                }

                return Json(new UploadStatusReport
                {
                    OverallStatus = kept.Count == files.Count ? UploadStatus.Success : UploadStatus.ImageError,
                    FileStatuses = statuses,
                });
            });
        }

        // An overseas student's claim (other services): kept for an assessor, under a claim reference.
        private static async Task<IResult> SubmitOshcAsync(long memberNumber, HttpContext context, MemoryStore store)
        {
            var (request, files) = await ReadClaimAsync<OshcClaimRequest>(context.Request);
            return Member(context, store, memberNumber, (account, membership) =>
            {
                var type = request == null ? null : store.FindClaimType(request.ModalityId);
                var error = request == null ? "The claim is missing"
                    : Check(membership, type, new[] { ClaimFormType.Other, ClaimFormType.OshcMedical }, new List<ClaimLine>(), false)
                    ?? (request.MembershipNumber.HasValue && request.MembershipNumber != memberNumber ? "The claim is for another membership" : null)
                    ?? (membership.PersonsCovered.All(p => p.PersonId != request.ClaimantPersonId) ? "The patient is not covered by this membership" : null)
                    ?? (files.Count == 0 ? "An invoice is needed" : null);
                if (error != null)
                {
                    return BadRequest(error);
                }

                var suffix = SuffixOf(membership, request.ClaimantPersonId.GetValueOrDefault()).GetValueOrDefault();
                var claim = store.AddClaim(memberNumber, type, null, suffix, new List<ClaimLine>(), request.EmailId, false, true);
                Keep(store, claim, files);
                return Json(new ClaimResponse
                {
                    ClaimReferenceId = claim.ClaimNumber,
                    UploadResponse = new UploadBatchStatus { OverallStatus = UploadStatus.Success, FileStatuses = files.Select(f => new UploadImage { FileName = f.FileName, Status = UploadImageStatus.Success }).ToArray() },
                });
            });
        }
    }
}
