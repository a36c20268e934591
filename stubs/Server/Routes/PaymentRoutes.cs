// Backend routes of IPaymentApi (payment details, direct debit, single payments, arrears and catch-up, saved cards,
// bank lookup) and the card gateway's card page. Member routes need the signed-in account's own membership (401
// without a sign-in, 403 for another membership); a refused change answers status Error with its reason.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Stubs.Server.Models;

namespace Stubs.Server.Routes
{
    public static class PaymentRoutes
    {
        public static void Map(WebApplication app)
        {
            // Reference data, no member needed.
            app.MapGet("/api/payment/{bsbNumber}/bank", (string bsbNumber, MemoryStore store) => Bank(store, bsbNumber));
            app.MapGet("/api/payment/reference/{bsbNumber}/bank", (string bsbNumber, MemoryStore store) => Bank(store, bsbNumber));
            app.MapGet("/api/payment/CheckPaymentSystemStatus", (MemoryStore store) => Api.Json(new PaymentSystemStatus { SystemAvailable = store.PaymentSystemAvailable }));

            app.MapGet("/api/payment/membership/{memberNumber:long}/CurrentPaymentDetails", (long memberNumber, HttpContext context, MemoryStore store) =>
                WithPayments(context, store, memberNumber, p => Api.Json(CurrentDetails(p))));
            app.MapGet("/api/payment/membership/{membershipId:long}/PendingSinglePaymentTransactions", (long membershipId, HttpContext context, MemoryStore store) =>
                WithPayments(context, store, membershipId, p => Api.Json(MemoryStore.Pending(p).Select(x => Scheduled(p, x)).ToArray())));
            app.MapGet("/api/payment/membership/{membershipId:long}/person/{personId:long}/CurrentDirectDebitDetails", (long membershipId, long personId, HttpContext context, MemoryStore store) =>
                WithPayments(context, store, membershipId, p => Api.Json(DirectDebitDetails(p, personId))));

            app.MapPost("/api/payment/DirectDebitPremium", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<FrequencyRequest>(context.Request);
                return WithPayments(context, store, request?.MembershipId ?? 0, p => Api.Json((request.PaymentFrequencies ?? Array.Empty<PaymentFrequency>())
                    .Select(f => new FrequencyAmount { PaymentFrequency = f, Amount = MemoryStore.PremiumFor(p, f) }).ToArray()));
            });

            app.MapPost("/api/payment/ArrearsInformation", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<ArrearsRequest>(context.Request);
                if (request == null || !DateTime.TryParseExact(request.ArrearsUptoDate ?? MemoryStore.Today.ToString("yyyy-MM-dd"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var upTo))
                {
                    return Results.BadRequest();
                }

                return WithPayments(context, store, request.MembershipId, p => Api.Json(MemoryStore.Arrears(p, upTo)));
            });

            // The catch-up when the direct debit moves to a new date: the days after the paid-to date before it.
            app.MapPost("/api/payment/membership/{memberNumber:long}/CatchupPaymentCalculator", async (long memberNumber, HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<ScheduleChangeRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithPayments(context, store, memberNumber, p =>
                    Api.Json(MemoryStore.CatchUp(p, p.DatePaidTo.AddDays(1), request.NewScheduledPaymentDate.Date.AddDays(-1))));
            });

            // The cover from one day to another, for the signed-in account's membership.
            app.MapPost("/api/payment/CatchUpPaymentCalculator", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<CoverCalculationRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithOwnPayments(context, store, p => Api.Json(MemoryStore.CatchUp(p, request.EffectiveMonth, request.PaymentDueDate)));
            });

            app.MapPost("/api/payment/PaymentInformationWithDigitalOnboarding", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<DebitDatesRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithOwnPayments(context, store, p => Api.Json(MemoryStore.DebitDatesFor(p, request.DesiredPaymentDebitDate)));
            });

            app.MapPost("/api/payment/ProcessDirectDebitDetails", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<DirectDebitScheduleRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithPayments(context, store, request.MembershipId, p =>
                    DirectDebitResult(p, store.SetDirectDebit(p, request.BankAccount, request.PaymentCardId, request.PaymentFrequency, request.ScheduledStartDate, request.BankAccount?.Escalation ?? false)));
            });

            app.MapPost("/api/payment/PaymentTransactionDirectDebit", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<DirectDebitTransactionRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithPayments(context, store, request.Cogid, p =>
                    DirectDebitResult(p, store.SetDirectDebit(p, request.PaymentDetails?.BankAccount, request.PaymentDetails?.CreditCard?.PaymentCardId, request.PaymentFrequency, request.DesiredDebitDate, request.DirectDebitEscalationOption)));
            });

            app.MapPost("/api/payment/ProcessOneOffPayment", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<OneOffPaymentRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithPayments(context, store, request.MembershipId, p =>
                    PaymentResult(store.Pay(p, request.Amount, request.PaymentDate, request.BankAccount, request.PaymentCardId, out var problem), problem));
            });

            // The amount is the sum of its parts, as the request gives them.
            app.MapPost("/api/payment/PaymentTransaction", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<OneOffTransactionRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithPayments(context, store, request.Cogid, p =>
                    PaymentResult(store.Pay(p, request.PaymentAmountBasic + request.PaymentAmountExtras + request.PaymentAmountHospital, request.DesiredPaymentDebitDate,
                        request.PaymentDetails?.BankAccount, request.PaymentDetails?.CreditCard?.PaymentCardId, out var problem), problem));
            });

            app.MapPost("/api/payment/AddNewCreditCard", async (HttpContext context, MemoryStore store) =>
            {
                var request = await Api.ReadJsonAsync<CardRegistrationRequest>(context.Request);
                return request == null ? Results.BadRequest() : WithPayments(context, store, request.MembershipId, p =>
                    Card(store.SaveCard(p, request.PersonId, request.SttToken, request.CardHolderName)));
            });

            // CentreRepository.AddNewCreditCardAsync hands on IPaymentService's person id, card token and holder name
            // under these query names (creditCardNumber, expiryMonth, expiryYear).
            app.MapPost("/api/payment/{cogId:long}/CreditCard", (long cogId, long? creditCardNumber, string expiryMonth, string expiryYear, HttpContext context, MemoryStore store) =>
                WithPayments(context, store, cogId, p => Card(store.SaveCard(p, creditCardNumber, expiryMonth, expiryYear))));

            // The card gateway's card page: a form, and its answer, a page that hands the card details or the refusal to the app.
            app.MapGet("/card-processor/entry", () => Results.Content(
                "<html><body><form method=\"post\"><input name=\"cardNumber\"/><input name=\"cardHolderName\"/><input name=\"expiryMonth\"/>"
                + "<input name=\"expiryYear\"/><input type=\"submit\" name=\"submit\"/></form></body></html>", "text/html"));
            app.MapPost("/card-processor/entry", async (HttpContext context, MemoryStore store) =>
            {
                var form = await context.Request.ReadFormAsync();
                int.TryParse(form["expiryMonth"], out var month);
                int.TryParse(form["expiryYear"], out var year);
                lock (store)
                {
                    var card = store.CardProcessor.Tokenise(form["cardNumber"], form["cardHolderName"], month, year < 100 ? 2000 + year : year, out var problem);
                    return Results.Content(CardProcessor.AnswerPage(card, problem), "text/html");
                }
            });
        }

        private static IResult Bank(MemoryStore store, string bsbNumber)
        {
            lock (store)
            {
                return Api.Json(store.Banks.TryGetValue(WebUtility.UrlDecode(bsbNumber), out var bank) ? bank : null);
            }
        }

        private static IResult WithPayments(HttpContext context, MemoryStore store, long membershipNumber, Func<MemberPayments, IResult> answer)
        {
            var account = Api.SignedIn(context);
            if (account == null)
            {
                return Results.Unauthorized();
            }

            lock (store)
            {
                var payments = store.FindPayments(account, membershipNumber);
                return payments == null ? Results.StatusCode(StatusCodes.Status403Forbidden) : answer(payments);
            }
        }

        private static IResult WithOwnPayments(HttpContext context, MemoryStore store, Func<MemberPayments, IResult> answer)
        {
            var account = Api.SignedIn(context);
            return account == null ? Results.Unauthorized() : WithPayments(context, store, account.MembershipNumber, answer);
        }

        private static CardInfo CardOf(SavedCard card) => card == null ? null : new CardInfo
        {
            PaymentCardId = card.Id, IsCardAssociatedWithPerson = card.PersonId.HasValue, CardType = card.Brand, CardHolderName = card.HolderName,
            CardNumberMasked = "************" + card.LastFour, CardExpiryDate = card.Expiry,
        };

        private static IResult Card(SavedCard card) => card == null
            ? Api.Json(new ServiceMessage { Severity = ServiceSeverity.Error, Message = "The card token is not one the card gateway issued." }, StatusCodes.Status400BadRequest)
            : Api.Json(CardOf(card));

        private static BankAccountInfo Masked(BankAccountInfo account) => account == null ? null : new BankAccountInfo
        {
            AccountName = account.AccountName, BsbNumber = account.BsbNumber, BranchName = account.BranchName, FinancialInstitutionName = account.FinancialInstitutionName,
            AccountNumber = account.AccountNumber.Length > 4 ? "****" + account.AccountNumber.Substring(account.AccountNumber.Length - 4) : account.AccountNumber,
            Escalation = account.Escalation,
        };

        private static CurrentPaymentDetails CurrentDetails(MemberPayments payments)
        {
            var debit = payments.DirectDebit;
            return new CurrentPaymentDetails
            {
                PremiumAmount = MemoryStore.PremiumFor(payments, payments.Frequency) ?? 0m,
                PaymentFrequency = payments.Frequency,
                PaymentOption = payments.Option,
                NextPaymentDueDate = MemoryStore.NextPaymentDue(payments),
                DatePaidTo = payments.DatePaidTo,
                DirectDebitDate = debit?.NextDebitDate ?? default,
                DirectDebitDetails = debit == null ? null : new PaymentMethods
                {
                    BankAccount = Masked(debit.BankAccount),
                    CreditCard = CardOf(payments.Cards.FirstOrDefault(c => c.Id == debit.CardId)),
                },
            };
        }

        private static ScheduledPayment DirectDebitDetails(MemberPayments payments, long personId)
        {
            var debit = payments.DirectDebit;
            if (debit == null)
            {
                return null;
            }

            var premium = MemoryStore.PremiumFor(payments, debit.Frequency) ?? 0m;
            return new ScheduledPayment
            {
                PaymentDate = MemoryStore.NextPaymentDue(payments), RequestedDate = debit.RequestedDate, Amount = premium,
                PaymentType = debit.CardId.HasValue ? PaymentMethodType.PaymentCard : PaymentMethodType.BankAccount, PaymentMethod = PaymentMethodKind.DirectDebit,
                BankAccount = Masked(debit.BankAccount), CreditCard = CardOf(payments.Cards.FirstOrDefault(c => c.Id == debit.CardId)),
                IndividualId = personId, PriceBasic = premium, PaymentFrequency = debit.Frequency, DirectDebitDate = debit.NextDebitDate,
            };
        }

        private static ScheduledPayment Scheduled(MemberPayments payments, SinglePayment payment) => new ScheduledPayment
        {
            PaymentDate = payment.PaymentDate, RequestedDate = payment.RequestedDate, Amount = payment.Amount,
            PaymentType = payment.CardId.HasValue ? PaymentMethodType.PaymentCard : PaymentMethodType.BankAccount, PaymentMethod = PaymentMethodKind.SinglePayment,
            BankAccount = Masked(payment.BankAccount), CreditCard = CardOf(payments.Cards.FirstOrDefault(c => c.Id == payment.CardId)),
            PaymentFrequency = PaymentFrequency.Individual, NewDatePaidTo = payment.NewDatePaidTo,
        };

        private static IResult DirectDebitResult(MemberPayments payments, string problem)
        {
            if (problem != null)
            {
                return Api.Json(new DirectDebitResult { Status = ServiceStatus.Error, Results = new[] { new ServiceMessage { Severity = ServiceSeverity.Error, Message = problem } } });
            }

            var debit = payments.DirectDebit;
            return Api.Json(new DirectDebitResult
            {
                Status = ServiceStatus.Success,
                Results = Array.Empty<ServiceMessage>(),
                Entity = new DirectDebitResultEntity
                {
                    PaymentDate = debit.NextDebitDate, RequestedDate = debit.RequestedDate, Amount = MemoryStore.PremiumFor(payments, debit.Frequency),
                    PaymentType = debit.CardId.HasValue ? PaymentMethodType.PaymentCard : PaymentMethodType.BankAccount, PaymentMethod = PaymentMethodKind.DirectDebit,
                    BankAccount = Masked(debit.BankAccount), CreditCard = CardOf(payments.Cards.FirstOrDefault(c => c.Id == debit.CardId)), NewDatePaidTo = payments.DatePaidTo,
                },
            });
        }

        private static IResult PaymentResult(SinglePayment payment, string problem)
        {
            if (payment == null)
            {
                return Api.Json(new PaymentResult { Status = ServiceStatus.Error, Results = new[] { new ServiceMessage { Severity = ServiceSeverity.Error, Message = problem } } });
            }

            return Api.Json(new PaymentResult
            {
                Status = ServiceStatus.Success,
                Results = Array.Empty<ServiceMessage>(),
                Entity = new PaymentResultEntity
                {
                    NewDatePaidTo = payment.NewDatePaidTo,
                    PaymentStatus = new PaymentReceipt
                    {
                        ReceiptId = payment.ReceiptId, TransactionId = payment.TransactionId, TransactionStatus = payment.Status,
                        ReceiptStatus = payment.Status == "Approved" ? "Issued" : payment.Status, RejectionReason = payment.RejectionReason,
                    },
                },
            });
        }
    }
}
